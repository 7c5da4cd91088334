/*
 * Renders one reward row in a scroll list: icon, name, a "×count" label and, when the row's value
 * is nonzero, an extra description built from a locale message. Awake creates a single
 * TreasureIcon per cell, and every updateView then sets it again. On first use, updateView records
 * where the base reward block sits so it can be shifted to a fixed Y for bonus rows and put back
 * for plain ones.
 */
using UnityEngine;

public class MissionDialogBonusCell : AbstractScrollObject<MissionDialogBonusCell.Data>
{
	//	Attribute
	public class Data
	{
		//	Property
		private uint _rewardId;
		public uint rewardId
		{
			get { return _rewardId; }
		}


		private uint _rewardCount;
		public uint rewardCount
		{
			get { return _rewardCount; }
		}


		private ITreasureContent _reward;
		public ITreasureContent reward
		{
			get { return _reward; }
		}


		private uint _value;
		public uint value
		{
			get { return _value; }
		}


		//	Method
		public Data(uint rewardId, uint rewardCount, ITreasureContent reward, uint value)
		{
			_rewardId = rewardId;
			_rewardCount = rewardCount;
			_reward = reward;
			_value = value;
		}
	}

	//	Field
	[SerializeField]
	protected UILabel _rewardName = null;
	[SerializeField]
	protected UILabel _rewardCount = null;
	[SerializeField]
	protected UILabel _addRewardDesc = null;
	[SerializeField]
	private Transform _treasureIconParent = null;
	[SerializeField]
	private TreasureIcon _treasureIconPrefab = null;
	[SerializeField]
	protected UISprite _statusUpIcon = null;
	[SerializeField]
	private UIWidget _baseRewardParent = null;
	[SerializeField]
	private float _fixPosY = 0.0f;
	private TreasureIcon _treasureIcon = null;
	/// <summary>
	/// Null until the first updateView, which records the block's layout position once.
	/// </summary>
	private Vector3? _baseRewardDefaultPos = null;

	//	Method
	private void Awake()
	{
		Sys.assert(_treasureIconParent != null, "treasureIconParent is null.");
		Sys.assert(_treasureIconPrefab != null, "treasureIconPrefab is null.");

		// The icon is instantiated once per cell; later updates only change what it shows.
		GameObject obj = Instantiate(_treasureIconPrefab.gameObject) as GameObject;
		obj.transform.SetParentKeepingLocalWithoutLayer(_treasureIconParent);
		_treasureIcon = obj.GetComponent<TreasureIcon>();
		Sys.assert(_treasureIcon != null, "treasureIcon is null.");
	}


	protected override void Start()
	{
		base.Start();
		Sys.assert(_rewardName != null, "reward Name is null.");
		Sys.assert(_rewardCount != null, "reward Count is null.");
		Sys.assert(_addRewardDesc != null, "add Reward Desc is null.");
		Sys.assert(_statusUpIcon != null, "status Up Icon is null.");
		Sys.assert(_baseRewardParent != null, "base Reward Parent is null.");
	}


	protected override void updateView()
	{
		var masterData = SingletonBase<DataManager>.getInstance().masterLocale;

		_treasureIcon.set(data.reward, AbstractTreasureImage.IMAGE_SIZE.SMALL);
		_rewardName.text = data.reward.name;
		// A count of 3 gives "×3".
		_rewardCount.text = "×" + data.rewardCount.ToString();

		// This must run before the move below, or the shifted position would be saved as the
		// default.
		if (!_baseRewardDefaultPos.HasValue)
		{
			_baseRewardDefaultPos = _baseRewardParent.transform.localPosition;
		}
		if (data.value > 0)
		{
			_baseRewardParent.transform.localPosition = new Vector3(0, _fixPosY, 0);
			_addRewardDesc.gameObject.SetActive(true);
			// data.value is passed with the PLUS_BASE_REWARD locale message to
			// UIFormat.replaceCount.
			_addRewardDesc.text = UIFormat.replaceCount(masterData.get(LocaleDef.ELIMINATOR.PLUS_BASE_REWARD).msg, data.value);
		}
		else
		{
			// Hidden here and re-shown above when a reused cell later gets a nonzero value.
			_baseRewardParent.transform.localPosition = _baseRewardDefaultPos.Value;
			_addRewardDesc.gameObject.SetActive(false);
		}

		// This base class always hides the status icon; MissionListBonusCell still recolors it.
		_statusUpIcon.gameObject.SetActive(false);
	}

}
