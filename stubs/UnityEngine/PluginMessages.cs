// Stand-in for the Unity engine: the messages that a device plug-in (or the system, with a link to
// the app) sends to the game (UnitySendMessage: a game object's name, a method, a text argument),
// delivered on the main thread at the start of the next frame, to each component of the named
// object that has such a method.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static partial class StandIn
	{
		[DllImport("AndroidSystemPlugin")]
		static extern string nextUnityMessage();

		// what the system sends the app the same way (a link to the app: the object, the method, the
		// link), delivered with the plug-ins' messages
		static readonly System.Collections.Generic.Queue<string> _systemMessages = new System.Collections.Generic.Queue<string>();

		public static void sendMessage(string objectName, string method, string argument) {
			_systemMessages.Enqueue(objectName + "\n" + method + "\n" + argument);
		}

		static void deliverPluginMessages() {
			string text;
			while ((text = _systemMessages.Count > 0 ? _systemMessages.Dequeue() : nextUnityMessage()) != null) {
				string[] m = text.Split(new[] { '\n' }, 3);
				GameObject go = _objects.FirstOrDefault(o => o != null && !o._destroyed && o.name == m[0]);
				if (go == null) continue;
				foreach (Component c in go.GetComponents<Component>()) {
					MethodInfo method = c.GetType().GetMethod(m[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
					if (method == null) continue;
					try {
						method.Invoke(c, new object[] { m[2] });
					} catch (TargetInvocationException e) {
						logException(e.InnerException ?? e);
					}
				}
			}
		}
	}
}
