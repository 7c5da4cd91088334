/*
 * Builds and scrolls the credits list. init loads three cell prefabs asynchronously. Once all
 * three are in, createStaffRollCells lays out project, company and person cells from top to bottom
 * under the scroll view, using the staff master data. Update then moves the view upward at a set
 * speed and asks the scene to leave once the list has passed the top. onCreatedPrefab collects the
 * overlay prefabs and passes them their parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/** <summary>スタッフロール表示UI.</summary> */
public class StaffRollUI : AbstractUIRoot
{
	/** <summary>プロジェクトセル名.</summary> */
	private const string CELL_PROJECT_NAME = "StaffRollCellProject";
	/** <summary>カンパニーセル名.</summary> */
	private const string CELL_COMPANY_NAME = "StaffRollCellCompany";
	/** <summary>名前セル名.</summary> */
	private const string CELL_PERSONS_NAME = "StaffRollCellPersons";

	/** <summary>セルプレハブ名リスト.</summary> */
	private static readonly string[] CELL_PREFAB_NAMES =
	{
		CELL_PROJECT_NAME,
		CELL_COMPANY_NAME,
		CELL_PERSONS_NAME,
	};

	//******************************************************************
	// Member
	//******************************************************************
	[SerializeField] private	UIPanel				_uiPanel		= null;

	/** スクロールビュー. */
	[SerializeField] private	UIScrollView		_scrollview		= null;
	/** スプリングビュー. */
	[SerializeField] private	SpringPanel			_springPanel	= null;
	/** スクロールビューエリア. */
	[SerializeField] private	UIWidget			_scrollviewArea	= null;
	/** プロジェクトの間隔調整値. */
	[SerializeField] private	float				_addProjectAlignment = 0.0f;
	/** カンパニーの間隔調整値. */
	[SerializeField] private	float				_addCompanyAlignment = 0.0f;
	/** 人名の間隔調整値. */
	[SerializeField] private	float				_addPersonsAlignment = 0.0f;

	/** <summary>最後のロゴから画面外に抜けるまでの補正値.</summary> */
	[SerializeField] private	float				_addLastSpaceRatio = 0.5f;

	/** [1ページUI] スクロール操作ボタン. */
	[SerializeField] private EventNotificationButton _scrollObj = null;

	/** <summary>自動スクロール速度.</summary> */
	[SerializeField] private	float				_autoScrollSpeed = 100.0f;

	//------------------------------------------------------------------
	/** シーンクラス. */
	private StaffRollScene _scene = null;

	/** UIオブジェクトリスト. */
	private List<IStaffRollUIObject> _uiObjs = new List<IStaffRollUIObject>();
	/** セルのハンドル群. */
	private Hashtable _cellHdls	= new Hashtable();

	/** <summary>スタッフロールが作成済みか.</summary> */
	private bool _isCreatedStaffRoll = false;

	/** <summary>自動スクロールするか.</summary> */
	private bool _autoScroll = false;

	//******************************************************************
	// Property
	//******************************************************************
	override public AbstractMasterUIButtonStateBase.TYPE	uiType	{get{return AbstractMasterUIButtonStateBase.TYPE.STAFF_ROLL;}}

	//******************************************************************
	// Public Method
	//******************************************************************
	/** <summary>開始.</summary> */
	public void init(StaffRollScene scene)
	{
		base.init();

		_scene = scene;

		// Cell prefab loading starts here. The cells are created later from the load callback, so
		// isLoaded stays false until then.
		this.initStaffRoll();

		// スクロールボタンタッチイベント.
		_scrollObj.onPress.Add(
			(isPressed) => {
				// Holding the scroll button pauses auto scroll and releasing it resumes scrolling,
				// even if startScroll has not been called yet.
				_autoScroll = !isPressed;
			});
	}

	/** <summary>ロードされているか.</summary> */
	public bool isLoaded()
	{
		if(!_isCreatedStaffRoll)
		{
			return false;
		}

		return this.isLoadedUiResources;
	}

	/** <summary>スクロール速度を設定.</summary> */
	public bool setSpeed(float speed)
	{
		return false;
	}

	/** <summary>ランカーズユニオンベースへ移動.</summary> */
	public bool moveToRankersUnionBase()
	{
		return _scene.moveToRankersUnionBase();
	}

	//------------------------------------------------------------------
	/** <summary>ボタン状態設定.</summary> */
	public override void setButtonState(AbstractMasterUIButtonStateBase data)
	{
	}

	/** <summary>ボタン選択状態設定.</summary> */
	public override void setButtonSelectionIcon(AbstractMasterUIButtonStateBase data, Action<CommonSelectionTargetIcon> onEnd)
	{
	}

	/** <summary>スクロール開始.</summary> */
	public void startScroll()
	{
		// The scene calls this once the first background is shown.
		_autoScroll = true;
	}

