/*
 * Shows one top ranker in the scroll list. Each updateView looks up the character by code in
 * player data to fill in its name, level, class icon and grade prefab. The portrait comes from
 * Data.charaIcon, and the loading indicator stays visible while that texture is still null.
 */
using UnityEngine;

public class MissionTopRankerDialogCell : AbstractScrollObject<MissionTopRankerDialogCell.Data>
{
	//	Attribute
	public class Data
	{
		//	Property
		private SubMission.CharacterAchieve _charaAchive;
		public SubMission.CharacterAchieve charaAchive
		{
			get { return _charaAchive; }
		}


		/// <summary>
		/// Starts null and is assigned by MissionClearTopRankerDialog when the avatar icon finishes
		/// loading, so a later updateView picks it up.
		/// </summary>
		private Texture _charaIcon = null;
		public Texture charaIcon
		{
			get { return _charaIcon; }
			set { _charaIcon = value; }
		}

		//	Method
		public Data(SubMission.CharacterAchieve charaAchive)
		{
			_charaAchive = charaAchive;
		}
	}

	//	Field
	[SerializeField]
	private UILabel _level = null;
	[SerializeField]
	private UILabel _name = null;
	[SerializeField]
	private UITexture _charaIcon = null;
	[SerializeField]
	private ClassImage _classIcon = null;
	[SerializeField]
	private GameObject _gradeParent = null;
	[SerializeField]
	private CommonLoading _loadingIcon = null;
	[SerializeField]
	private RankingGradeIcon.DISP_TYPE _iconDispType = RankingGradeIcon.DISP_TYPE.NORMAL;

	//	Method
	protected override void Start()
	{
		base.Start();
		Sys.assert(_level != null, "level is null.");
		Sys.assert(_name != null, "name is null.");
		Sys.assert(_charaIcon != null, "charaIcon is null.");
		Sys.assert(_classIcon != null, "classIcon Icon is null.");
		Sys.assert(_gradeParent != null, "gradeParent is null.");
		Sys.assert(_loadingIcon != null, "loadingIcon is null.");
	}


	protected override void updateView()
	{

		var player = SingletonBase<DataManager>.getInstance().player;
		var character = player.get(data.charaAchive.characterCode).findCharacterByCode(data.charaAchive.characterCode);

		_name.text = character.name;
		_level.text = character.level.ToString();
		_classIcon.set(character.avatar.classInfo);
		_charaIcon.mainTexture = data.charaIcon;
		// The spinner is shown exactly while no texture has arrived; a null mainTexture leaves the
		// portrait empty.
		_loadingIcon.disp(data.charaIcon == null);
		UIClassGrade.setGradePrefab(_gradeParent.transform, character.avatar.classInfo.grade, _iconDispType);
	}
}
