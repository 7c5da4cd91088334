/*
 * Places a camera's normalized viewport rectangle over the screen area of an NGUI widget. The
 * widget's world position and size are first divided by the UIRoot's scale. They are then mapped
 * into a reference area 1136 units wide and FixedUIRootScale.calcManualHeight() units high, whose
 * origin is its center. Nothing happens when the widget has no UIRoot ancestor.
 */
using UnityEngine;


/**
 * カメラユーティリティ
 */
public static class CameraUtils
{
	/**
	 * UIWidgetにカメラのビューポートを合わせる
	 */
	public static void setViewportFromUIWidget(UIWidget renderingArea, Camera camera)
	{
		Sys.assert(renderingArea != null, "rendering area is null.");
		Sys.assert(camera != null, "camera is null.");
		
		Transform areaTransform = renderingArea.transform;
		Vector3 position = areaTransform.position;
		UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(renderingArea.transform);
		
		
		if(uiRoot == null)
		{
			// エリア外の場合処理を行わない
			return;
		}
		
		// ビューポートを設定する
		int baseWidth = 1136;
		int headheight = FixedUIRootScale.calcManualHeight();
		float viewWidth = 1f / baseWidth;
		float viewHeight = 1f / headheight;

		//エリア位置にUIルートの拡縮を補正
		Vector3 rootScale = uiRoot.transform.lossyScale;
		position.x /= rootScale.x;
		position.y /= rootScale.y;

		//NGUIエリアのｗｈ * パレント拡縮率 / UIルートの拡縮のため
		//ＵＩルートの拡縮を掛け戻して補正
		float uiwidth = renderingArea.width * areaTransform.lossyScale.x / rootScale.x;
		float uihight = renderingArea.height * areaTransform.lossyScale.y / rootScale.y;

		// Shifts the center-origin coordinate to the left or bottom edge and normalizes it. For
		// example, x = 0 gives (0 + 568) / 1136 = 0.5, and a 284-wide widget there gets w = 0.125,
		// so the rect spans x 0.375 to 0.625.
		float width = (position.x + baseWidth * 0.5f) * viewWidth;
		float height = (position.y + headheight * 0.5f) * viewHeight;
		float w = uiwidth * viewWidth / 2;
		float h = uihight * viewHeight / 2;

		camera.rect = new Rect(width - w, height - h, w * 2, h * 2);
	}
}
