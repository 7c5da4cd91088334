// Stands in for the store plug-in's message side (AbstractBillingReceiver): the plug-in answers by
// sending its numeric response codes as messages ("OnCallback" with the code as text) to the game
// object named with setGameObjectName. As a plug-in's messages in the engine, they are delivered in
// the next frame, to each script on that object that has the method.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class AbstractBillingReceiver
{
	private const string CALLBACK_METHOD = "OnCallback";

	private static string _gameObjectName = null;
	private static Queue<string> _messages = new Queue<string>();
	private static Messenger _messenger = null;

	private class Messenger : MonoBehaviour
	{
		private void Update()
		{
			GameObject target = string.IsNullOrEmpty(_gameObjectName) ? null : GameObject.Find(_gameObjectName);
			// messages sent while these are handled wait for the next frame
			for (int n = _messages.Count; n > 0; n--)
			{
				string message = _messages.Dequeue();
				if (target != null)
				{
					deliver(target, message);
				}
			}
		}
	}

	public static void setGameObjectName(string name)
	{
		_gameObjectName = name;
	}

	internal static void send(int responseCode)
	{
		if (_messenger == null)
		{
			GameObject go = new GameObject("BillingPluginMessenger");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_messenger = go.AddComponent<Messenger>();
		}
		_messages.Enqueue(responseCode.ToString());
	}

	private static void deliver(GameObject target, string message)
	{
		foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
		{
			MethodInfo method = script.GetType().GetMethod(CALLBACK_METHOD, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null);
			if (method == null)
			{
				continue;
			}
			try
			{
				method.Invoke(script, new object[] { message });
			}
			catch (TargetInvocationException e)
			{
				StandIn.logException(e.InnerException ?? e);
			}
		}
	}
}
