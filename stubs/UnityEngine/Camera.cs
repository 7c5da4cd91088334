// Stand-in for the Unity engine: Camera (perspective or orthographic projection onto the
// Screen, looking along its transform's forward) and AudioListener.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public RenderTexture targetTexture { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		// the part of the screen drawn on, in viewport units
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		// the first enabled camera tagged MainCamera
		public static Camera main {
			get {
				foreach (Camera c in allCameras) {
					if (c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		// the enabled cameras of the scene
		public static Camera[] allCameras {
			get {
				List<Camera> list = new List<Camera>();
				foreach (Object o in StandIn.findObjects(typeof(Camera))) {
					if (((Camera)o).enabled) list.Add((Camera)o);
				}
				return list.ToArray();
			}
		}

		float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

		// half the height of the view at a distance in front of the camera
		float halfHeight(float distance) {
			return orthographic ? orthographicSize : Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		}

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = halfHeight(local.z);
			if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}

		// a screen point (pixels) at distance z in front of the camera
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			float vx = (position.x / Screen.width - rect.x) / rect.width;
			float vy = (position.y / Screen.height - rect.y) / rect.height;
			float h = halfHeight(position.z);
			Vector3 local = new Vector3((vx - 0.5f) * 2f * h * aspect, (vy - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * local;
		}

		// nothing is drawn here
		public void Render() {}

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.rotation * Vector3.forward);
			return new Ray(near, ScreenToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position);
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
