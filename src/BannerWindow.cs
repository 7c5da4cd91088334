using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バナー枠
/// </summary>
public class BannerWindow : AbstractPrefab, IRankersUnionBaseUIObject, IWorldMapUIObject {
	//==============================
	// 内部クラス
	//==============================
	/// <summary>
	/// バナータイプ別に必要なことを処理するクラスの基底クラス
	/// </summary>
	public abstract class AbstractBannerTypeUtil {
		/// <summary>
		/// 無効なバナーかどうか
		/// </summary>
		/// <param name="abstractBanner">バナー</param>
		/// <param name="now">現在時刻</param>
		/// <returns></returns>
		public abstract bool isInvalid( AbstractBanner abstractBanner, DateTime now );

		/// <summary>
		/// すべてのバナーが表示しているバナーと一致するかどうか
		/// </summary>
		/// <param name="dispDatas">表示しているバナーのデータ</param>
		/// <param name="allDatas">すべてのバナーのデータ</param>
		/// <returns>データに変更があるかどうか</returns>
		public abstract bool isChanged( List<ScrollBannerCell.BannerData> dispDatas, AbstractBanner[] allDatas );
	}

	/// <summary>
	/// Banner（お知らせ）を処理するクラス
	/// </summary>
	public class TypeCommonUtil : AbstractBannerTypeUtil {
		/// <summary>
		/// 無効なバナーかどうか
		/// </summary>
		/// <param name="abstractBanner">バナー</param>
		/// <param name="now">現在時刻</param>
		/// <returns></returns>
		public override bool isInvalid( AbstractBanner abstractBanner, DateTime now ) {
			var banner = abstractBanner as Banner;
			if( banner == null ) {
				return true;
			}

			// A banner is invalid before its start time or after its end time; both bounds are
			// exclusive at now.
			return banner.startTime > now || banner.endTime < now;
		}

