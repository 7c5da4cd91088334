/*
 * Boot scene script. Start sets the frame rate, lowers background loading priority and keeps the
 * screen awake. It then starts a coroutine that steps through manager creation, asks
 * SectionManager to move to the Title scene, and destroys the camera used to clear VRAM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/**
 * Entranceシーン用スクリプト.
 * Entrance中に使う初期化を書く.
 */
public class Entrance : MonoBehaviour {
	//=========================================================================
	// define
	//=========================================================================
	//=========================================================================
	// var
	//=========================================================================
	//=========================================================================
	// inspector
	//=========================================================================
	/// VRAMクリアー用カメラ
	[SerializeField]
	private Camera _vRamClearCam;
	//=========================================================================
	// property
	//=========================================================================
	//=========================================================================
	// function
	//=========================================================================
	/**
	 * @brief スタート時処理.
	 */
	private void Start()
	{

		//フレームレート30を設定(フレームレート60だと、オートミッションの処理がおかしくなる)
		Application.targetFrameRate = 30;

		// Low priority keeps asynchronous background loading from competing with the main thread.
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Initialization runs as a coroutine so that manager setup can span several frames.
		StartCoroutine(init());
	}
	
	/**
	 * 初期化処理.
	 */
	private IEnumerator init()
	{
		// Driving the enumerator by hand and yielding each Current makes this coroutine wait on
		// everything the manager setup yields, as if it were nested.
		var initItr = BootApplicationUtils.instantiateManagers();
		//マネージャの初期化を待つ.
		while(initItr.MoveNext()) yield return initItr.Current;

		//Firstに飛ばす.
		SectionManager secMgr = SingletonBaseWithGameObject<SectionManager>.getInstance();
		SectionManager.SectionParam param = new SectionManager.SectionParam();
		param.nextSceneName = "Title";
		// The scene move is only requested here. The VRAM clear camera is removed afterwards, once
		// the managers exist.
		secMgr.moveSection(param);

		//VRAMクリアー用のカメラを削除する.
		if(_vRamClearCam != null) {
			// Destroying the GameObject removes the camera, and clearing the field lets the null
			// check skip it on any later pass.
			Destroy(_vRamClearCam.gameObject);
			_vRamClearCam = null;
		}
	}
}
