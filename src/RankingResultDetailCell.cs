/*
 * Scroll-list row for one ranking result: the ranking name, rank text, points, grade emblem and a
 * character icon. The icon arrives later, and a loading indicator shows until it does. Data holds
 * the row values. updateView copies them to the widgets each time it runs, and rebuilds the grade
 * prefab only when the grade changes. A click hands the ranking id to the callback given in init.
 */
using UnityEngine;

public class RankingResultDetailCell : AbstractScrollObject<RankingResultDetailCell.Data>
{
	/// <summary>
	/// Row values. charaIcon starts null and is filled in once the avatar texture is ready.
	/// </summary>
	public class Data
	{
		private MasterRanking _mr;

		private uint _point;

		private string _rank = string.Empty;

		private RankingGrade _grade;

		private Texture _charaIcon;

		public MasterRanking mr => _mr;

		public Texture charaIcon
		{
			get
			{
				return _charaIcon;
			}
			set
			{
				_charaIcon = value;
			}
		}

		public RankingGrade grade => _grade;

		/// <summary>
		/// Formatted on every read, so a point of 0 shows as "0".
		/// </summary>
		public string point => _point.ToString();

		public string rank => _rank;

		public Data(MasterRanking mr, uint point, string rank, RankingGrade grade)
		{
			_mr = mr;
			_point = point;
			_rank = rank;
			_grade = grade;
		}
	}

	[SerializeField]
	private UILabel _rankingName;

	[SerializeField]
	private UITexture _charaIcon;

	[SerializeField]
	private Transform _gradeParent;

	[SerializeField]
	private UILabel _rank;

	[SerializeField]
	private UILabel _point;

	[SerializeField]
	private CommonLoading _loadingIcon;

	[SerializeField]
	private RankingGradeIcon.DISP_TYPE _dispType = RankingGradeIcon.DISP_TYPE.NORMAL;

	private RankingGrade _curGrade;

	private System.Func<uint, bool> _selectRanking;

	/// <summary>
	/// The callback's bool result is what clickIconButtonProc receives when the row is clicked.
	/// </summary>
	public void init(System.Func<uint, bool> selectRanking)
	{
		_selectRanking = selectRanking;
	}

	public void onClick()
	{
		UIInteractionUtils.clickIconButtonProc(() => _selectRanking(data.mr.rankingId));
	}

	protected override void Start()
	{
		base.Start();
		Sys.assert(_rankingName != null, "rankingName is null.");
		Sys.assert(_charaIcon != null, "charaIcon is null.");
		Sys.assert(_gradeParent != null, "gradeParent is null.");
		Sys.assert(_rank != null, "rank is null.");
		Sys.assert(_point != null, "point is null.");
		Sys.assert(_loadingIcon != null, "loadingIcon is null.");
	}

	protected override void updateView()
	{
		Texture charaIcon = data.charaIcon;
		// The loading indicator stays visible exactly while no texture has arrived.
		_loadingIcon.disp(charaIcon == null);
		// Assigns the texture only when it changes, so repeated refreshes leave an unchanged icon
		// alone.
		if (_charaIcon.mainTexture != charaIcon)
		{
			_charaIcon.mainTexture = charaIcon;
		}
		DataManager instance = SingletonBase<DataManager>.getInstance();
		// The name is looked up from the master by id on each refresh, rather than read from
		// data.mr.
		_rankingName.text = instance.masterRanking.get(data.mr.rankingId).name;
		_rank.text = data.rank;
		_point.text = data.point;
		RankingGrade grade = data.grade;
		// _curGrade starts at its default, so the first refresh always builds the emblem. After
		// that, the prefab is rebuilt only when a row with a different grade is shown.
		if (_curGrade != grade)
		{
			_curGrade = grade;
			UIClassGrade.setGradePrefab(_gradeParent, RankingGrade.getTargetClassGrade(_curGrade), _dispType);
		}
	}
}
