// Stand-in for the Unity engine: Ray, RaycastHit, Plane, Bounds.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 _origin;
		Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction) { _origin = origin; _direction = direction.normalized; }

		public Vector3 origin { get { return _origin; } }
		public Vector3 direction { get { return _direction; } }
		public Vector3 GetPoint(float distance) { return _origin + _direction * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public struct Plane
	{
		Vector3 _normal;
		float _distance;

		public Plane(Vector3 inNormal, float d) { _normal = inNormal.normalized; _distance = d; }

		public bool Raycast(Ray ray, out float enter) {
			float vdot = Vector3.Dot(ray.direction, _normal);
			float ndot = -Vector3.Dot(ray.origin, _normal) - _distance;
			// Unity treats only a vdot near float epsilon as parallel; this stub does so for
			// anything under 1E-06.
			if (Mathf.Abs(vdot) < 1E-06f) {
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	public struct Bounds
	{
		Vector3 _center;
		Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size) { _center = center; _extents = size * 0.5f; }

		public Vector3 center { get { return _center; } }
		public Vector3 size { get { return _extents * 2f; } }
		public Vector3 min { get { return _center - _extents; } }
		public Vector3 max { get { return _center + _extents; } }
	}
}