		/// <summary>
		/// すべてのバナーが表示しているバナーと一致するかどうか
		/// </summary>
		/// <param name="dispDatas">表示しているバナーのデータ</param>
		/// <param name="allDatas">すべてのバナーのデータ</param>
		/// <returns>データに変更があるかどうか</returns>
		public override bool isChanged( List<ScrollBannerCell.BannerData> dispDatas, AbstractBanner[] allDatas ) {
			// Reports a change when a shown banner has ended or a banner not shown has started, so
			// the strip rebuilds.
			DateTime now = TimeManager.getInstance().now();
			var allBannerData = new List<AbstractBanner>( allDatas );

			// 表示しているデータの終了した時間と比較する
			foreach( var dispData in dispDatas ) {
				// Removes shown entries so the second loop only checks banners that are not on
				// screen.
				allBannerData.Remove( dispData.data );

				var banner = dispData.data as Banner;
				if( banner == null ) {
					// Any entry that is not a Banner stops the check at once and reports no
					// change.
					return false;
				}

				if( banner.endTime < now ) {
					return true;
				}
			}

			// すべてのデータの開始した時間と比較する
			foreach( var allData in allBannerData ) {
				var banner = allData as Banner;
				if( banner == null ) {
					return false;
				}

				// Compares to now with both the start and end time, so only a banner that is
				// running and not shown counts as a change.
				if( banner.startTime < now && banner.endTime >= now ) {
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Gatya（ガチャ）を処理するクラス
	/// </summary>
	public class TypeGachaUtil : AbstractBannerTypeUtil {
		/// <summary>
		/// 無効なバナーかどうか
		/// </summary>
		/// <param name="abstractBanner">バナー</param>
		/// <param name="now">現在時刻</param>
		/// <returns></returns>
		public override bool isInvalid( AbstractBanner abstractBanner, DateTime now ) {
			// Draw banners are never filtered and never trigger a rebuild.
			return false;
		}

		/// <summary>
		/// すべてのバナーが表示しているバナーと一致するかどうか
		/// </summary>
		/// <param name="dispDatas">表示しているバナーのデータ</param>
		/// <param name="allDatas">すべてのバナーのデータ</param>
		/// <returns>データに変更があるかどうか</returns>
		public override bool isChanged( List<ScrollBannerCell.BannerData> dispDatas, AbstractBanner[] allDatas ) {
			return false;
		}
	}

	//==============================
	// プロパティ
	//==============================
	/// <summary>
	/// ワールドマップUIのボタン一覧のアクセサ
	/// </summary>
	public WorldMapUI.Button[] buttons {
		get {
			// The banner window has no world map buttons, so it always returns null.
			return null;
		}
	}


	//==============================
	// フィールド
	//==============================
	/// <summary>
	/// 表示セル数
	/// </summary>
	[SerializeField]
	private int _cellCount = 1;

	/// <summary>
	/// セルのオフセット
	/// </summary>
	[SerializeField]
	private float _cellOffset = 400.0f;

	/// <summary>
	/// 演出を再生するプレイヤー
	/// </summary>
	[SerializeField]
	private TweenersPlayer _player;

	/// <summary>
	/// スクロールビューのサイズ
	/// </summary>
	[SerializeField]
	private UIWidget _scrollviewSize;

	/// <summary>
	/// 保存オブジェクトスクロールビュー
	/// </summary>
	[SerializeField]
	private SavingObjectScrollView _scrollviewPrefab;

	/// <summary>
	/// スクロールバナーのセル
	/// </summary>
	[SerializeField]
	private ScrollBannerCell _cellPrefab;

	/// <summary>
	/// 保存オブジェクトスクロールビュー本体
	/// </summary>
	private SavingObjectScrollView _scrollview;

	/// <summary>
	/// 次のスクロールが行われる時間
	/// </summary>
	private float _nextUpdateTime = 0.0f;

	/// <summary>
	/// 現在のデータ番号
	/// </summary>
	private int _curData = 0;

	/// <summary>
	/// タスクキュー
	/// </summary>
	private TaskQueue _taskQ = new TaskQueue();

	/// <summary>
	/// バナーデータ
	/// </summary>
	private AbstractBanner[] _bannerDatas;

	/// <summary>
	/// バナーを表示するかどうか
	/// </summary>
	private bool _isDisp = false;

	/// <summary>
	/// タスクを追加する
	/// </summary>
	private Func<TaskSystem.Tasks, bool> _addTasks;

	/// <summary>
	/// バナータイプ別に必要なことを処理するクラスのインスタンス
	/// </summary>
	private AbstractBannerTypeUtil _bannerTypeUtil;


	//==============================
	// パブリック関数
	//==============================
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="bannerDatas">バナーのデータ</param>
	/// <param name="addTasks">タスクを追加する関数</param>
	/// <param name="bannerTypeUtil">バナータイプ別の処理クラスのインスタンス</param>
	public void init( AbstractBanner[] bannerDatas, Func<TaskSystem.Tasks, bool> addTasks, AbstractBannerTypeUtil bannerTypeUtil = null ) {
		_addTasks = addTasks;
		_bannerTypeUtil = bannerTypeUtil;

		// データがなかったら
		if( bannerDatas == null || bannerDatas.Length == 0 ) {
			// With no data the object is deactivated and _scrollview stays null; the public calls
			// that check for null do nothing.
			gameObject.SetActive( false );
		}
		else {
			_bannerDatas = bannerDatas;

			// 優先度順にソート
			Array.Sort( _bannerDatas, ( a, b ) => b.dispPriority - a.dispPriority );

			initScrollview();
			initBanner();
		}
	}

	/// <summary>
	/// ボタンを表示（WorldMapUI、FindUnionWindow用）
	/// </summary>
	public void frameIn() {
		if( _scrollview == null ) {
			return;
		}
		if( _isDisp ) {
			return;
		}
		// バナーが存在しなければ表示しない
		var ctrl = getCtrl();
		// A strip with no valid banners is never slid in.
		if( ctrl.datas.Count <= 0 ) {
			return;
		}
		_isDisp = true;
		_player.playStartTweenerList();
	}

	/// <summary>
	/// ボタンを非表示（WorldMapUI、FindUnionWindow用）
	/// </summary>
	public void frameOut() {
		if( !_isDisp ) {
			return;
		}
		_isDisp = false;
		_player.playEndTweenerList();
	}

	/// <summary>
	/// ボタンを非表示に（Gacha用）
	/// </summary>
	public void undisp() {
		if( !_isDisp ) {
			return;
		}
		_isDisp = false;
		// Same as frameOut; kept as a separate entry point for the draw screen.
		_player.playEndTweenerList();
	}

	/// <summary>
	/// 更新関数
	/// </summary>
	public void refresh() {
		// Throws if init had no data, since the scroll view is never built then.
		_scrollview.refresh();
	}


	//==============================
	// Unity組み込み関数
	//==============================
	/// <summary>
	/// 初期化
	/// </summary>
	void Start() {
		// アサート
		Sys.assert( _player != null, "player is null." );
		Sys.assert( _scrollviewSize != null, "scrollviewSize is null." );
		Sys.assert( _scrollviewPrefab != null, "scrollviewPrefab is null." );
		Sys.assert( _cellPrefab != null, "cellPrefab is null." );
	}

	/// <summary>
	/// フレーム毎の更新
	/// </summary>
	void Update() {
		// Runs queued scroll animations before the timer check, so a new step is only planned
		// after the earlier one has been handled.
		_taskQ.execute();
		updateAutoScroll();
	}


	//==============================
	// プライベート関数
	//==============================
	/// <summary>
	/// スクロールビューの初期化
	/// </summary>
	private void initScrollview() {
		//生成
		var obj = Instantiate( _scrollviewPrefab.gameObject ) as GameObject;
		obj.transform.SetParentKeepingLocalWithoutLayer( transform );
		_scrollview = obj.GetComponent<SavingObjectScrollView>();

		//初期化
		Vector2 size = new Vector2( _scrollviewSize.width, _scrollviewSize.height );
		_scrollview.changeSize( size );
		_scrollview.init<ScrollBannerCell.BannerData, ScrollBannerCell>( _cellPrefab.gameObject, (uint)_cellCount, 1, UIScrollView.Movement.Horizontal,
			( ScrollBannerCell cell, int i ) => {
				cell.init( addTasks );
			}, false
		);
		// While an auto-scroll animation runs, position changes neither reset the timer nor move
		// the current index.
		_scrollview.onChangeVal = ( int idx, float rawIdx ) => {
			//演出中はタイマー更新しない
			if( !_taskQ.isEmpty )
				return;

			//表示タイマーを更新
			setNextAutoScrollTime();

			//ずれを防止するため左上で表示データにメモる
			_curData = Mathf.RoundToInt( rawIdx * getCtrl().datas.Count );
		};
		_scrollview.onScrollFinished = () => {
			//停まったらピッタリになるように戻す
			_scrollview.centerOn( _curData, true );
		};
	}

	/// <summary>
	/// 表示データを初期化
	/// </summary>
	private void initDatas() {
		// スクロールビュー表示初期化
		_scrollview.clear();

		//親に前段階で渡しておかないと1frameズレる場合がある
		var savingDatas = new List<ScrollBannerCell.BannerData>();
		var now = TimeManager.getInstance().now();
		foreach( var data in _bannerDatas ) {
			// Without a type util every banner is kept, since none can be judged invalid.
			if( _bannerTypeUtil != null && _bannerTypeUtil.isInvalid( data, now ) ) {
				continue;
			}

			savingDatas.Add( new ScrollBannerCell.BannerData( data ) );
		}

		var offsetParam = new Vector2( _cellOffset, 0 );
		foreach( var data in savingDatas ) {
			_scrollview.addData( data, offsetParam );
		}

		//コレで横方向に表示。
		_scrollview.reposition();
		_scrollview.resetPosition();
		// The step count must match the number of banners added, or looping and snapping land on
		// wrong cells.
		_scrollview.setStepHorizontal( savingDatas.Count );
	}

	/// <summary>
	/// スクロールビューのドラッグだけ有効か無効か切り替え
	/// </summary>
	private void initCellDraggable() {
		var ctrl = getCtrl();
		if( ctrl == null ) {
			return;
		}

		List<ScrollBannerCell.BannerData> datas = ctrl.datas;

		//表示内要素数が２個以上ならドラッグを有効に
		var dragEnable = datas.Count > 1;
		// A single banner turns off both the scroll view and each cell's dragging.
		_scrollview.enabled = dragEnable;

		ctrl.forEachObjs( ( cell ) => {
			cell.setDragEnable( dragEnable );
		} );
	}

	/// <summary>
	/// 自動スクロールの更新
	/// </summary>
	private void updateAutoScroll() {
		if( _scrollview == null ) {
			return;
		}

		// Only moves on after the current banner's dispSec has passed since the last step or drag.
		if( Time.time > _nextUpdateTime ) {
			var ctrl = getCtrl();
			var datas = ctrl.datas;
			if( datas.Count <= 0 ) {
				return;
			}

			// バナーの切り替わるタイミングによっては初回のみデータに変更があることがある。
			// その場合は再度初期化処理を行いデータを更新する
			if( _bannerTypeUtil != null && _bannerTypeUtil.isChanged( datas, _bannerDatas ) ) {
				// Rebuilding can empty the list and slide the strip out, hence the _isDisp check
				// right after.
				initBanner();
				datas = ctrl.datas;
			}
			// 状況によってはisChangedでスクロール対象全てが消えることがある
			// その対策
			if( !_isDisp ) {
				return;
			}

			//とにかく右に進める
			var dataCnt = datas.Count;
			// One banner gives nothing to rotate to, and since the timer is not reset, this is
			// checked again every frame.
			if( dataCnt <= 1 ) {
				return;
			}

			//次のデータのインデックス
			_curData = (_curData + 1) % dataCnt;

			//次のスクロールまでの時間
			var next = datas[_curData];

			//遷移しながらあと何秒か見れるように
			_taskQ.add(
				new Task(
					() => {
						//スクロールを右に戻しておく
						_scrollview.centerOn( _curData, true );
						//下限リミッター（0）をOFFにして、滑らかに右にスクロール
						_scrollview.setStepHorizontal( 0 );
					},                            //初期化では下限リミッターを外して、滑らかに右スクロールを始める。
					() => {
						///バネ収まってなかったらまだ戻ってる最中
						return _scrollview.isSpring() ? TaskSystem.RESULT.CONTINUE : TaskSystem.RESULT.OK;           //終了に来るのは左上に戻って行って、滑り終わり位置に到着したとき
					},
					() => {
						///下限リミッターを戻す
						_scrollview.setStepHorizontal( dataCnt );                                 //端数がGridの半分以上に達して行くと左上に戻ってループする
					}
				)
			);

			//次に切り替わる時間を設定
			_nextUpdateTime = Time.time + next.data.dispSec;

			//左に戻るための行動はUpdate先頭で行っている
		}
	}

	/// <summary>
	/// タスクを追加する関数
	/// </summary>
	/// <param name="tasks">タスク一覧</param>
	/// <returns>タスクIDの追加処理結果</returns>
	bool addTasks( TaskSystem.Tasks tasks ) {
		if( _addTasks == null ) {
			return false;
		}
		return _addTasks( tasks );
	}

	/// <summary>
	/// 次回スクロールまでの時間をセットする
	/// </summary>
	void setNextAutoScrollTime() {
		var ctrl = getCtrl();
		var datas = ctrl.datas;

		if( datas.Count <= 0 ) {
			return;
		}

		//スクロールを停めたところのバナーの滞在時間
		var curNext = datas[_curData];

		//スタンバイ
		_nextUpdateTime = Time.time + curNext.data.dispSec;
	}

	/// <summary>
	/// バナーを初期化
	/// </summary>
	private void initBanner() {
		initDatas();
		initCellDraggable();

		var ctrl = getCtrl();
		List<ScrollBannerCell.BannerData> datas = ctrl.datas;
		if( datas.Count <= 0 ) {
			if( _isDisp ) {
				frameOut();
			}
		}
		else {
			if( !_isDisp ) {
				frameIn();
			}
		}
	}

	/// <summary>
	/// 保存オブジェクトスクロールビューコントローラーを取得
	/// </summary>
	private SavingObjectScrollView.IScrollViewController<ScrollBannerCell.BannerData, ScrollBannerCell> getCtrl() {
		return _scrollview.getCtrl<ScrollBannerCell.BannerData, ScrollBannerCell>();
	}

	/// <summary>
	/// 全てのバナー画像をロードしておく
	/// </summary>
	private void loadAllBannerImages( Banner[] banners ) {
		ResourceManager rm = ResourceManager.getInstance();
		foreach( var banner in banners ) {
			IHandle hdl = null;
			// hdl is captured by the callback; if the load finishes at once, before the
			// assignment, unload gets null.
			hdl = rm.loadAsync<Texture>(
				PathDef.TYPE.BANNER, banner.imageUrl,
				( tex ) => {
					rm.unload( hdl );
				}
			);
		}
	}
}
