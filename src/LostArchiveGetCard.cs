/*
 * Shows the completion reward of a lost series: an icon, the item name and the count. The icon
 * object is made from the prefab in Awake, before initDialog fills it from the param's treasure. A
 * sound plays before the start animation.
 */
using UnityEngine;
using System.Collections;

//------------------------------------------------
//　ロストアーカイブ 報酬獲得
//------------------------------------------------
public class LostArchiveGetCard : AbstractDialog<LostArchiveGetCardParam>
{
	[SerializeField]
	TweenersPlayer	_effectTpl							= null;				// エフェクトパターン
	[SerializeField]
	UILabel					_labelLostName					= null;				// 報酬名
	[SerializeField]
	Transform				_treasureIconParent			= null;				// 報酬親
	[SerializeField]
	TreasureIcon		_treasureIconPrefab			= null;				// 報酬アイコン
	[SerializeField]
	UILabel					_labelCount					= null;				// カウント

	TreasureIcon		_treasureIcon = null;


	//------------------------------------------------------
	void Awake()
	{
		Sys.assert(_treasureIconParent != null, "treasureIconParent is null.");
		Sys.assert(_treasureIconPrefab != null, "treasureIconPrefab is null.");

		// Made once per dialog object; SetParent with false keeps the prefab's local layout under
		// the parent.
		GameObject obj = UnityEngine.Object.Instantiate(_treasureIconPrefab.gameObject) as GameObject;
		obj.transform.SetParent(_treasureIconParent, false);

		_treasureIcon = obj.GetComponent<TreasureIcon>();
		Sys.assert(_treasureIcon != null, "treasureIcon is null.");
	}

	protected override IEnumerator initDialog()
	{
		Sys.assert(_effectTpl != null, "effect Tpl Icon is null.");
		Sys.assert(_labelLostName != null, "label LostName is null.");
		Sys.assert(_labelCount != null, "label Count is null.");

		Treasure treasure = param.treasure;
		// 魔法カードにするとサムネイルとなり、
		// 他のテクスチャとサイズが変わってしまうので
		// 魔法カードでサイズ変更を行わないようにする
		_treasureIcon.set(treasure.item, AbstractTreasureImage.IMAGE_SIZE.MIDDLE);
		_labelLostName.text = treasure.item.name;
		// The count is written after a multiplication sign and a space, so a count of 3 shows "×
		// 3".
		_labelCount.text = "× " + treasure.count.ToString();

		yield break;
	}

	protected override void preStartAnim()
	{
		base.preStartAnim();
		// Plays the card sound just before the start animation.
		SingletonBaseWithGameObject<SoundManager>.getInstance().playSE(SoundDef.SE_COMMON.GET_CARD);
	}
}
