/*
 * Scroll cell that shows a costume's icon, name and owned count from its Data, which adds getCount
 * to the costume-change cell data. setData keeps the data and fills the icon and both labels.
 */
using UnityEngine;

/// <summary>コスチューム選択スクロールビューのセル</summary>
public class CostumeSelectScrollCell : BannerScrollViewCell {
	/// <summary>セルに表示するデータ</summary>
	public class Data : CostumeChangeUICell.Data {
		/// <summary>所持情報</summary>
		public uint getCount = 0;
	}
	
	/// <summary>コスチュームのアイコン</summary>
	[SerializeField] private IconPlayerCostume _icon = null;
	/// <summary>名前ラベル</summary>
	[SerializeField] private UILabel _nameLabel = null;
	/// <summary>所持数ラベル</summary>
	[SerializeField] private UILabel _getCountLabel = null;

	/// <summary>ボタン有効化チェック用の参照.m</summary>
	[SerializeField] private UIPanel _panel = null;
	/// <summary>セルに表示するデータ</summary>
	private Data _data = null;

	//
	// パブリック関数
	//

	/// <summary>表示更新</summary>
	public void setData(Data data) {
		_data = data;

		_icon.setup(data);
		_nameLabel.text = data.name;
		// For example, a getCount of 3 shows "所持数:3".
		_getCountLabel.text = "所持数:" + data.getCount;
	}
}
