// Stand-in for the Unity engine: colliders, which a ray can hit (box and capsule shapes in
// their object's space), and Rigidbody.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// the ray's first hit within maxDistance, if any
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			float t;
			if (!intersect(o, d, out t) || t < 0f) return false;
			Vector3 point = transform.localToWorldMatrix.MultiplyPoint3x4(o + d * t);
			float distance = Vector3.Distance(ray.origin, point);
			if (distance > maxDistance) return false;
			hitInfo.point = point;
			hitInfo.distance = distance;
			hitInfo.collider = this;
			return true;
		}

		// the ray parameter of the first hit, in the object's space
		internal virtual bool intersect(Vector3 o, Vector3 d, out float t) {
			t = 0f;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool intersect(Vector3 o, Vector3 d, out float t) {
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : (i == 1 ? o.y : o.z);
				float di = i == 0 ? d.x : (i == 1 ? d.y : d.z);
				float lo = i == 0 ? min.x : (i == 1 ? min.y : min.z);
				float hi = i == 0 ? max.x : (i == 1 ? max.y : max.z);
				if (Math.Abs(di) < 1e-9f) {
					if (oi < lo || oi > hi) { t = 0f; return false; }
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
			}
			t = tmin >= 0f ? tmin : tmax;
			return tmin <= tmax && tmax >= 0f;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		// along the local y axis: the nearest approach of the ray to the capsule's core segment
		internal override bool intersect(Vector3 o, Vector3 d, out float t) {
			float half = Math.Max(0f, height * 0.5f - radius);
			Vector3 a = center - Vector3.up * half, b = center + Vector3.up * half;
			Vector3 dn = d.normalized;
			t = 0f;
			bool found = false;
			for (int i = 0; i <= 64; i++) {
				// sample the core and test the sphere at each sample
				Vector3 c = Vector3.Lerp(a, b, i / 64f);
				Vector3 oc = o - c;
				float bq = Vector3.Dot(oc, dn);
				float cq = oc.sqrMagnitude - radius * radius;
				float disc = bq * bq - cq;
				if (disc < 0f) continue;
				float hit = -bq - (float)Math.Sqrt(disc);
				if (hit < 0f) hit = -bq + (float)Math.Sqrt(disc);
				if (hit < 0f) continue;
				float along = hit / d.magnitude;
				if (!found || along < t) t = along;
				found = true;
			}
			return found;
		}
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
	}

	public class Rigidbody : Component
	{
		public RigidbodyConstraints constraints { get; set; }
	}
}
