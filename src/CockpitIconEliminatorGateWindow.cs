/*
 * Cycles short gate-window popups over a cockpit icon for an eliminator sub-mission.
 * updateSubmission stores the sub-mission and eliminator and copies its achievements into an
 * array. Update then calls loopDispGateWindow. Once a random interval has elapsed, it queues one
 * task that picks a random finished cell and fills it, and one task that draws the next interval.
 * Each popup takes the next achievement in round-robin order and, after a rate roll, shows either
 * that character's result or a summary comment. When the followed object is destroyed, the icon
 * ends itself.
 */
using UnityEngine;

public class CockpitIconEliminatorGateWindow : AbstractCockpitIcon {

	//=============================================
	// 定義
	//=============================================
	/// <summary>
	/// セルの位置
	/// </summary>
	enum CELLS_POS
	{
		TOP_LEFT = 0,
		TOP_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT,
	}

	//===========================================================================
	// フィールド
	//===========================================================================
	//=======================================
	// [Unity]Inspectorフィールド
	//=======================================
	[SerializeField] private float _intervalMin = 0.1f;              //!< 間隔最小値
	[SerializeField] private float _intervalMax = 1f;                //!< 間隔最大値
	/// <summary>
	/// Cells are picked at random and reused; a cell counts as free while its isEnd is true.
	/// </summary>
	[SerializeField] private CockpitIconEliminatorGateWindowCell[] _windowCells;
																	 //!< ゲートウィンドウセル
	[SerializeField] private int _commentDispRate = 10;				 //!< コメント表示％
	//======================================
	// 変数
	//======================================
	private float _intervalCnt = 0;									//!< 間隔カウンタ
	private float _interval = 0;									//!< 間隔
	private TaskQueue _taskQ = new TaskQueue();						//!< タスクキュー
	private int _dispCellIndex = 0;									//!< 表示セルインデックス
	private SubMission _subMission = null;							//!< サブミッション
	private Eliminator _eliminator = null;							//!< エリミネーター
	SubMission.CharacterAchieve[] _achives = null;					//!< 戦果
	private int _dispDataIndex = 0;									//!< 表示データのインデックス
	//===========================================================================
	// プロパティ
	//===========================================================================
	public SubMission.CharacterAchieve[] achives{ set{ _achives = value; }}

	//===========================================================================
	// 関数
	//===========================================================================
	/**
	 * 初期化.
	 *  @param	followObj	アイコンオブジェクト
	 *  @param	scene		シーンオブジェクト
	 */
	public void init(
		GameObject	followObj,
		GameMainScene		scene)
	{
		init(scene, followObj);
	}
	//--------------------------------------------------
	/**
	 * サブミッションの更新.
	 */
	//--------------------------------------------------
	public void updateSubmission(SubMission subMission, Eliminator eliminator)
	{
		if(subMission == null) { return; }

		// The stored instance is replaced only when the uid changes; with the same uid the first
		// instance is kept, and its achievements are copied again below.
		if(_subMission == null || _subMission.uid != subMission.uid)
		{
			_subMission = subMission;
		}

		_eliminator = eliminator;
		// The copy is taken on every call, so later changes to the sub-mission's achievements
		// appear only after the next updateSubmission. An empty collection gives a zero-length
		// array, which dispWindowCell treats as nothing to show.
		_achives = new SubMission.CharacterAchieve[_subMission.achieves.Values.Count];
		_subMission.achieves.Values.CopyTo(_achives, 0);
	}

	//--------------------------------------------------
	// [Unity]イベント関数
	//--------------------------------------------------
	protected override void Start()
	{
		Sys.assert(_windowCells != null,"windowCells is null.");

		base.Start();
	}

