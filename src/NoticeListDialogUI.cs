using UnityEngine;

/// <summary>
/// お知らせ一覧
/// </summary>
/// <description>
/// このシーンを扱ううえで、以下2つの仕様を言及しておく。
/// 
/// 【1】パネル深度
/// ダイアログを使っていることから、パネル深度が自動で着くのだが、
/// ユーザーが独自で、GameMainScene上で用いるパネル深度計算クラスを使用して
/// modal property.の指定を無視して、深度計算してしまっていた。
/// それを避けるために、initDialog直後に深度計算を行い、サスペンドしている
/// オブジェクトの深度を調整することで、問題を回避している。
/// 
/// 【2】ダイアログ基底クラスのデフォルト挙動
/// onClickExitButton()を使って、この画面を終わらせようと考えていたが、
/// このクラスAbstractDialogのクローズ挙動は、ExecutingAPIを使っていると
/// うまく制御されない問題がある。
/// 一方でon～から始まるメソッドが親ダイアログが使用できないことから、
/// onClickの関数からbackダイアログ関数を間接的に制御することにしたので、
/// ダイアログを閉じる際の挙動は、このクラスで行うようにした。
/// </description>
public class NoticeListDialogUI : NoticeUI {

	[SerializeField]
	private NoticeListDialog _dialog = null;

	/// <summary>
	/// Back closes through the owning dialog, not the NoticeUI default, per the class notes above.
	/// </summary>
	public override bool selectBack() {
		return _dialog.closeDialog();
	}

	// Use this for initialization
	protected override void Start () {
		base.Start();
		Sys.assert(_dialog != null, "dialog is null.");
	}
}
