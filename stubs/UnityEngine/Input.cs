// Stand-in for the Unity engine: Input and Touch. Nothing touches the screen unless the player
// says so: StandIn.touches holds the touches of the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static int touchCount { get { return StandIn.touches.Count; } }
		public static Touch GetTouch(int index) { return StandIn.touches[index]; }
	}

	public static partial class StandIn
	{
		// the touches of this frame, as the player sets them
		public static readonly List<Touch> touches = new List<Touch>();
	}
}