	protected override void Update()
	{
		// アイコンオブジェクトが消滅したらアイコンも消去する。
		if(followObj == null)
		{
			// Returns before base.Update and the queue run, so no further popups are scheduled for
			// an icon whose target is gone.
			end();
			return;
		}
		//AbstractCockpitIconの更新
		base.Update();
		//--------------------------------------------------
		// タスクキュー
		//--------------------------------------------------
		_taskQ.execute();
		//--------------------------------------------------
		// ゲートウィンドウループ表示
		//--------------------------------------------------
		loopDispGateWindow();
	}
	//===========================================================================
	// 内部関数
	//===========================================================================
	/**
	 * ゲートウィンドウ表示ループ.
	 */
	private void loopDispGateWindow()
	{
		//サブミッションが存在しなければ、使わない。
		if(_subMission == null) return;
		//--------------------------------------------------
		// 表示間隔の計算
		//--------------------------------------------------
		_intervalCnt += Time.deltaTime;
		// _interval starts at 0, so the first pair of tasks is queued on the first frame that has
		// a sub-mission.
		if(_intervalCnt < _interval)
		{
			return;
		}
		// Parking the interval at MaxValue stops this method from queuing another pair until the
		// second task below has run and set a real interval, so only one selection is pending at a
		// time.
		_interval = float.MaxValue;
		//仮インデックス(制約が発生するため,退避しておく)
		int candidateIndex = 0;
		//--------------------------------------------------
		// ウィンドウインスタンス抽出
		//--------------------------------------------------
		_taskQ.add(new Task(
			() =>
			{	//ウィンドウからランダムにインスタンスを抽出する。
				// The int overload of Range excludes its upper bound, so the index always falls
				// within the array; with four cells it is 0 to 3.
				candidateIndex = UnityEngine.Random.Range(0, _windowCells.Length);

				// 仮インデックスの場所にセルが存在しない（使用中）の場合は使えないので、
				// フレーム毎に判定し続ける。
				if(!_windowCells[candidateIndex].isEnd)
				{
					return;
				}

				// 表示インデックスが定まった。
				_dispCellIndex = candidateIndex;

				// 定められたインデックス分にインスタンスがあることを確かめる。
				Sys.assert(_dispCellIndex < _windowCells.Length, "Disp index out of range.");

				// 該当セルを表示する。
				dispWindowCell(_dispCellIndex);
			}
		));
		//--------------------------------------------------
		// 次回表示間隔計算
		//--------------------------------------------------
		_taskQ.add(new Task(
			() =>
			{
				//計算結果を表示間隔に更新
				_interval = UnityEngine.Random.Range(_intervalMin, _intervalMax);
				// The counter restarts only after the new interval is chosen; a draw of 0.4
				// between the defaults 0.1 and 1 means the next popup is queued after 0.4 seconds
				// of frame time.
				_intervalCnt = 0;
			}
		));
	}
	//-------------------------------------------
	/**
	 * 指定インデックスのウィンドウを表示.
	 */
	//-------------------------------------------
	private void dispWindowCell(int dispIndex)
	{
		//-------------------------------------------
		//データ作成
		//-------------------------------------------
		if(_achives.Length == 0) return;
		// Wraps an index left past the end after the array was replaced by a shorter one; e.g.
		// index 3 with only 2 achievements starts again at 0.
		if(_dispDataIndex >= _achives.Length) _dispDataIndex = 0;
		CockpitIconEliminatorGateWindowCell.Data data = new CockpitIconEliminatorGateWindowCell.Data(_achives[_dispDataIndex]);
		// The roll chooses the layout: when simulateProbability succeeds for _commentDispRate, the
		// cell shows the sub-mission summary comment instead of this achievement.
		data.isAchive = !MathExtension.simulateProbability((uint)_commentDispRate);
		data.subMission = _subMission;
		data.eliminator = _eliminator;
		//-------------------------------------------
		//データセット
		//-------------------------------------------
		_windowCells[dispIndex].setData(data);
		//--------------------------------------------------
		// 表示
		//--------------------------------------------------
		_windowCells[dispIndex].startDisp();
		//-------------------------------------------
		// 戦果データ
		//-------------------------------------------
		//インデックスを次へ
		++_dispDataIndex;
		//アチーブ数を超えたら、最初から
		if(_dispDataIndex == _achives.Length) _dispDataIndex = 0;
	}
}
