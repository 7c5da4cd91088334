// The start of the program: what the Unity engine does when the game starts, and no more.
// It sets the data folder, points the game at the server (the stand-in on this machine unless
// --server names one), creates the "Entrance" scene with its Entrance behaviour, runs frames at
// the engine's fixed step and is the touch screen: it reads commands from standard input.
//
//   tap NAME            a click through UICamera on the active object called NAME
//   tap Class.method    calls that public handler of the active component of that class, as the
//                       button that the screen's layout wires to it would
//   tap Class.method N  the same on the N-th such component (from 0, in the order show lists them)
//   drag NAME [N] DX DY the finger goes down on the (N-th, from 0) active object called NAME, moves by
//                       DX, DY screen pixels in ten steps of a frame each, over what lies there,
//                       and comes up
//   type NAME TEXT      types TEXT into the active text field (UIInput) called NAME
//   open URL            the system hands the app a link to it (its URL scheme), as a message to
//                       the app's URL scheme receiver
//   wait N              runs N frames
//   show                the current scene, and for each active screen part (AbstractPrefab) or object with
//                       labels or handlers its labels' text and the public onClick... handlers
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
	// frames run before the first command: ten seconds of game time at 30 frames a second
	private const int START_FRAMES = 300;
	// a drag's steps, a frame each
	private const int DRAG_STEPS = 10;

	private static string _scene = "";

	public static int Main(string[] args)
	{
		string data = null;
		string server = null;
		for(int i = 0; i + 1 < args.Length; i++) {
			if(args[i] == "--data") data = args[++i];
			else if(args[i] == "--server") server = args[++i];
		}
		if(data == null) data = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		StandIn.sceneLoaded += (string name) => { _scene = name; Console.WriteLine("scene " + name); };
		start(data, server);

		string line;
		while((line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(new char[]{' '}, 2, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			try {
				if(words[0] == "wait" && words.Length == 2) frames(int.Parse(words[1]));
				else if(words[0] == "tap" && words.Length == 2) { if(!tap(words[1])) Console.WriteLine("nothing active called " + words[1]); frames(1); }
				else if(words[0] == "drag" && words.Length == 2) { if(!drag(words[1])) Console.WriteLine("nothing active called " + words[1].Split(' ')[0]); frames(1); }
				else if(words[0] == "type" && words.Length == 2) { string[] a = words[1].Split(new char[]{' '}, 2); if(!type(a[0], a.Length > 1 ? a[1] : "")) Console.WriteLine("no text field called " + a[0]); frames(1); }
				else if(words[0] == "open" && words.Length == 2) { StandIn.sendMessage("URLSchemeReceiver", "receiveUrl", words[1]); frames(1); }
				else if(words[0] == "show") show();
				else Console.WriteLine("commands: tap NAME | tap Class.method [N] | drag NAME [N] DX DY | type NAME TEXT | open URL | wait N | show");
			} catch(Exception e) {
				Console.WriteLine("error " + e);
			}
		}
		GameServer.stop();
		return 0;
	}

	// The engine's start: the data folder with the app's in-app bundles, the server (its stand-in
	// on a loopback port unless one is named), the Entrance scene and its first frames.
	public static void start(string data, string server)
	{
		Directory.CreateDirectory(data);
		StandIn.setDataFolder(data);
		DataBundles.writeInApp(Application.streamingAssetsPath);
		if(server == null) server = GameServer.start(0, data);
		if(!server.EndsWith("/")) server += "/";
		NetworkConfig.URL_ROOT = server;
		NetworkConfig.URL_CDN_ROOT = server;
		NetworkConfig.URL_BRIDGE_ROOT = server;
		Console.WriteLine("data " + data);
		Console.WriteLine("server " + server);
		Application.LoadLevel("Entrance");
		frames(START_FRAMES);
	}

	// Frames at the fixed step; a short real pause each lets the network answer, as it would
	// in the time a frame takes on a device.
	public static void frames(int count)
	{
		for(int i = 0; i < count; i++) {
			StandIn.runFrame();
			Thread.Sleep(1);
		}
	}

	private static IEnumerable<GameObject> active()
	{
		return StandIn.allObjects().Where(o => o != null && o.activeInHierarchy).ToList();
	}

	// false where nothing active answers to the target ("Class.method N": the N-th that does)
	public static bool tap(string target)
	{
		int skip, space = target.LastIndexOf(' ');
		if(space > 0 && int.TryParse(target.Substring(space + 1), out skip)) target = target.Substring(0, space);
		else skip = 0;
		int dot = target.LastIndexOf('.');
		if(dot > 0) {
			string cls = target.Substring(0, dot), method = target.Substring(dot + 1);
			foreach(GameObject o in active()) {
				foreach(Component c in o.GetComponents<Component>()) {
					if(c == null || c.GetType().Name != cls) continue;
					MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
					if(m == null || skip-- > 0) continue;
					m.Invoke(c, null);
					return true;
				}
			}
		} else {
			GameObject o = active().FirstOrDefault(g => g.name == target);
			if(o != null) { UICamera.tap(o); return true; }
		}
		return false;
	}

	// "NAME [N] DX DY": a drag from the N-th active object called NAME (from 0, in the order show
	// lists them) by DX, DY screen pixels; false where there is none
	public static bool drag(string args)
	{
		string[] a = args.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
		GameObject o = active().Where(g => g.name == a[0]).Skip(a.Length > 3 ? int.Parse(a[1]) : 0).FirstOrDefault();
		if(o == null) return false;
		UICamera.drag(o, new Vector2(int.Parse(a[a.Length - 2]), int.Parse(a[a.Length - 1])), DRAG_STEPS);
		return true;
	}

	// the keyboard's text into the active text field called name; false where there is none
	public static bool type(string name, string text)
	{
		GameObject o = active().FirstOrDefault(g => g.name == name && g.GetComponent<UIInput>() != null);
		if(o == null) return false;
		o.GetComponent<UIInput>().value = text;
		return true;
	}

	private static void show()
	{
		// the scene on top, also when a pushed scene (a battle) has gone back to the one below
		SceneManager scenes = SingletonBaseWithGameObject<SceneManager>.getInstanceOrNull();
		Console.WriteLine("scene " + (scenes != null && scenes.getCurSceneName() != "" ? scenes.getCurSceneName() : _scene));
		foreach(GameObject o in active()) {
			List<string> parts = new List<string>();
			foreach(Component c in o.GetComponents<Component>()) {
				UILabel label = c as UILabel;
				if(label != null && !string.IsNullOrEmpty(label.text)) parts.Add("\"" + label.text + "\"");
				if(c == null) continue;
				foreach(MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
					if(m.Name.StartsWith("onClick") && m.GetParameters().Length == 0) parts.Add(c.GetType().Name + "." + m.Name);
				}
			}
			if(parts.Count > 0 || o.GetComponents<Component>().Any(c => c is AbstractPrefab)) Console.WriteLine("  " + o.name + ": " + string.Join(" ", parts));
		}
	}
}