	//******************************************************************
	// Protected/Private Method
	//******************************************************************
	/** <summary> Use this for initialization.</summary> */
	protected override void Start()
	{
		base.Start();

		Sys.assert(_scrollview != null, "scrollview is null.");
		Sys.assert(_scrollviewArea != null, "scrollviewArea is null.");
	}

	/** <summary> Update this for update <c>MonoBehaviour</c>.</summary> */
	protected override void Update()
	{
		base.Update();

		if(_autoScroll)
		{
			// スプリングビュー回避.
			if(!_springPanel.enabled)
			{
				// Moves the view up by speed times frame time: at speed 100 and 0.02 s per frame,
				// that is 2 units per frame.
				_scrollview.MoveRelative(new Vector3(0.0f, _autoScrollSpeed * Time.deltaTime, 0.0f));
			}

			// スクロールがエリア外に抜けたら次のシーンへ.
			Vector3 pos = _scrollview.transform.localPosition;
			// Exits once the view has moved past the whole content area plus half the panel; an
			// area of 2300 and a panel of 600 put the threshold at 2600. This check fires again on
			// every later frame, and the scene ignores the repeat calls.
			if(pos.y > _scrollviewArea.height + (_uiPanel.height * 0.5f))
			{
				this.moveToRankersUnionBase();
			}
		}
	}

	/** <summary>プレハブ生成完了通知.</summary> */
	protected override void onCreatedPrefab(PrefabCreateParam prefabInfo, AbstractPrefab go)
	{
		// Every IStaffRollUIObject is kept in _uiObjs; the two corner objects also receive the
		// prefab's parameter object.
		IStaffRollUIObject obj = go as IStaffRollUIObject;
		if(obj != null)
		{
			_uiObjs.Add(obj);
		}

		// パラメータを設定.
		StaffRollUIBottomLeftObject tipObj = go as StaffRollUIBottomLeftObject;
		if(tipObj != null)
		{
			tipObj.setParam(prefabInfo.prefabParam);
		}

		// パラメータを設定.
		StaffRollUITopRightObject infoObj = go as StaffRollUITopRightObject;
		if(infoObj != null)
		{
			infoObj.setParam(prefabInfo.prefabParam);
		}
	}

	/** <summary>スタッフロール初期化.</summary> */
	private void initStaffRoll()
	{
		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		List<Action<System.Action>> actions = new List<Action<System.Action>>(3);

		MultipleAction multiple = new MultipleAction();

		// Each cell prefab gets one load action. MultipleAction runs them and calls
		// createStaffRollCells after every action has reported completion.
		foreach(string cellPrefabName in CELL_PREFAB_NAMES)
		{
			// Locals are declared inside the loop, so each closure captures its own name and
			// handle.
			string name = cellPrefabName;

			IHandle hdl = null;

			actions.Add(
				(onFinishedOne) => {

					hdl = rm.loadAsync<GameObject>(	PathDef.PACK_TYPE.COMMON,
												name,
												(obj) => {

													// Stores the handle under the prefab name. The
													// create methods below look it up by that name and
													// return false when it is absent.
													if(!_cellHdls.ContainsKey(name))
													{
														_cellHdls.Add(name, hdl);
													}

													onFinishedOne();
												},
												ResourceManager.IMPORTANCE.HIGH,
												NetworkRequest.PRIORITY.MIDDLE0,
												false);
				});
		}

		multiple.execute(
				actions,
				this.createStaffRollCells);
	}

