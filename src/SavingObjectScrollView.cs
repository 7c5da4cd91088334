/*
 * Shows a list of data items in an NGUI scroll view while creating only a fixed pool of item
 * objects, moving and refilling them as the view scrolls. The outer component sets up the scroll
 * bars, the panel and the sizes, then builds a generic controller in init. It keeps that
 * controller behind an untyped interface, so callers name the data type and object type again in
 * getCtrl, sort, findIndex, getDatas and getObjs. The controller keeps every item as a data/size
 * pair and tracks the total scroll-area length. On each scroll-bar change it works out the first
 * visible index, rotates the pooled objects and repositions them. init must run before the data
 * calls and before onChangeVal is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prefabクラス。スクロールビュー（無限スクロール）を表示する汎用コンポーネント.
/// 縦、横のスクロール設定が可能。
/// 任意のデータと任意のGameObjectを結び付け、スクロールビューに表示させる機能を持つ.
/// 
/// IScrollViewControllerに変換を使用することで、AbstractScrollObjectの具象クラスのメンバを参照可能.
/// </summary>
public class SavingObjectScrollView:AbstractPrefab
{
	/// <summary>
	/// スクロールバー背景下から指定UIを表示するための差分(大きくする値の分だけ下から表示される).
	/// </summary>
	const int SCROLL_BAR_DIFF = 20;
	/// <summary>
	/// デフォルトで表示させるスクロールバーのサイズ.
	/// </summary>
	const int DEFAULT_SCROLL_BAR_SMALLER_SIZE = 40;
	/// <summary>
	/// スクロールバーのサイズ.
	/// 大きくすれば、スクロールバーが奥に移動する.
	/// </summary>
	[SerializeField] int _scrollBarSmallerSize = DEFAULT_SCROLL_BAR_SMALLER_SIZE;
	/// <summary>
	/// スクロールビューのサイズ.
	/// </summary>
	[SerializeField] UIWidget _scrollViewSize;
	/// <summary>
	/// スクロールビュー.
	/// </summary>
	[SerializeField] UIScrollView _scrollView;
	/// <summary>
	/// スクロールビューの領域.
	/// </summary>
	[SerializeField] UIWidget _scrollViewAreaSize;
	/// <summary>
	/// 横スクロールバー背景のスプライト.
	/// </summary>
	[SerializeField] UISprite _horizontalBarBg;
	/// <summary>
	/// 横スクロールバー前景のスプライト.
	/// </summary>
	[SerializeField] UISprite _horizontalBarFg;
	/// <summary>
	/// 縦スクロールバー背景のスプライト.
	/// </summary>
	[SerializeField] UISprite _verticalBarBg;
	/// <summary>
	/// 縦スクロールバー前景のスプライト.
	/// </summary>
	[SerializeField] UISprite _verticalBarFg;
	/// <summary>
	/// 中心にスクロールさせるためのコンポーネント.
	/// </summary>
	[SerializeField] UICenterOnChild _centerOnChild;
	/// <summary>
	/// スクロールビューのスプリングコンポーネント.
	/// </summary>
	[SerializeField] SpringPanel _springPanel;

	/// <summary>
	/// スクロールビューのオブジェクトを制御するコントローラ.
	/// </summary>
	IScrollViewObjectController _controller;
	/// <summary>
	/// スクロールが完了したコールバック.
	/// </summary>
	System.Action _onScrollFinished;

	/// <summary>
	/// 値変更用のデリゲート.
	/// </summary>
	public delegate void OnChangeValue(int idx, float rawIdx);

	/// <summary>
	/// 値変更コールバックの受け口.
	/// </summary>
	public OnChangeValue onChangeVal {	set{ if(_controller != null){ _controller.onChangeVal = value; } } }
	/// <summary>
	/// スクロール完了コールバックの受け口.
	/// </summary>
	public System.Action onScrollFinished {
		// Stored even before init; onDragFinished reads it when a drag ends with almost no
		// momentum left.
		set { _onScrollFinished = value; }
	}
	/// <summary>
	/// 表示中心のインデックス.
	/// </summary>
	public int centerIdx {
		get {
			// Reads 0 before init has created the controller.
			return( _controller != null ? _controller.centerIdx : 0 );
		}
	}

	/// <summary>
	/// 初期化処理.
	/// Setupによるパラメータ反映後に呼び出す.
	/// @param prefab				スクロールビューの要素のPrefab.
	/// @param viewObjCount		Viewに表示する最大のObject数.
	/// @param movement				スクロール方向の指定.
	/// @param	scrollBarVisible		スクロールバーが表示されるか
	/// </summary>
	public void init<T,U>( GameObject prefab, uint viewObjCount, uint perpendicularCount = 1, UIScrollView.Movement movement = UIScrollView.Movement.Vertical, System.Action<U, int> initAction = null, bool scrollBarVisible = true) where T:class where U:AbstractScrollObject<T>
	{
		// init must run before insertData, addData and centerOn, which use the controller without
		// a null check. It must also run before onChangeVal is set, because that setter silently
		// drops the value while no controller exists.
		Sys.assert( prefab != null, "prefab is null" );
		Sys.assert( viewObjCount != 0, "invalid view count" );
		Sys.assert( perpendicularCount != 0, "invalid perpendicular count" );
		
		// 縦横のスクロールバーを使う場合は、使わない方のスクロールバーをDisableにする.
		if( _scrollView.horizontalScrollBar != null && _scrollView.horizontalScrollBar.gameObject.activeSelf ){
			// Only a bar that starts active is touched: the horizontal bar stays on unless
			// movement is Vertical, and the vertical bar stays on unless movement is Horizontal.
			_scrollView.horizontalScrollBar.gameObject.SetActive( movement != UIScrollView.Movement.Vertical );
			// A hidden bar stays active with its alpha at zero, so the scroll view can still drive
			// its value.
			if( !scrollBarVisible ) {
				UIWidget	w = _scrollView.horizontalScrollBar.GetComponent<UIWidget>();
				if( w != null ) {
					w.alpha = 0.0f;
				}
			}
		}
		if( _scrollView.verticalScrollBar != null && _scrollView.verticalScrollBar.gameObject.activeSelf ){
			_scrollView.verticalScrollBar.gameObject.SetActive( movement != UIScrollView.Movement.Horizontal );
			if( !scrollBarVisible ) {
				UIWidget	w = _scrollView.verticalScrollBar.GetComponent<UIWidget>();
				if( w != null ) {
					w.alpha = 0.0f;
				}
			}
		}
		// 各スクロールバーの前景と背景の高さを設定.
		_horizontalBarBg.height = _scrollViewSize.width - _scrollBarSmallerSize;
		// The bar lengths follow the view size: for a width of 600 and the default smaller size of
		// 40, the background is 560 and the foreground is 540.
		_horizontalBarFg.height = _horizontalBarBg.height - SCROLL_BAR_DIFF;
		_verticalBarBg.height = _scrollViewSize.height - _scrollBarSmallerSize;
		_verticalBarFg.height = _verticalBarBg.height - SCROLL_BAR_DIFF;
		// スクロール方向の設定.
		_scrollView.movement = movement;
		// スクロールビュー内の基点位置の設定.
		switch( _scrollView.movement ){
		// The area widget is pivoted on the edge where the list starts, so items grow rightward or
		// downward from it; other movement modes leave the pivot unchanged.
		case UIScrollView.Movement.Horizontal:	_scrollViewAreaSize.pivot = UIWidget.Pivot.Left;	break;
		case UIScrollView.Movement.Vertical:	_scrollViewAreaSize.pivot = UIWidget.Pivot.Top;		break;
		}
		// スクロール終了時のコールバックを受け付ける.
		_scrollView.onDragFinished = onDragFinished;
		
		// The display size passed on excludes the panel's soft clip on both sides: a width of 600
		// with a softness of 4 gives 592.
		_controller = new ScrollViewObjectController<T,U>( 
			prefab,
			viewObjCount,
			perpendicularCount,
			_scrollView,
			_scrollViewAreaSize,
			_centerOnChild,
			new Vector2( _scrollViewSize.width - _scrollView.panel.clipSoftness.x * 2, _scrollViewSize.height - _scrollView.panel.clipSoftness.y * 2),
			initAction );
	}
	/// <summary>
	/// パネルの深さを設定.
	/// </summary>
	public void setPanelDepth( int depth ){
		_scrollView.panel.depth = depth;
	}
	/// <summary>
	/// 任意の配列に要素を挿入.
	/// </summary>
	public void insertData<T>( int index, T data, Vector2 size ) where T:class
	{
		// Sizes are normalized so x is positive and y is negative, which makes the controller lay
		// out rows rightward and downward: (-100, 50) becomes (100, -50).
		size.x = Mathf.Abs(size.x);
		size.y = -Math.Abs(size.y);
		_controller.insertData(index, data, size);
	}
	/// <summary>
	/// 要素を追加.
	/// </summary>
	public void addData<T>( T data, Vector2 size ) where T:class
	{
		// Uses the same sign convention as insertData, and appends the item after every existing
		// one.
		size.x = Mathf.Abs(size.x);
		size.y = -Math.Abs(size.y);
		_controller.addData(data, size);
	}
	/// <summary>
	/// 要素を削除.
	/// @param data		参照が一致したものは削除される.
	/// </summary>
	public void removeData( object data )
	{
		// Returns quietly when init has not run; the other pass-through methods below do the same.
		if( _controller == null ) {
			return;
		}
		_controller.removeData(data);
	}
	/// <summary>
	/// クリア.
	/// </summary>
	public void clear(){
		if( _controller == null ) {
			return;
		}
		_controller.clear();
	}
	/// <summary>
	/// ソート処理.
	/// </summary>
	public void sort<T,U>( System.Comparison<T> comp ) where T:class where U:AbstractScrollObject<T>
	{
		// T and U must be the same types given to init, or the cast in getCtrl yields null and
		// this returns without sorting.
		IScrollViewController<T,U>	sro = getCtrl<T,U>();
		if( sro == null ) {
			return;
		}
		sro.sort( comp );
		// The controller's sort only reorders the list, so reposition is needed to refresh what
		// the pooled objects show.
		reposition();
	}
	/// <summary>
	/// 検索処理.
	/// </summary>
	/// @return		見つからない場合は -1 を返す.
	public int findIndex<T,U>( System.Predicate<T> match ) where T:class where U:AbstractScrollObject<T>
	{
		// Also returns -1 when T and U do not match the types given to init.
		IScrollViewController<T,U>	sro = getCtrl<T,U>();
		if( sro == null ) {
			return( -1 );
		}
		return sro.findIndex( match );
	}
	/// <summary>
	/// 任意の要素を上にするように位置を調節.
	/// </summary>
	public void top( int idx = 0 )
	{
		if( _controller == null ) {
			return;
		}
		_controller.top(idx);
	}
	/// <summary>
	/// 任意の要素を中央にするように位置を調節.
	/// </summary>
	public void center( int idx ){
		if( _controller == null ) {
			return;
		}
		_controller.center(idx);
	}
	/// <summary>
	/// 値変更のスラッシュコマンド受け口（横用）.
	/// </summary>
	public void onChangeValueHorizontal()
	{
		// Both entry points call the same controller method, which picks the bar and the axis from
		// the current movement setting.
		if( _controller == null ) {
			return;
		}
		_controller.onChangeValue();
	}
	/// <summary>
	/// 値変更のスラッシュコマンド受け口（縦用）.
	/// </summary>
	public void onChangeValueVertical()
	{
		if( _controller == null ) {
			return;
		}
		_controller.onChangeValue();
	}
	/// <summary>
	/// 要素を再度並び替え.
	/// </summary>
	public void reposition(){
		if( _controller == null ) {
			return;
		}
		_controller.reposition();
	}
	/// <summary>
	/// スクロールビューの位置をリセット.
	/// </summary>
	public void resetPosition(){
		if( _controller == null ) {
			return;
		}
		_controller.resetPosition();
	}
	/// <summary>
	/// データを取得.
	/// </summary>
	public List<T> getDatas<T, U>() where T:class where U:AbstractScrollObject<T>
	{
		IScrollViewController<T,U>	sro = getCtrl<T,U>();
		if( sro == null ) {
			return( null );
		}
		// The controller builds a new list on each call, so changing the returned list does not
		// change the stored items.
		return sro.datas;
	}
	/// <summary>
	/// オブジェクトを取得.
	/// </summary>
	public U[] getObjs<T, U>() where T:class where U:AbstractScrollObject<T>
	{
		IScrollViewController<T,U>	sro = getCtrl<T,U>();
		if( sro == null ) {
			return( null );
		}
		// This is the pooled array itself, whose order the controller rotates while scrolling, so
		// an index here is not a data index.
		return( sro.objs );
	}
	/// <summary>
	/// ビューのサイズを変更.
	/// </summary>
	public void changeSize( Vector2 size ){
		// Negative sizes are made positive and fractions are truncated; the bar lengths are then
		// recomputed exactly as in init.
		_scrollViewSize.width = (int)Mathf.Abs( size.x );
		// 各スクロールバーの前景と背景の高さを設定.
		_horizontalBarBg.height = _scrollViewSize.width - _scrollBarSmallerSize;
		_horizontalBarFg.height = _horizontalBarBg.height - SCROLL_BAR_DIFF;
		_scrollViewSize.height = (int)Mathf.Abs( size.y );
		_verticalBarBg.height = _scrollViewSize.height - _scrollBarSmallerSize;
		_verticalBarFg.height = _verticalBarBg.height - SCROLL_BAR_DIFF;
		// 更新.
		_scrollView.panel.UpdateAnchors();
	}

	/// <summary>
	///	リフレッシュ.
	/// </summary>
	public void refresh(){
		_scrollView.panel.SetDirty();
	}

	public override void setParam(AbstractPrefabParam prefabParam){
		base.setParam( prefabParam );
		// Any other parameter type keeps only what the base class applied, and the view size stays
		// unchanged.
		SavingObjectScrollViewParam param = prefabParam as SavingObjectScrollViewParam;
		if( param == null ) {
			return;
		}
		Vector2	dispSize = param.size;
		// Fractions are truncated by the int cast.
		_scrollViewSize.width = (int)dispSize.x;
		_scrollViewSize.height = (int)dispSize.y;
	}
	/// <summary>
	/// 要素をセンターに配置.
	/// </summary>
	/// @param clampViewAreaEnable		スクロールビューの領域を超える座標が計算された場合に補正を行うか.
	public void centerOn( int dataIdx, bool clampViewAreaEnable = true )
	{
		// No null check, so calling this before init fails.
		_controller.centerOn( dataIdx, clampViewAreaEnable );
	}
	/// <summary>
	/// ステップ数設定（横）.
	/// </summary>
	public void setStepHorizontal( int step )
	{
		setStep( _scrollView.horizontalScrollBar, step );
	}
	/// <summary>
	/// ステップ数取得（横）.
	/// </summary>
	public int getStepHorizontal()
	{
		// Uses the horizontal bar without a null check, unlike setStepHorizontal, which ignores a
		// missing bar.
		return( _scrollView.horizontalScrollBar.numberOfSteps );
	}
	/// <summary>
	/// ステップ数設定（縦）.
	/// </summary>
	public void setStepVertical( int step )
	{
		setStep( _scrollView.verticalScrollBar, step );
	}
	/// <summary>
	/// ステップ数取得（縦）.
	/// </summary>
	public int getStepVertical()
	{
		return( _scrollView.verticalScrollBar.numberOfSteps );
	}
	/// <summary>
	/// IScrollViewControllerにダウンキャスト.
	/// </summary>
	public IScrollViewController<T,U> getCtrl<T,U>() where T:class where U:AbstractScrollObject<T>
	{
		// The cast succeeds only when T and U match the types that init used to build the
		// controller.
		IScrollViewController<T,U>	sro = _controller as IScrollViewController<T,U>;
		Sys.assert( sro != null, "faild down cast. " + typeof(IScrollViewController<T,U>) );
		return( sro );
	}
	/// <summary>
	/// スプリング中かどうか.
	/// </summary>
	public bool isSpring()
	{
		if( _springPanel == null ) {
			return( false );
		}
		// Reports whether the SpringPanel component is enabled; returns false when none is
		// assigned.
		return( _springPanel.enabled );
	}

	void Start()
	{
		// 検査.
		Sys.assert (_scrollViewSize != null, "scrollViewSize is null.");
		// After these checks, changeSize re-applies the serialized size so the bar lengths match
		// it.
		Sys.assert (_scrollView != null, "scrollView is null.");
		Sys.assert (_scrollViewAreaSize != null, "scrollViewAreaSize is null.");
		Sys.assert (_horizontalBarBg != null, "horizontalBarBg is null.");
		Sys.assert (_horizontalBarFg != null, "horizontalBarFg is null.");
		Sys.assert (_verticalBarBg != null, "verticalBarBg is null.");
		Sys.assert (_verticalBarFg != null, "verticalBarFg is null.");
		// 大きさを設定.
		changeSize( new Vector2(_scrollViewSize.width, _scrollViewSize.height ) );
	}
	/// <summary>
	/// ドラッグ終了時のコールバック.
	/// </summary>
	void onDragFinished()
	{
		if( _scrollView == null ) {
			return;
		}
		// The squared momentum scaled by frame time is a cheap test for the view having stopped;
		// only then is the finish callback called.
		float	momentumDistance = _scrollView.currentMomentum.sqrMagnitude * Time.deltaTime;
		if( momentumDistance < 0.00001f ) {
			if( _onScrollFinished != null ){
				_onScrollFinished();
			}
		}
	}
	/// <summary>
	/// ステップ数設定.
	/// </summary>
	void setStep( UIProgressBar bar, int step )
	{
		// A missing bar is ignored. Otherwise the new step count is applied and the view's bars
		// are refreshed right away.
		if( bar == null ) {
			return;
		}
		bar.numberOfSteps = step;
		bar.ForceUpdate();
		_scrollView.UpdateScrollbars( false );
	}

	/// <summary>
	/// スクロールビューコントローラのインターフェース.
	/// </summary>
	public interface IScrollViewController<T,U> where T:class where U:AbstractScrollObject<T>
	{ 
	    /// <summary>
	    /// Typed view onto the controller, reached through getCtrl, for operations that need the
	    /// concrete data or object type.
	    /// </summary>
	    List<T> datas { get; }                          
	    U[] objs { get; }                               
		void sort( Comparison<T> comp );            
		int	findIndex( Predicate<T> match );            
		void forEachDatas( Action<T> act );         
		void forEachObjs( Action<U> act );             
	}
	/// <summary>
	/// スクロールビューコントローラのインターフェース（内部用）.
	/// </summary>
	interface IScrollViewObjectController
	{
		/// <summary>
		/// Untyped operations the outer class calls through its single field, which is needed
		/// because the outer class itself is not generic.
		/// </summary>
		OnChangeValue onChangeVal { set; }              
		int centerIdx { get; }                          
        bool reBuild { set; }                           
        void insertData( int index, object data, Vector2 size ); 
        void addData( object data, Vector2 size );   
        void removeData( object data );             
        void clear();                                   
        void top(int idx);                               
        void center(int idx);                            
        void onChangeValue();                              
        void reposition();                              
        void resetPosition();                            
        void centerOn( int dataIdx, bool clampViewAreaEnable );
	}
	/// <summary>
	/// スクロールビューコントローラの実体.
	/// </summary>
	class ScrollViewObjectController<T,U> : IScrollViewObjectController, IScrollViewController<T,U> where T:class where U:AbstractScrollObject<T>{
		/// <summary>
		/// スクロールビューをシンプルに見せる為のオフセット値.
		/// </summary>
		const int SCROLL_AREA_OFFSET = 10;
		/// <summary>
		/// スクロールビューのスクロールのスプリング設定
		/// </summary>
		UIScrollView _scrollView;
		/// <summary>
		/// スクロールビューのエリア領域.
		/// </summary>
		UIWidget _scrollViewAreaSize;
		/// <summary>
		/// スクロールビューのパネル.
		/// </summary>
		UIPanel _panelScrollView;
		/// <summary>
		/// 特定の位置に配置を行う為のコンポーネント.
		/// </summary>
		UICenterOnChild _centerOnChild;
		/// <summary>
		/// センター位置を指定する為のゲームオブジェクト.
		/// </summary>
		GameObject _centerGo;
		/// <summary>
		/// ビューに表示する最大のOjbect数.
		/// </summary>
		int _viewObjCount;
        /// <summary>
        /// スクロールビュー内で保持する最大の要素数.
        /// </summary>
        int _objCount;
        /// <summary>
        /// 垂直方向の要素数.
        /// </summary>
        int _perpendicularCount;
        /// <summary>
        /// ビュー領域内の先頭INDEX.
        /// </summary>
        int _viewStartIndex;
        /// <summary>
        /// 表示中央のindex.
        /// </summary>
        int _viewCenterIndex;
        /// <summary>
        /// 全ての要素を管理する配列.
        /// </summary>
        List<Item> _items = new List<Item>();
        /// <summary>
        /// viewに表示する要素の配列.
        /// </summary>
        U[] _objs;
        /// <summary>
        /// 値変更リスナ.
        /// </summary>
        OnChangeValue _onChangeVal;
        /// <summary>
        /// スクロールビューの表示サイズ.
        /// </summary>
        Vector2 _scrollViewSize = Vector2.zero;
        /// <summary>
        /// スクロールビューの末尾にある要素、複数の場合は要素のサイズをまとめたもの.
        /// </summary>
        Vector2 _tailSize = Vector3.zero;
        /// <summary>
        /// 全ての要素のサイズをまとめたもの.
        /// </summary>
        Vector2 _scrollAreaSize = Vector2.zero;
        /// <summary>
        /// 要素を再設定するか.
        /// </summary>
        bool _bRebuild = false;

		/// <summary>
		/// Builds the object pool, prepares the drag area and creates the centering target. Item
		/// data is supplied later through addData or insertData.
		/// </summary>
		public ScrollViewObjectController( GameObject prefab, uint viewObjectCount, uint perpendicularCount, UIScrollView scrollView, UIWidget scrollViewAreaSize, UICenterOnChild centerOnChild, Vector2 scrollviewDispSize, System.Action<U, int> initAction )
		{
			// メンバに渡す.
			_viewObjCount = (int)viewObjectCount;
			_perpendicularCount = (int)perpendicularCount;
			// The pool holds one extra row beyond the visible count: with 6 visible and 2 per row,
			// 8 objects are created.
			_objCount = _viewObjCount + _perpendicularCount;
			_scrollView = scrollView;
            _scrollViewSize = scrollviewDispSize;
			_scrollViewAreaSize = scrollViewAreaSize;
			// パネルを取得しておく.
			_panelScrollView = _scrollView.gameObject.GetComponent<UIPanel>();
			// パネルのアンカーの情報を更新する.
			_scrollView.panel.UpdateAnchors();
			// スクロールビューの領域にコライダーとドラッグ設定を付与.
			if( _scrollViewAreaSize.gameObject.collider == null ){
				// コライダーの設定.
				_scrollViewAreaSize.gameObject.AddComponent<BoxCollider>();
			}
			// Adds a collider and a drag handler when missing, so dragging on empty space inside
			// the area still scrolls the view.
			if( _scrollViewAreaSize.gameObject.GetComponent<UIDragScrollView>() == null ){
				// ドラッグの設定.
				UIDragScrollView	dragScrollView = _scrollViewAreaSize.gameObject.AddComponent<UIDragScrollView>();
				dragScrollView.scrollView = _scrollView;
			}
			// 一番上に持ってくる位置.
			_scrollViewAreaSize.depth = -SCROLL_AREA_OFFSET;
			// コライダーを自動で調整する.
			_scrollViewAreaSize.autoResizeBoxCollider = true;
			// スクロールビューの移動設定.
			if( scrollView.movement == UIScrollView.Movement.Horizontal ) {
				// 横スクロール.
				_scrollViewAreaSize.width = 0;
				// Along the cross axis the area is made SCROLL_AREA_OFFSET smaller than the view;
				// along the scroll axis it starts at the display size.
				_scrollViewAreaSize.height = (int)scrollviewDispSize.y - SCROLL_AREA_OFFSET;
				_scrollViewAreaSize.width = (int)scrollviewDispSize.x;
			}
			if( scrollView.movement == UIScrollView.Movement.Vertical ) {
				// 縦スクロール.
				_scrollViewAreaSize.height = 0;
				_scrollViewAreaSize.width = (int)scrollviewDispSize.x - SCROLL_AREA_OFFSET;
				_scrollViewAreaSize.height = (int)scrollviewDispSize.y;
			}
			// 要素を格納する配列.
			_items = new List<Item>();
			// 表示する配列.
			_objs = new U[_objCount];
			// Each pooled object is created from the prefab, parented to the scroll view, passed
			// to initAction with its pool index, and left inactive until reposition gives it data.
			for( int i = 0; i < _objs.Length; ++i ) {
				GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
				U obj = go.GetComponent<U>();
				Sys.assert( obj != null, "Failed to get the component." );
				obj.setParent( _scrollView );
				if( initAction != null ) {
					initAction( obj, i );
				}
				_objs[i] = obj;
				// 処理に必要になるまではDisable.
				_objs[i].gameObject.SetActive(false);
			}
			// 要素の再設定フラグを立てる.
			_bRebuild = true;
			
			// センタリング用のコンポーネントのセット.
			_centerOnChild = centerOnChild;
			// センタリング用の空のゲームオブジェクトを作成.
			_centerGo = new GameObject();
			// This empty child is the target that centerOn moves and then hands to
			// UICenterOnChild.
			_centerGo.name = "CenterGo";
			// スクロールビューの子に設定.
			_centerGo.transform.SetParentKeepingLocalWithoutLayer(_scrollView.transform);
		}
		/// <summary>
		/// 値変更リスナのセット. 
		/// </summary>
		public OnChangeValue onChangeVal {
			set { _onChangeVal = value; }
		}
		/// <summary>
		/// すべてのデータ.
		/// </summary>
		public List<T> datas {
			get {
				// Copies only the data of each item, in list order.
				List<T>	ret = new List<T>();
				foreach( Item item in _items ) {
					ret.Add( item.data );
				}
				return ret;
			}
		}
		/// <summary>
		/// viewに表示している全てのオブジェクト.
		/// </summary>
		public U[] objs {
			// Returns the pool array without copying it.
			get { return( _objs ); }
		}
		/// <summary>
		/// 表示中心のインデックス.
		/// </summary>
		public int centerIdx {
			get { return( _viewCenterIndex ); }
		}
		/// <summary>
		/// 要素を再作成するかどうかを設定する.
		/// @caution 注意して設定すること.
		/// @warning 判定速度を上げる為に外部から操作可能.
		/// </summary>
		public bool reBuild {
			// Setting this to true lets the next reposition activate or deactivate pooled objects;
			// reposition clears it afterward.
			set { _bRebuild = value; }
		}
		/// <summary>
		/// 任意の配列に要素を挿入.
		/// </summary>
		public void insertData( int index, object data, Vector2 size )
		{
			// addAreaSize runs before the insert, so it sees the count without the new item when
			// deciding whether the item starts a new row.
			addAreaSize( size );
			_items.Insert( index, new Item(data as T, size) ); 
			// 再度位置調整を行うフラグを立てる.
			_bRebuild = true;
			// サイズを計算し直す.
			updateTailSize();
			updateViewAreaSize();
		}
		/// <summary>
		/// 任意の配列に要素を追加.
		/// </summary>
		public void addData( object data, Vector2 size ){
			addAreaSize( size );
			_items.Add( new Item(data as T, size) );
			// 再度位置調整を行うフラグを立てる.
			_bRebuild = true;
			// サイズを計算し直す.
			updateTailSize();
			updateViewAreaSize();
		}
		/// <summary>
		/// 要素を削除.
		/// </summary>
		public void removeData( object data )
		{
			// 配列から参照が一致した要素を検索し取得する.
			Item sd = null;
			// Matches by reference and removes only the first match; unknown data leaves the items
			// unchanged but still sets the rebuild flag.
			foreach( Item tmp in _items ) {
				if( tmp.data != data ) {
					continue;
				}
				sd = tmp;
				break;
			}
			// その場で取得したリストから探した為、nullのチェックを行う.
			if( sd != null ) {
				switch( _scrollView.movement ) {
				case UIScrollView.Movement.Horizontal:
					// Horizontal sizes are already positive, so no Abs is needed. Like addAreaSize,
					// only one item per row is counted, so only a removal that drops a row subtracts.
					if( (_items.Count - 1) % _perpendicularCount == 0 ) {
						_scrollAreaSize.x -= sd.size.x;
					}
					break;
				case UIScrollView.Movement.Vertical:
					if( (_items.Count - 1) % _perpendicularCount == 0 ) {
						_scrollAreaSize.y -= Math.Abs( sd.size.y );
					}
					break;
				}
				_items.Remove( sd );
			}
			// 再度位置調整を行うフラグを立てる.
			_bRebuild = true;
			// サイズを計算し直す.
			updateViewAreaSize();
		}
		/// <summary>
		/// データをクリアする.
		/// </summary>
		public void clear()
		{
			// Only the scroll-axis total is reset. reposition then deactivates the pool because no
			// items remain, and the area shrinks back to the view size.
			_items.Clear();
			switch( _scrollView.movement ) {
			case UIScrollView.Movement.Horizontal:
				_scrollAreaSize.x = 0.0f;
				break;
			case UIScrollView.Movement.Vertical:
				_scrollAreaSize.y = 0.0f;
				break;
			}
			_bRebuild = true;
			reposition();
			updateViewAreaSize();
		}
		/// <summary>
		/// ソート処理.
		/// </summary>
		/// @param comp		比較用コールバック.
		public void sort( Comparison<T> comp )
		{
			// Reorders the items only. The rebuild flag is not set, so reposition keeps the
			// current active states of the pooled objects.
			_items.Sort(
				delegate(Item a, Item b) {
					return(comp( a.data, b.data ) );
				});
		}
		/// <summary>
		/// 検索処理.
		/// </summary>
		/// @return		見つからない場合は -1 を返す.
		public int findIndex( Predicate<T> match )
		{
			return( _items.FindIndex( delegate( Item tmp ) { return( match( tmp.data ) ); } ) );
		}
		/// <summary>
		/// 要素を任意のインデックスが上にくるように位置調整を行う.
		/// </summary>
		public void top(int idx) {
			// The start index is clamped to 0 through count minus visible count: with 20 items and
			// 5 visible, top(18) starts at 15, and with 3 items any index starts at 0.
			int diffCount = _items.Count - _viewObjCount;
			_viewStartIndex = Mathf.Max( Mathf.Min(idx, diffCount), 0 );
			// スクロール位置のオフセットを取得.
			Vector2 scrollOffset = Vector2.zero;
			// Adds the size of one item per row for the rows before the start index.
			for( int i = 1; i <= _viewStartIndex; i += _perpendicularCount ) {
				scrollOffset += _items[i].size;
			}
			// 1つ分のサイズを足して、移動位置を調整する.
			if( _viewObjCount > 1 && idx > diffCount && _items.Count > diffCount && _items.Count > _viewObjCount ){
				diffCount = Math.Max( diffCount, 0 );
				scrollOffset += _items[diffCount].size * 0.5f;
			}
			// オフセット計算
			Vector2 size = Vector2.zero;
			if( _items.Count > 0 ) {
				size = _items.First().size;
			}
			Vector3 pos = _scrollView.transform.localPosition;
			UIPanel	panel = _scrollView.panel;
			// Shifts the target by half of the panel size left over after the first item, minus
			// the soft clip, so the first item sits inside the clipped area.
			scrollOffset.x += ( panel.width - Math.Abs(size.x) ) / 2.0f - panel.clipSoftness.x;
			scrollOffset.y -= ( panel.height - Math.Abs(size.y) ) / 2.0f - panel.clipSoftness.y;
			switch( _scrollView.movement ) {
			case UIScrollView.Movement.Horizontal:
				_scrollView.MoveRelative( new Vector3( scrollOffset.x, 0.0f, 0.0f ) - new Vector3( pos.x, 0.0f, 0.0f ) );
				break;
			case UIScrollView.Movement.Vertical:
				// Vertical offsets are compared as magnitudes because item heights are stored as
				// negative values.
				_scrollView.MoveRelative( new Vector3( 0.0f, Mathf.Abs( scrollOffset.y ), 0.0f ) - new Vector3( 0.0f, Mathf.Abs( pos.y ), 0.0f ) );
				break;
			}
			_bRebuild = true;
			reposition();
		}
		/// <summary>
		/// 任意のIINDEXが中央に来るように調整.
		/// </summary>
		public void center(int idx) {
			// Integer halving: with 5 visible, center(10) calls top(8).
			int	half = _viewObjCount / 2;
			top( idx - half );
		}
		/// <summary>
		/// 値変更ビハイビア
		/// </summary>
		public void onChangeValue()
		{
			float	scrollViewValue = 0;
			float	tailSizeViewValue = 0;
			float	areaSize = 0.0f;
			switch( _scrollView.movement ) {
			case UIScrollView.Movement.Horizontal:
				// scrollViewValue is the distance scrolled along the axis, and tailSizeViewValue
				// is that distance plus half the view size, the point at the middle of the view.
				calcScrollValue( _scrollView.horizontalScrollBar, _scrollViewAreaSize.width, _tailSize.x, _scrollViewSize.x, _panelScrollView.GetViewSize().x, out scrollViewValue, out tailSizeViewValue );
				areaSize = _scrollViewAreaSize.width;
				break;
			case UIScrollView.Movement.Vertical:
				calcScrollValue( _scrollView.verticalScrollBar, _scrollViewAreaSize.height, _tailSize.y, _scrollViewSize.y, _panelScrollView.GetViewSize().y, out scrollViewValue, out tailSizeViewValue );
				areaSize = _scrollViewAreaSize.height;
				break;
			default:
				return;
			}
			// 中央に来ているのは配列のどの位置を計算して決める.
			int		count = 0;
			// Walks one item per row and adds up sizes until the total passes the middle point.
			// With heights of 100 and a middle point of 550, it stops at index 5, where the total
			// is 600.
			float	centerSizeTotal = 0.0f;
			while( count < _items.Count ) {
				Vector2 size = _items[count].size;
				// Casting the movement to an int picks x for Horizontal and y for Vertical; other
				// modes already returned in the switch.
				float	itemSize = Mathf.Abs( size[(int)_scrollView.movement] );
				centerSizeTotal += itemSize;
				if( centerSizeTotal > tailSizeViewValue ) {
					break;
				}
				count += _perpendicularCount;
			}
            // When the middle point lies past every item, the last index is used instead.
            if (count >= _items.Count) {
                count = _items.Count - 1;
            }
			_viewCenterIndex = count;
			// インデックスを計算する.
			count = 0;
			centerSizeTotal = 0.0f;
			// Same walk against the scrolled distance, giving the first visible index: a distance
			// of 350 with heights of 100 stops at index 3.
			while( count < _items.Count ) {
				float	itemSize = Mathf.Abs( _items[count].size[(int)_scrollView.movement] );
				centerSizeTotal += itemSize;
				if( centerSizeTotal > scrollViewValue ) {
					break;
				}
				count += _perpendicularCount;
			}
			if( _onChangeVal != null ){
				// The second argument is the scrolled fraction of the area, with the divisor kept
				// at 1 or more: 350 / 1000 gives 0.35.
				_onChangeVal( count, scrollViewValue / Mathf.Max( 1.0f, areaSize ) );
			}
			// スクロールバーの移動を保存.
			int diff = count - _viewStartIndex;
			
			// diffが0の場合は表示順は変わらないので、再配置する必要はない or Endに達しているので表示順を変えない. 
			if( diff == 0 || count > _items.Count - _viewObjCount ) {
				return;
			}
			// 表示するview内の先頭位置を保存.
			_viewStartIndex = count;
			// displaceOffset分だけ配るの場所を変更.
			displaceObj(diff);
			// その場で位置を再度調整.
			reposition();
		}
		/// <summary>
		/// 再配置.
		/// </summary>
		public void reposition()
		{
			// _viewStartIndexの分の座標を計算しておく.
			int		i = 0;
			// Accumulates one item size per row before the start index, so pooled objects are
			// placed where those rows would be.
			Vector2	startPos = Vector2.zero;
            while (i < _viewStartIndex) {
                startPos += (i < _items.Count) ? _items [i].size : Vector2.zero;
                i += _perpendicularCount;
            }
			// 垂直方向の要素のオフセットを算出し、幅を計算する.
			if( _items.Count > 0 ) {
				// Takes the widest x and the most negative y in the first row and steps back half
				// of each, so the first item's center lands on the area's starting edge.
				Vector2 calcPerpendicularOffset = Vector2.zero;
				for( int j = 0; j < _perpendicularCount; ++j ) {
					if( j < _items.Count ) {
						Vector2	itemSize = _items[j].size;
						calcPerpendicularOffset.x = Mathf.Max( calcPerpendicularOffset.x, itemSize.x );
						calcPerpendicularOffset.y = Mathf.Min( calcPerpendicularOffset.y, itemSize.y );
					}
				}
				startPos -= calcPerpendicularOffset * 0.5f;
			}
			// offset用のINDEX算出.
			int	place_scroll_dir_index, rotate_scroll_dir_index;
			// The index of the scroll axis inside a Vector2 and the index of the cross axis.
			place_scroll_dir_index = ( _scrollView.movement == UIScrollView.Movement.Vertical ) ? 1 : 0;
			rotate_scroll_dir_index = ( place_scroll_dir_index + 1 ) % 2;
			// 全てのItemを表示するか.
			bool	allDisp = _items.Count >= _objCount;
			// 管理している表示用オブジェクトの数だけ回す.
            for (i = 0; i < _objs.Length; ++i) {
				U obj = _objs[i];
				// 入っている要素を保持しているオブジェクトに渡す.
				if( obj == null ) {
					continue;
				}
				// Pool slot i shows data index start + i, which holds because displaceObj keeps
				// the pool rotated in step with the start index.
				int viewDataIndex = _viewStartIndex + i;
				Item item = ( viewDataIndex < _items.Count ) ? _items[viewDataIndex] : null;
				if( item != null ) {
					// 表示するデータに入れ替え.				
					if( _bRebuild && !obj.gameObject.activeSelf ){
						obj.gameObject.SetActive(true);
					}
					obj.setData( item.data );
					// レンダリングする位置をオフセット分だけずらして配置.
					Vector2	offset = item.size * 0.5f;
					startPos[rotate_scroll_dir_index] += offset[rotate_scroll_dir_index];
                    // At the start of each row the cross-axis position is reset so the row is
                    // centered: with 3 per row and a width of 100, the columns land at -100, 0 and
                    // 100. The scroll axis advances half a size here and the other half after the
                    // last column.
                    if (i % _perpendicularCount == 0) { // _perpendicularCount毎に改行処理
						startPos[place_scroll_dir_index] += offset[place_scroll_dir_index];
						startPos[rotate_scroll_dir_index] = - ( item.size[rotate_scroll_dir_index] * _perpendicularCount - item.size[rotate_scroll_dir_index] ) * 0.5f;
					}
					obj.transform.localPosition = startPos;
					startPos[rotate_scroll_dir_index] += offset[rotate_scroll_dir_index];
                    if (i % _perpendicularCount == _perpendicularCount - 1) {
						startPos[place_scroll_dir_index] += offset[place_scroll_dir_index];
					}
				}
				else {
					// NULLの場合は白紙に変更.
					if( _bRebuild && !allDisp ){
						// Slots without data are cleared only during a rebuild, and only when
						// there are fewer items than pooled objects; either way they move to the
						// origin.
						obj.gameObject.SetActive(false);
						obj.setData(null);
					}
					obj.transform.localPosition = Vector3.zero;
				}
			}
			// 再配置フラグをoff.
			_bRebuild = false;
		}
		/// <summary>
		/// スクロールビューの位置リセット.
		/// </summary>
		public void resetPosition(){
			// After NGUI resets the view, the cross-axis position is zeroed and the bars are
			// synced. The rebuild flag is set, but the caller must call reposition.
			_scrollView.ResetPosition();
			// 移動成分を一旦取得(移動方向に直行した成分は0にすることを想定).
			Vector3	viewAreaPos = _scrollView.transform.localPosition;
			// 移動成分を直交方向へ移動しないように補正する(振り向き方向にしか移動方向を限定していないので).
			switch( _scrollView.movement ) {
			case UIScrollView.Movement.Vertical:	viewAreaPos.x = 0.0f;	break;
			case UIScrollView.Movement.Horizontal:	viewAreaPos.y = 0.0f;	break;
			}
			// 移動成分を設定.
			_scrollView.transform.localPosition = viewAreaPos;
			// スクロールバーの情報を強制的に同期させる.
			_scrollView.UpdateScrollbars( true );
			// スクロールビュー内の要素の開始位置
			_viewStartIndex = 0;
			// スクロールビュー中央の要素位置
			_viewCenterIndex = 0;
			// 再配置.
			_bRebuild = true;
		}
		/// <summary>
		/// データのループ処理.
		/// </summary>
		public void forEachDatas(Action<T> act)
		{
			foreach( Item sd in _items ) {
				act( sd.data );
			}
		}
		/// <summary>
		/// オブジェクトのループ処理.
		/// </summary>
		public void forEachObjs(Action<U> act)
		{
			foreach( U obj in _objs ) {
				act( obj );
			}
		}
		/// <summary>
		/// 表示中心データのインデックスに移動.
		/// </summary>
		/// @param clampViewAreaEnable		スクロールビューの領域を超える座標が計算された場合に補正を行うか.
		public void centerOn( int dataIdx, bool clampViewAreaEnable )
		{
			// Does nothing with no items or without a centering component.
			if( _items.Count == 0 ) {
				return;
			}
			if( _centerOnChild == null ) {
				return;
			}
			// 最初のアイテムのサイズの半分のサイズのみ、マイナスする(計算しやすいようにマイナスしておく).
			Vector2	calcPos = -_items[0].size * 0.5f;
			// 現在の要素位置から指定された分まで算出する.
			int	idx = 0;
			// Walks the items and adds half of each size twice, stopping after the first half of
			// the target item. This yields its center relative to item 0: with sizes of (100,
			// -50), index 2 gives (200, -100). An index past the end stops after the last item.
			foreach( Item sd in _items ) {
				Vector2	itemSize = sd.size * 0.5f;
				calcPos += itemSize;
				if( dataIdx == idx ) {
					break;
				}
				calcPos += itemSize;
				idx++;
			}
			// スクロールビューの領域を超える座標補正.
			if( clampViewAreaEnable ) {
				// Only the scroll-axis coordinate is clamped; the cross-axis value keeps its
				// computed value.
				Vector2	calcHalfScrollViewSize = _scrollViewSize * 0.5f;
				Vector2 calcHalfFirstItemSize = _items.First().size * 0.5f;
				Vector2 calcHalfLastItemSize = _items.Last().size * 0.5f;
				switch( _scrollView.movement ){
				case UIScrollView.Movement.Vertical:	// 垂直方向補正
					calcPos.y = clampCenterOnPos( calcPos.y, calcHalfScrollViewSize.y, _scrollAreaSize.y, calcHalfFirstItemSize.y, calcHalfLastItemSize.y );
					break;
				case UIScrollView.Movement.Horizontal:	// 水平方向補正
					calcPos.x = clampCenterOnPos( calcPos.x, calcHalfScrollViewSize.x, _scrollAreaSize.x, calcHalfFirstItemSize.x, calcHalfLastItemSize.x );
					break;
				}
			}
			// 中心に持ってくるゲームオブジェクトの位置を指定する.
			_centerGo.transform.localPosition = calcPos;
			// センタリングを行う対象に設定したゲームオブジェクトを指定して、中央に位置調整を行う.
			_centerOnChild.CenterOn( _centerGo.transform );
		}
		/// <summary>
		/// スクロールビューの領域の大きさを現在の状態に更新.
		/// @param size		メンバ変数_scrollViewAreaSizeに設定するサイズ.
		/// </summary>
		void addAreaSize( Vector2 size )
		{	
			// Counts only items that start a new row, judged by the count before the item is
			// added. With 3 per row, the 1st, 4th and 7th items extend the total.
			switch( _scrollView.movement ) {
			case UIScrollView.Movement.Horizontal:
				// 左の位置を基準に、リストを入れるので半分にしておく.
				if( _items.Count == 0 ) {
					// The first item also moves the area widget back by half its size along the
					// scroll axis, and it resets the total to that item's size.
					_scrollViewAreaSize.transform.SetLocalPosX( -size.x * 0.5f );
					_scrollAreaSize.x = size.x;
				}
				else if( _items.Count % _perpendicularCount == 0 ){
					_scrollAreaSize.x += size.x;
				}
				break;
			case UIScrollView.Movement.Vertical:
				// 上の位置を基準に、リストを入れるので半分にしておく.
				if( _items.Count == 0 ) {
					_scrollViewAreaSize.transform.SetLocalPosY( -size.y * 0.5f );
					_scrollAreaSize.y = Math.Abs( size.y );
				}
				else if( _items.Count % _perpendicularCount == 0 ){
					_scrollAreaSize.y += Math.Abs( size.y );
				}
				break;
			}

		}
		/// <summary>
		/// 末尾にある要素成分のサイズを更新.
		/// </summary>
		void updateTailSize()
		{
			// Sums one item per row over the last rows, up to the visible count, then caps the
			// total at the view size plus the soft clip on both sides. The result is subtracted
			// from the area size to get the scroll range.
			_tailSize = Vector2.zero;
			for(int i = 0; i < _viewObjCount; i += _perpendicularCount) {
				int	idx = _items.Count - i - 1;
				if( idx < 0 ) {
					break;
				}
				_tailSize.x += Math.Abs( _items[idx].size.x );
				_tailSize.y += Math.Abs( _items[idx].size.y );
			}
			// 最大の射影表示は、スクロールビューのサイズのみ.
			_tailSize.x = Math.Min( _tailSize.x, _scrollViewSize.x + _panelScrollView.clipSoftness.x * 2 );
			_tailSize.y = Math.Min( _tailSize.y, _scrollViewSize.y + _panelScrollView.clipSoftness.y * 2 );
		}
		/// <summary>
		/// スクロールビューの表示エリアの更新.
		/// </summary>
		void updateViewAreaSize()
		{
			// The area is never smaller than the view, so a short list still fills it and can be
			// dragged.
			_scrollViewAreaSize.width = (int)Mathf.Max( _scrollViewSize.x, _scrollAreaSize.x );
			_scrollViewAreaSize.height = (int)Mathf.Max( _scrollViewSize.y, _scrollAreaSize.y );
		}
		/// <summary>
		/// スクロールバーの表示調整.
		/// </summary>
		void updateDisplayScrollBar( UIProgressBar bar, float clipSize, float tailSize )
		{
			if( !bar.gameObject.activeSelf ) {
				return;
			}
			GameObject bg = bar.backgroundWidget.gameObject;
			GameObject fg = bar.foregroundWidget.gameObject;
			// The bar background and foreground are shown only when the tail size is at least the
			// panel view size; inactive bars are left alone.
			bool isShow = clipSize - tailSize <= 0.0f;
			if( bg.activeSelf != isShow ) {
				bg.SetActive( isShow );
			}
			if (fg.activeSelf != isShow) {
				fg.SetActive( isShow );
			}
		}
		/// <summary>
		/// viewに表示している要素を入れ替える.
		/// @param diff		スクロールバーの移動分.
		/// </summary>
		void displaceObj(int diff) {
			// オフセットを補正しておく.
			int	len = _objs.Length;
			// The loop runs len-1 times. When diff and len share a common factor the rotation
			// splits into several cycles; each cycle is closed in one step and the next cycle
			// starts at the following slot.
			int	loopNum = len - 1;
			// Rotates the pool left by diff with a cycle-following swap. With 4 objects, diff 1
			// turns [a,b,c,d] into [b,c,d,a], and diff 2 closes the cycle 0→2→0 early and then
			// does 1→3, giving [c,d,a,b].
			U	saveObj = _objs[0];
			int	storeIdx = 0;
			int	cycleStart = 0;
            for (int i = 0; i < loopNum; ++i) {
                // The double modulo keeps negative diffs in range: with diff -1 and a length of 4,
                // slot 0 loads from slot 3.
                int loadIdx = ((storeIdx + diff) % len + len) % len;
                if (loadIdx == cycleStart) {
                    _objs [storeIdx] = saveObj;
                    storeIdx = cycleStart = cycleStart + 1;
                    saveObj = _objs [storeIdx];
                    continue;
                }
                _objs [storeIdx] = _objs [loadIdx];
                storeIdx = loadIdx;
			}
            _objs [storeIdx] = saveObj;
		}
		/// <summary>
		/// スクロールビューのスクロール値計算
		/// </summary>
		/// @param scrollBarの値(垂直、水平どちらを参照しているか).
		void calcScrollValue( UIProgressBar bar, int areaSize, float tailSize, float viewSize, float panelSize, out float scrollValue, out float centerValue )
		{
			// ScrollBarの1ステップずつの値を無効にする.
			int	beforeStep = bar.numberOfSteps;
			// The step count is zeroed while reading so the raw bar value is read rather than a
			// value snapped to steps, then restored.
			bar.numberOfSteps = 0;
			// 1Framly前のvalue値取得.
			scrollValue = bar.value * ( areaSize - tailSize );
			// 画面中央に来る座標を割り当てる為、取得しておく.
			centerValue = scrollValue + viewSize * 0.5f;
			// value値設定.
			bar.numberOfSteps = beforeStep;
			// スクロールビューの前景と背景の表示を調整.
			updateDisplayScrollBar( bar, panelSize, tailSize );
		}
		/// <summary>
		/// 指定座標がスクロール範囲外に行く場合は補正を行う.
		/// </summary>
		float clampCenterOnPos( float targetPos, float viewSizeHalf, float scrollAreaSize, float firstItemSizeHalf, float lastItemSizeHalf )
		{
			// Keeps the target between the positions where the first or last item touches the view
			// edge: with a view of 400, an area of 1000 and items 100 wide, the range is 150 to
			// 750.
			return Mathf.Clamp( targetPos, viewSizeHalf - firstItemSizeHalf, scrollAreaSize - viewSizeHalf - lastItemSizeHalf );
		}
		/// <summary>
		/// 内部で管理用クラス.
		/// 現状、データとサイズの管理を行う.
		/// </summary>
		class Item{
			/// <summary>
			/// アイテムが保持しているデータ.
			/// </summary>
			T _data;
			/// <summary>
			/// アイテムが保持しているオブジェクトの大きさ.
			/// </summary>
			Vector2	_size = Vector2.zero;
			/// <summary>
			/// コンストラクタ.
			/// </summary>
			/// @param data		アイテムが保持しているデータ.
			/// @param size		アイテムが保持しているオブジェクトの大きさ.
			public Item( T data, Vector2 size ) 
			{
				// Each item pairs its data with the size given when it was added; the size is
				// never changed afterward.
				Sys.assert( data != null, "data is null." );
				_data = data;
				_size = size;
			}
			/// <summary>
			/// データにアクセスする時に.
			/// </summary>
			public T data { get { return _data; } }
			/// <summary>
			/// サイズにアクセスする時に.
			/// </summary>
			public Vector2 size { get{ return( _size ); } }
		}
	}
}
