/*
 * Shows one ranking-grade entry in a scroll list: the range of ranks that a grade covers in a
 * season, a character icon, the grade badge, and a marker when the grade matches the one the owner
 * reports as current. Data holds the season, ranking id and grade, plus an icon texture that
 * arrives later, either set directly or loaded asynchronously through updateAvatarIcon. updateView
 * reads that Data on every refresh. The owner must call init with a callback that supplies the
 * current grade, or the current-grade marker never lights up.
 */
using System;
using UnityEngine;

public class ScrollRankingGradeCell : AbstractScrollObject<ScrollRankingGradeCell.Data>
{
	public class Data
	{
		private RankingSeason _season;
		private uint _rankingId;
		private RankingGrade _rankingGrade;
		private Texture _charaIcon;

		public Data(RankingSeason season, uint rankingId, RankingGrade grade)
		{
			_season = season;
			_rankingId = rankingId;
			_rankingGrade = grade;
		}

		public RankingSeason season{get{return _season;}}
		public uint rankingId{get{return _rankingId;}}
		public RankingGrade rankingGrade{get{return _rankingGrade;}}
		public Texture charaIcon{get{return _charaIcon;}}

		public void setCharacterIcon(Texture iconTexture)
		{
			_charaIcon = iconTexture;
		}

		/// <summary>
		/// Builds avatar data for this entry's grade from the character's avatar and asks the icon
		/// manager for its texture. The texture is stored only inside the manager's callback, so
		/// charaIcon stays null, and the cell keeps its loading indicator, until that callback
		/// fires. The rankingId argument is used here, not the stored _rankingId, and onLoaded lets
		/// the caller refresh the cell once the icon is in.
		/// </summary>
		public void updateAvatarIcon(uint rankingId, PlayerCharacter character, Action onLoaded = null)
		{
			var avatarIconMgr = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();

			var avatarData = MasterAvatarDriver.createAvatarByRankingGrade(character.avatar, rankingId, _rankingGrade);
			avatarIconMgr.create(avatarData, (tex) => 
			{
				_charaIcon = tex;
				if(onLoaded != null){onLoaded();}
			});
		}
	}
	[SerializeField] private UITexture _charaIcon = null;
	[SerializeField] private UILabel _rankLow = null;
	[SerializeField] private UILabel _rankHigh = null;
	[SerializeField] private UILabel _title = null;
	[SerializeField] private UnityEngine.GameObject _gradeParent = null;
	[SerializeField] private UnityEngine.GameObject _curRank = null;
	[SerializeField] private UISprite _buttonSprite = null;
	[SerializeField] private SpriteChanger _curGradeSprite = null;
	[SerializeField] private SpriteChanger _difGradeSprite = null;
	[SerializeField] private RankingGradeIcon.DISP_TYPE _iconDispType = RankingGradeIcon.DISP_TYPE.NORMAL;
	[SerializeField] private CommonLoading _loadingIcon = null;

	/// <summary>
	/// Stays null until init is called; while it is null, every grade is drawn with the not-current
	/// sprite and the marker hidden.
	/// </summary>
	private Func<RankingGrade> _getCurrentCharacterRankingGrade = null;
	private RankingGrade _curDispGrade = null;

	public void init(Func<RankingGrade> getCurRankGrade)
	{
		_getCurrentCharacterRankingGrade = getCurRankGrade;
	}

	protected override void Start()
	{
		base.Start();

		Sys.assert(_charaIcon != null, "charaIcon is null.");
		Sys.assert(_rankLow != null, "rankLow is null.");
		Sys.assert(_rankHigh != null, "rankHigh is null.");
		Sys.assert(_title != null, "title is null.");
		Sys.assert(_gradeParent != null, "gradeParent is null.");
		Sys.assert(_curRank != null, "curRank is null.");
		Sys.assert(_buttonSprite != null, "buttonSprite is null.");
		Sys.assert(_curGradeSprite != null, "curGradeSprite is null.");
		Sys.assert(_difGradeSprite != null, "difGradeSprite is null.");
		Sys.assert(_loadingIcon != null, "loadingIcon is null.");
	}

	protected override void updateView()
	{
		var grade = data.rankingGrade;

		_rankHigh.text = data.season.getRankHighest(grade).ToString();

		string rank = string.Empty;
		uint rankLow = data.season.getRankLowest(grade);
		// A lowest rank of 0 is not printed as a number but replaced by a localized message; for
		// example, 500 shows "500", while 0 shows the locale text.
		if(rankLow != 0)
		{
			rank = rankLow.ToString();
		}
		else
		{
			rank = SingletonBase<DataManager>.getInstance().masterLocale.get(LocaleDef.RANKING._671).msg;
		}
		_rankLow.text = rank;

		if(_getCurrentCharacterRankingGrade != null
		&& grade == _getCurrentCharacterRankingGrade())
		{
			_curGradeSprite.change();
			_curRank.SetActive(true);
		}
		else
		{
			_difGradeSprite.change();
			_curRank.SetActive(false);
		}

		_charaIcon.mainTexture = data.charaIcon;
		// The loading spinner stays visible for as long as no icon texture has been delivered to
		// the data.
		_loadingIcon.disp(data.charaIcon == null);

		// The badge prefab is rebuilt only when the grade differs from the one last drawn, so
		// repeated refreshes with the same grade do not recreate it.
		if(_curDispGrade == null || _curDispGrade != grade)
		{
			UIClassGrade.setGradePrefab(_gradeParent.transform, grade, _iconDispType);
			_curDispGrade = grade;
		}
	}
}