	/** <summary>セル生成.</summary> */
	private void createStaffRollCells()
	{
		DataManager dm = SingletonBase<DataManager>.getInstance();

		MasterStaffDriver staff = dm.masterStaff;

		Dictionary<uint, MasterStaffProject> projects = staff.getProjects();
		Dictionary<uint, MasterStaffCompany> companys = staff.getCompanys();
		Dictionary<uint, MasterStaffPost> posts = staff.getPosts();

		List<MasterStaffPerson> persons = staff.getPersons().ToValueList<uint, MasterStaffPerson>();
		persons.Sort(
				(a, b) => {

					// Sorts by personId in ascending order. This order alone decides the sequence
					// of projects, companies and posts in the roll.
					return (int)a.personId - (int)b.personId;
				});

		uint oldProjectId = 0;
		uint oldCompanyId = 0;

		List<MasterStaffPerson> personsPerPost = new List<MasterStaffPerson>();

		// The layout cursor starts half a panel height below the scroll view origin and only ever
		// moves down.
		Vector3 newCreatePos = new Vector3(0.0f, -_uiPanel.height * 0.5f, 0.0f);
		for(int i=0; i<persons.Count; i++)
		{
			MasterStaffPerson person = persons[i];

			uint next_projectId = 0;
			uint next_companyId = 0;
			uint next_postId = 0;
			// For the last person the next IDs stay 0, so its group is closed unless all of its
			// own IDs are 0.
			if(i + 1 < persons.Count)
			{
				MasterStaffPerson person_next = persons[i+1];

				next_projectId = person_next.projectId;
				next_companyId = person_next.companyId;
				next_postId = person_next.postId;
			}

			personsPerPost.Add(person);

			// プロジェクト.
			{
				uint projectId = person.projectId;

				// A project heading is added whenever the project differs from the last one
				// placed. A project ID missing from the dictionary throws at this lookup.
				if(projectId != oldProjectId)
				{
					if(this.createProjectLabels(ref newCreatePos, projects[projectId]))
					{
						// Recorded only on success, so a failed create is retried with the next
						// person.
						oldProjectId = projectId;

						// カンパニーも初期化.
						oldCompanyId = 0;
					}
				}
			}

			// カンパニー.
			{
				uint companyId = person.companyId;

				if(companyId != oldCompanyId)
				{
					if(this.createCompanyLabels(ref newCreatePos, companys[companyId]))
					{
						oldCompanyId = companyId;
					}
				}
			}

			// 役職毎に人物をまとめて表示.
			{
				// Persons accumulate until the next person differs in project, company or post.
				// For example, A and B in post 1 followed by C in post 2 give one cell listing A
				// and B, then a cell listing C.
				uint postId = person.postId;

				// 同じ人グループが終わったら生成.
				if( person.projectId != next_projectId ||
					person.companyId != next_companyId ||
					person.postId != next_postId)
				{
					// 生成完了したらリセット.
					if(this.createPersonLabels(ref newCreatePos, posts[postId], personsPerPost))
					{
						// If creation fails the list is kept, so those names carry over into the
						// next group's cell.
						personsPerPost.Clear();
					}
				}
			}
		}

		// スクロールエリア確定.
		{
			Bounds preBounds = _scrollview.bounds;

			// Content height is the cursor's distance from a point _addLastSpaceRatio panels up. A
			// cursor at -2000, a panel of 600 and a ratio of 0.5 give |-2000 - 300| = 2300.
			_scrollviewArea.height = (int)Math.Abs(newCreatePos.y - (_uiPanel.height * _addLastSpaceRatio));
			_scrollviewArea.width = (int)(preBounds.size.x);

			_scrollview.ResetPosition();
		}

		// Set last, so isLoaded turns true only after every cell has been placed.
		_isCreatedStaffRoll = true;
	}

	/** <summary>プロジェクトラベル生成.</summary> */
	private bool createProjectLabels(ref Vector3 pos, MasterStaffProject project)
	{
		// 読み込み済みかチェック.
		if(!_cellHdls.ContainsKey(CELL_PROJECT_NAME))
		{
			return false;
		}

		IHandle handle = _cellHdls[CELL_PROJECT_NAME] as IHandle;

		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		GameObject prefab = rm.getResource<GameObject>(handle);

		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		StaffRollCellProject cell = go.GetComponent<StaffRollCellProject>();

		// Half the alignment goes above the cell and half below it. With align 20, height 30 and
		// the cursor at -300, the cell sits at -310 and the cursor ends at -350.
		float align = (_addProjectAlignment * 0.5f);
		pos.y -= align;

		cell.init(_scrollview.transform, pos, project);

		pos.y -= align + cell.height;

		return true;
	}

	/** <summary>カンパニーラベル生成.</summary> */
	private bool createCompanyLabels(ref Vector3 pos, MasterStaffCompany company)
	{
		// 読み込み済みかチェック.
		if(!_cellHdls.ContainsKey(CELL_COMPANY_NAME))
		{
			return false;
		}
	
		IHandle handle = _cellHdls[CELL_COMPANY_NAME] as IHandle;

		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
	
		GameObject prefab = rm.getResource<GameObject>(handle);

		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		StaffRollCellCompany cell = go.GetComponent<StaffRollCellCompany>();

		// Uses the same spacing rule as the project cell, with the company alignment value.
		float align = (_addCompanyAlignment * 0.5f);
		pos.y -= align;

		cell.init(_scrollview.transform, pos, company);

		pos.y -= align + cell.height;

		return true;
	}

	/** <summary>人名ラベル生成.</summary> */
	private bool createPersonLabels(ref Vector3 pos, MasterStaffPost post, List<MasterStaffPerson> persons)
	{
		// An empty group creates no cell and returns false, so the caller keeps its list
		// unchanged.
		if(persons.Count <= 0)
		{
			return false;
		}

		// 読み込み済みかチェック.
		if(!_cellHdls.ContainsKey(CELL_PERSONS_NAME))
		{
			return false;
		}

		IHandle handle = _cellHdls[CELL_PERSONS_NAME] as IHandle;

		ResourceManager rm = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		
		GameObject prefab = rm.getResource<GameObject>(handle);

		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		StaffRollCellPersons cell = go.GetComponent<StaffRollCellPersons>();

		float align = (_addPersonsAlignment * 0.5f);
		pos.y -= align;

		// Names are passed in the order they were collected, which follows the personId sort.
		cell.init(_scrollview.transform, pos, post, persons.ToArray());

		pos.y -= align + cell.height;

		return true;
	}
}
