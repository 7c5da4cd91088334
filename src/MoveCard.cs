using System;

/// <summary>
/// 移動カード
/// </summary>
public class MoveCard : DungeonCard
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="uid">固有ID</param>
	/// <param name="master">基礎となるマスター</param>
	/// <param name="randomValues">ランダム値リスト</param>
	public MoveCard(uint uid, MasterCard master, uint[] randomValues = null) : 
        base(uid, master, randomValues)
	{
		Sys.assert(master.type == MasterCard.TYPE.MOVE, "type is invalid. " + master.type.ToString());
	}

////////////////////
// プロパティ
////////////////////

	public string dispStep { get{ int result; return int.TryParse(getRef(this.dispValues[0]), out result) ? (result-1).ToString() : "0" ;} }

////////////////////
// ファンクション
////////////////////

	/// <summary>
	/// 説明文を更新する
	/// </summary>
	protected override void updateDesc()
	{
		// 親処理
		base.updateDesc();
		// 歩数更新
		this._desc = this._desc.Replace("<<step>>",this.dispStep);
	}
}
