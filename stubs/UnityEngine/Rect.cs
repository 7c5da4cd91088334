// Stand-in for the Unity engine: Rect (x, y, width, height; min/max edges move one side).
namespace UnityEngine
{
	public struct Rect
	{
		float _x;
		float _y;
		float _width;
		float _height;

		public Rect(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }

		public float x { get { return _x; } set { _x = value; } }
		public float y { get { return _y; } set { _y = value; } }
		public float width { get { return _width; } set { _width = value; } }
		public float height { get { return _height; } set { _height = value; } }

		public float xMin { get { return _x; } set { float max = xMax; _x = value; _width = max - _x; } }
		public float yMin { get { return _y; } set { float max = yMax; _y = value; _height = max - _y; } }
		public float xMax { get { return _x + _width; } set { _width = value - _x; } }
		public float yMax { get { return _y + _height; } set { _height = value - _y; } }

		public Vector2 center { get { return new Vector2(_x + _width / 2f, _y + _height / 2f); } }

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height); }
	}
}
