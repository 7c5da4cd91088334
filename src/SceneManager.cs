using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the stack of loaded scenes. A scene is loaded by name next to the ones already there;
/// its root object carries the scene's AbstractSceneRoot, which is told when the scene starts,
/// ends, gets another scene pushed on top of it or becomes the top again.
/// </summary>
public class SceneManager : SingletonBaseWithGameObject<SceneManager> {
	//==========================================================================
	// handle
	//============================================================
	private class Handle : IHandle {
		public string name = string.Empty;
		public GameObject obj = null;
		public AbstractSceneRoot root = null;
	}

	//==========================================================================
	// private members
	//============================================================
	private List<Handle> _scenes = new List<Handle>();

	//==========================================================================
	// public methods
	//============================================================
	// シーンの非同期ロード
	public IHandle loadAsync(string sceneName, Action<GameObject> onLoaded) {
		// The handle is returned at once. Its obj and root stay null until the load coroutine
		// finishes, so a handle pushed before onLoaded sits on the stack with a null root and gets
		// no notifications.
		var hdl = new Handle();
		hdl.name = sceneName;
		StartCoroutine(loadRoutine(hdl, onLoaded));
		return hdl;
	}

	// ロードしたシーンを現在のシーンにする
	public void push(IHandle hdl) {
		// The scene being covered is told before the new one is added on top.
		var cur = getCurScene();
		if (cur != null && cur.root != null) {
			cur.root.onScenePush();
		}
		_scenes.Add(hdl as Handle);
	}

	// 上のシーンを破棄した後、現在のシーンに戻ったことを伝える
	public void pop() {
		// Nothing is removed here. Call unloadCurScene first, then pop, so that onScenePop reaches
		// the scene now on top.
		var cur = getCurScene();
		if (cur != null && cur.root != null) {
			cur.root.onScenePop();
		}
	}

	public void startCurScene(AbstractSceneParam param) {
		var cur = getCurScene();
		if (cur != null && cur.root != null) {
			cur.root.onSceneStart(param);
		}
	}

	public string getCurSceneName() {
		var cur = getCurScene();
		return cur != null ? cur.name : string.Empty;
	}

	// 現在のシーンを止める(シーンが切り替わるまで)
	public void pause() {
		var cur = getCurScene();
		if (cur != null && cur.root != null) {
			// Only the root component is disabled. Nothing in this class enables it again.
			cur.root.enabled = false;
		}
	}

	public void endCurScene() {
		var cur = getCurScene();
		if (cur != null && cur.root != null) {
			cur.root.onSceneEnd();
		}
	}

	public void unloadCurScene() {
		var cur = getCurScene();
		if (cur == null) {
			return;
		}
		// The handle is removed before unloading, so afterwards the current scene is the one
		// below.
		_scenes.RemoveAt(_scenes.Count - 1);
		unload(cur);
	}

	// 上のシーンから順に終了
	public void endAllScenes() {
		// Scenes are ended top down, in the same order they are unloaded.
		for (int i = _scenes.Count - 1; i >= 0; --i) {
			if (_scenes[i].root != null) {
				_scenes[i].root.onSceneEnd();
			}
		}
	}

	public void unloadAllScenes() {
		for (int i = _scenes.Count - 1; i >= 0; --i) {
			unload(_scenes[i]);
		}
		_scenes.Clear();
	}

	//==========================================================================
	// private methods
	//============================================================
	private Handle getCurScene() {
		return _scenes.Count > 0 ? _scenes[_scenes.Count - 1] : null;
	}

	private IEnumerator loadRoutine(Handle hdl, Action<GameObject> onLoaded) {
		// An additive load keeps the scenes that are already loaded.
		yield return Application.LoadLevelAdditiveAsync(hdl.name);

		// シーンのルートはシーン名のルートオブジェクト
		hdl.obj = GameObject.Find("/" + hdl.name);
		Sys.assert(hdl.obj != null, "scene root is not found. scene : " + hdl.name);
		// A root object with no AbstractSceneRoot gives a null root. Notifications to that scene
		// are then skipped.
		hdl.root = hdl.obj.GetComponent<AbstractSceneRoot>();

		if (onLoaded != null) {
			onLoaded(hdl.obj);
		}
	}

	private void unload(Handle hdl) {
		if (hdl.obj != null) {
			Destroy(hdl.obj);
		}
		hdl.obj = null;
		hdl.root = null;
	}
}
