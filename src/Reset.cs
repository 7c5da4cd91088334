/*
 * Restarts the game in place. It destroys every active GameObject except its own and the network
 * disposer's, waits a frame, unloads unused assets and forces garbage collection. It then resets a
 * fixed list of singletons, clears two caches and loads the Entrance scene.
 */
using UnityEngine;
using System.Collections;

public class Reset : MonoBehaviour
{
	void	Start()
	{
		StartCoroutine(resetRoutine());
	}

	private IEnumerator resetRoutine()
	{
		// FindObjectsOfType returns only active loaded objects, so inactive ones are not destroyed
		// here.
		var gos = FindObjectsOfType<GameObject>();
		if (gos != null)
		{
			var nd = SingletonBaseWithGameObject<NetworkDisposer>.getInstance();
			var ndo = nd != null ? nd.gameObject : null;

			for (int i = 0; i < gos.Length; ++i)
			{
				if (gos[i] == null) { continue; }
				// Its own GameObject must survive, because destroying the host of a coroutine
				// stops that coroutine before the reset finishes.
				if (gos[i] == this.gameObject) { continue; }
				if (gos[i] == ndo) { continue; }

				Destroy(gos[i]);
				gos[i] = null;
			}
			
			gos = null;
		}

		// Destroy takes effect at the end of the frame, so waiting a frame lets the destroyed
		// objects release their assets before the unload.
		yield return null;

		// Yielding on the unload operation waits until it completes, and only then is a full
		// garbage collection forced.
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();

		yield return null;

		SingletonBase<TutorialManager>.reset();
		SingletonBase<StoryManager>.reset();
		SingletonBaseWithGameObject<AvatarIconManager>.reset();
		SingletonBaseWithGameObject<TimeManager>.reset();
		SingletonBaseWithGameObject<ResourcesAdapter>.reset();
		SingletonBase<ClipBoardManager>.reset();
		SingletonBaseWithGameObject<SceneManager>.reset();
		SingletonBaseWithGameObject<SectionManager>.reset();
		SingletonBaseWithGameObject<OverlayManager>.reset();
		SingletonBase<ErrorManager>.reset();
		SingletonBase<ErrorController>.reset();
		SingletonBaseWithGameObject<PushNotificationManager>.reset();
		SingletonBaseWithGameObject<BillingManager>.reset();
		SingletonBaseWithGameObject<EffectManager>.reset();
		SingletonBaseWithGameObject<CameraManager>.reset();
		SingletonBaseWithGameObject<SoundManager>.reset();
		SingletonBaseWithGameObject<InputAdapter>.reset();
		SingletonBaseWithGameObject<InputReceiver>.reset();
		SingletonBase<DataManager>.reset();
		SingletonBaseWithGameObject<MasterDataManager>.reset();
		SingletonBase<ServerSaveDataManager>.reset();
		SingletonBaseWithGameObject<LocalSaveDataManager>.reset();
		SingletonBaseWithGameObject<NetworkProcessManager>.reset();
		SingletonBaseWithGameObject<ResourceManager>.reset();
		SingletonBaseWithGameObject<FileManager>.reset();
		SingletonBaseWithGameObject<UIButtonTagManager>.reset();
		SingletonBaseWithGameObject<NewTutorialManager>.reset();
		SingletonBaseWithGameObject<URLSchemeManager>.reset();

		ResourceManagerExtension.clearHandle();
		RankingGrade.clearCache();

		yield return null;

		// Every other object has been destroyed and the singletons reset, so the Entrance scene
		// starts from a fresh state.
		Application.LoadLevel("Entrance");
	}

}
