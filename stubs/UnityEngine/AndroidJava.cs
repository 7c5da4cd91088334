// Stand-in for the Unity engine: AndroidJavaObject and AndroidJavaClass, the bridge to the
// device's Java classes. They answer as the device would for the classes and members the
// scripts use: android.os.StatFs measures this machine's file system that holds the path; the
// player's activity gives its AssetManager. Anything else throws, as a missing Java class would.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string _className;
		readonly object[] _args;
		GCHandle _handle;

		public AndroidJavaObject(string className, params object[] args) {
			_className = className;
			_args = args;
			if (className != "android.os.StatFs" && className != "android.app.Activity" && className != "android.content.res.AssetManager") {
				throw new Exception("java.lang.ClassNotFoundException: " + className);
			}
		}

		public T Call<T>(string methodName, params object[] args) {
			object r = call(methodName);
			return (T)Convert.ChangeType(r, typeof(T));
		}

		object call(string methodName) {
			if (_className == "android.os.StatFs") {
				DriveInfo drive = drive_((string)_args[0]);
				switch (methodName) {
					case "getBlockSize": return blockSize;
					case "getAvailableBlocks": return (int)Math.Min(int.MaxValue, drive.AvailableFreeSpace / blockSize);
					case "getBlockCount": return (int)Math.Min(int.MaxValue, drive.TotalSize / blockSize);
				}
			}
			if (_className == "android.app.Activity" && methodName == "getAssets") {
				return new AndroidJavaObject("android.content.res.AssetManager", Application.streamingAssetsPath);
			}
			throw new Exception("java.lang.NoSuchMethodError: " + _className + "." + methodName);
		}

		const int blockSize = 4096;

		// the mounted file system holding the path
		static DriveInfo drive_(string path) {
			string full = Path.GetFullPath(path);
			DriveInfo best = null;
			foreach (DriveInfo d in DriveInfo.GetDrives()) {
				if (full.StartsWith(d.RootDirectory.FullName) && (best == null || d.RootDirectory.FullName.Length > best.RootDirectory.FullName.Length)) best = d;
			}
			return best ?? new DriveInfo(Path.GetPathRoot(full));
		}

		// a handle to this object, as the JNI reference the native side gets
		public IntPtr GetRawObject() {
			if (!_handle.IsAllocated) _handle = GCHandle.Alloc(this);
			return GCHandle.ToIntPtr(_handle);
		}
	}

	public class AndroidJavaClass
	{
		readonly string _className;

		public AndroidJavaClass(string className) {
			_className = className;
			if (className != "com.unity3d.player.UnityPlayer") throw new Exception("java.lang.ClassNotFoundException: " + className);
		}

		public T GetStatic<T>(string fieldName) {
			if (fieldName == "currentActivity") return (T)(object)new AndroidJavaObject("android.app.Activity");
			throw new Exception("java.lang.NoSuchFieldError: " + _className + "." + fieldName);
		}
	}
}
