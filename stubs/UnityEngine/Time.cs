// Stand-in for the Unity engine: Time. Every frame moves time by a fixed step,
// 1 / Application.targetFrameRate (1/30 while it is not set), so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		static float _time;
		static float _deltaTime;
		static float _realtime;

		public static float time { get { return _time; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float timeScale { get; set; } = 1f;
		// the frames' time too, so that it repeats as well, but not scaled
		public static float realtimeSinceStartup { get { return _realtime; } }

		internal static void advance() {
			int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
			_deltaTime = timeScale / rate;
			_time += _deltaTime;
			_realtime += 1f / rate;
		}

		internal static void reset() {
			_time = 0f;
			_deltaTime = 0f;
			_realtime = 0f;
			timeScale = 1f;
		}
	}
}
