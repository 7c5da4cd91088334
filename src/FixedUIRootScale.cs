/*
 * Keeps the 1136-unit design width fitting on any screen by switching the attached NGUI UIRoot to
 * fixed-size scaling and, in Start, setting its manual height from the screen aspect. Awake caches
 * the UIRoot that Start and screenRatio read, so those need Awake to have run first.
 */
using UnityEngine;

/// <summary>
/// 固定屏幕宽度，根据屏幕高度缩放UI
/// </summary>
[RequireComponent(typeof(UIRoot))]
[ExecuteInEditMode]
public class FixedUIRootScale : MonoBehaviour {
	// 固定屏幕宽度
	public const int MANUAL_WIDTH = 1136;
	// 设计图上UI高度
	public const int MANUAL_HEIGHT = 640;
	
	// @NGUI.UIRoot组件
	private UIRoot _uiRoot;
	
	/// <summary>
	/// These statics capture the screen size once, when the class is initialised, and do not follow
	/// later resolution changes.
	/// </summary>
	public static readonly float SCREEN_HALF_WIDTH = Screen.width * 0.5f;
	public static readonly float SCREEN_HALF_HEIGHT = Screen.height * 0.5f;
	public static readonly Vector2 SCREEN_CENTER = new Vector2(SCREEN_HALF_WIDTH, SCREEN_HALF_HEIGHT);
	public static readonly float MANUAL_ASPECT = 1.775f;
	
	/// <summary>
	/// 手机屏幕高度与设计图高度的比值
	/// </summary>
	public float screenRatio {
		get {
			return (float)Screen.height / (float)_uiRoot.manualHeight;
		}
	}
	
	/// <summary>
	/// 计算总高度
	/// </summary>
	public static int calcManualHeight(){
		int height = MANUAL_HEIGHT;
		
		// For a 1024x768 screen: (768*1136)/(1024*640) = 1.33125, so the height becomes 852;
		// screens wider than the design ratio keep 640.
		float curAspect = (Screen.height * MANUAL_WIDTH) / (float)(Screen.width * MANUAL_HEIGHT);
		if (curAspect > 1){
			height = (int)(MANUAL_HEIGHT * curAspect);
		}
		
		return height;
	}
	
	/// <summary>
	/// 将世界空间坐标转换成屏幕坐标
	/// </summary>
	public static Vector3 calcScreenPointFromWorldPoint(Vector3 worldPoint){
		int manualHeight = calcManualHeight();
		
		// Scales by half the design height, e.g. x = 0.5 with height 640 gives 160.
		float screenX = worldPoint.x * manualHeight * 0.5f;
		float screenY = worldPoint.y * manualHeight * 0.5f;
		
		Vector3 screenPoint = new Vector3(screenX, screenY, 0);
		return screenPoint;
	} 
	
	//-------------------------------------------------
	
	void Awake(){
		_uiRoot = GetComponent<UIRoot>();
		// force changing the scaling style: FixedSize
		if (_uiRoot.scalingStyle != UIRoot.Scaling.FixedSize) {
			_uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
		}
		
		// replace the min and max values
		if (_uiRoot.minimumHeight > 1) {
			_uiRoot.minimumHeight = 1;
		}
		
		if (_uiRoot.maximumHeight < int.MaxValue) {
			_uiRoot.maximumHeight = int.MaxValue;
		}
	}
	
	void Start(){
		int manualHeight = calcManualHeight();
		if (_uiRoot.manualHeight != manualHeight) {
			_uiRoot.manualHeight = manualHeight;
		}
	}
}
