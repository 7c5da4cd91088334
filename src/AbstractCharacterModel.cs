/*
 * Renders a 256x256 icon of the character on black: the root is moved to the origin with no
 * rotation and switched to the RT layer so the capture camera sees it, then CameraManager.shoot
 * takes the picture.
 */
using UnityEngine;

public abstract class AbstractCharacterModel : AbstractAlphaModel
{
	private static readonly Vector2 AVATAR_ICON_SIZE = new Vector2(256.0f, 256.0f);
	private static readonly Color AVATAR_ICON_BG_COLOR = Color.black;
	private static readonly Vector3 AVATAR_ICON_CAM_POS = new Vector3(-100.0f, 80.0f, 130.0f);
	private static readonly Vector3 AVATAR_ICON_CAM_TARGET_OFFSET = new Vector3(0.0f, 0.0f, 0.0f);
	public void createAvatarIcon(System.Action<Texture2D> onCreate)
	{
		if (! root)
		{
			onCreate(null);
			return;
		}

		int setOriginalLayer = root.layer;
		//カメラに写るように設定に変更
		Transform t		= root.transform;
		Vector3 pos		= t.position;
		Quaternion rot	= t.rotation;
		
		root.SetLayerRecursively((int)CameraManager.LAYER.RT);
		
		t.position		= Vector3.zero;
		t.rotation		= Quaternion.identity;
		
		//撮影してもらう
		CameraManager cameraMgr = SingletonBaseWithGameObject<CameraManager>.getInstance();
		cameraMgr.shoot(AVATAR_ICON_SIZE, AVATAR_ICON_BG_COLOR,
			AVATAR_ICON_CAM_POS,
			target, AVATAR_ICON_CAM_TARGET_OFFSET,
			(Texture2D tex) =>
			{
				//撮影前の設定に戻す
				t.rotation	= rot;
				t.position	= pos;

				root.SetLayerRecursively(setOriginalLayer);

				onCreate(tex);
			},
			CameraManager.LAYER.RT
		);
	}
}
