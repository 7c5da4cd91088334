// Stand-in for the Unity engine: Application. The program runs as on an Android device; its
// folders are under the data folder that StandIn.setDataFolder sets. LoadLevel replaces the
// scene at the end of the frame (StandIn).
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4,
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback _logCallback;
		internal static string _dataFolder = Path.Combine(Path.GetTempPath(), "standin-data");

		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string persistentDataPath { get { return Path.Combine(_dataFolder, "persistent"); } }
		public static string temporaryCachePath { get { return Path.Combine(_dataFolder, "cache"); } }
		public static string streamingAssetsPath { get { return Path.Combine(_dataFolder, "StreamingAssets"); } }
		public static string dataPath { get { return _dataFolder; } }

		public static NetworkReachability internetReachability {
			get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}

		// at the end of this frame the scene's objects go and the scene object "name" comes
		public static void LoadLevel(string name) {
			StandIn.loadLevel(name, null);
		}

		// at the end of this frame the scene object "name" comes beside the others
		public static AsyncOperation LoadLevelAdditiveAsync(string name) {
			AsyncOperation op = new AsyncOperation();
			StandIn.loadLevel(name, op);
			return op;
		}

		// the device would hand the address to its browser; here it is logged
		public static void OpenURL(string url) {
			StandIn.log("OpenURL: " + url, LogType.Log);
		}

		public static void RegisterLogCallbackThreaded(LogCallback handler) {
			_logCallback = handler;
		}

		internal static void raiseLog(string condition, string stackTrace, LogType type) {
			LogCallback cb = _logCallback;
			if (cb != null) cb(condition, stackTrace, type);
		}
	}
}
