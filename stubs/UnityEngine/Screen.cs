// Stand-in for the Unity engine: Screen, a 1136x640 landscape phone screen (the size the game's
// layouts are drawn for), and SleepTimeout.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
