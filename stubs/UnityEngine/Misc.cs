// Stand-in for the Unity engine: LayerMask, Shader, Handheld and the movie modes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		// the engine's built-in layers; the project's own are added as they are asked for
		static readonly List<string> _layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		// there are no project settings here: a layer name not met before gets the next user layer
		public static int NameToLayer(string layerName) {
			int layer = _layers.IndexOf(layerName);
			if (layer >= 0 || string.IsNullOrEmpty(layerName) || _layers.Count >= 32) return layer;
			while (_layers.Count < 8) _layers.Add("");
			_layers.Add(layerName);
			return _layers.Count - 1;
		}

		public static int GetMask(params string[] layerNames) {
			int mask = 0;
			foreach (string n in layerNames) {
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}

	public class Shader : Object
	{
		internal const int GEOMETRY_QUEUE = 2000;

		public int renderQueue { get { return GEOMETRY_QUEUE; } }

		public static void WarmupAllShaders() {}
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3,
	}

	public enum FullScreenMovieScalingMode
	{
		None = 0,
		AspectFit = 1,
		AspectFill = 2,
		Fill = 3,
	}

	public static class Handheld
	{
		// The device pauses the app while the movie plays and resumes it at the end. There is no
		// screen to play on here: the movie is logged, the app pauses now and resumes next frame.
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) {
			StandIn.log("PlayFullScreenMovie: " + path, LogType.Log);
			StandIn.applicationPause(true);
			StandIn._resumeNextFrame = true;
		}
	}
}
