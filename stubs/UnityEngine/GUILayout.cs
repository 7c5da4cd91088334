// Stand-in for the Unity engine: GUILayout, the immediate-mode debug GUI. Nothing is drawn and
// nothing is clicked here: buttons report no click and fields give back what they were given.
using UnityEngine;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
	}

	public static class GUILayout
	{
		public static void BeginVertical(params GUILayoutOption[] options) {}
		public static void EndVertical() {}
		public static void BeginHorizontal(params GUILayoutOption[] options) {}
		public static void EndHorizontal() {}
		public static void Space(float pixels) {}
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() {}
	}
}
