/*
 * Plays sound through a native library called over P/Invoke. Sound data is either copied into
 * unmanaged memory or opened as a stream and registered as a bank, and playing a bank creates a
 * sound instance tracked by a SoundHandle. Packs loaded through ResourceManager are reference
 * counted: each sound file in a pack becomes a bank, and the pack itself is released once its
 * banks exist. BGM keeps a stack of saved tracks and offsets, so push and pop cross-fade between
 * tracks and resume where they left off. Awake initializes the native system, Update drops handles
 * of finished sounds, and OnDestroy frees every bank before releasing the system.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class SoundManager : SingletonBaseWithGameObject<SoundManager>
{
	private const float MASTER_VOLUME = 1f;
	/// <summary>
	/// Fade length used when BGM starts, stops or swaps. pushBGM also adds it to the saved resume
	/// point.
	/// </summary>
	private const int CROSS_FADE_MSEC = 500;
	/// <summary>
	/// Fade-in used when the application returns from pause.
	/// </summary>
	private const int RESUME_FADE_MSEC = 500;

	/// <summary>
	/// State of one pack. packHdl is non-null while the pack is loading or registering. bankHdls
	/// maps each source path in the pack to its bank handle once registration ends. refCnt counts
	/// loadAndRegisterPack calls not yet matched by unregisterPack.
	/// </summary>
	private class PackHdls
	{
		public IHandle packHdl { get; set; }
		public Hashtable bankHdls { get; set; }
		public int refCnt { get; set; }
	}
	
	
	/// <summary>
	/// Saved BGM path and playback offset in milliseconds, which popBGM uses to restart that track
	/// from the offset.
	/// </summary>
	private class PauseData
	{
		private int _elMSec;
		private string _path = string.Empty;
		
		
		public PauseData(string soundPath, int elapsedMSec)
		{
			_path = soundPath;
			_elMSec = elapsedMSec;
		}

		public string path
		{
			get
			{
				return _path;
			}
		}
		public int elMSec
		{
			get
			{
				return _elMSec;
			}
		}
	}
	
	/// <summary>
	/// Native bank id plus, for in-memory banks, the unmanaged buffer holding the data. key is the
	/// name the bank is registered under in _bankHdls, and a bank id of zero marks a bank that is
	/// invalid or already removed.
	/// </summary>
	private class BankHandle : IHandle
	{
		public const int INVALID_BANK_ID = 0;
		private int _bankId = 0;
		private bool _isStream = false;
		private string _key = string.Empty;
		private IntPtr _bin = IntPtr.Zero;

		
		public string key
		{
			get { return _key; }
		}
		public IntPtr bin
		{
			get { return _bin; }
			set { _bin = value; }
		}
		public int bankId
		{
			get { return _bankId; }
			set { _bankId = value; }
		}
		public bool isStream
		{
			get { return _isStream; }
		}
		
		public void initAsStream(string registerKey, int id)
		{
			_key = registerKey;
			_bankId = id;
			_isStream = true;
		}
		/// <summary>
		/// bin is freed by the private unregisterBank after the native bank has been removed.
		/// </summary>
		public void initAsOnmemory(string registerKey, int id, IntPtr bin)
		{
			_key = registerKey;
			_bankId = id;
			_bin = bin;
			_isStream = false;
		}
	}

	/// <summary>
	/// Identifies one playing instance. Its key joins bank id and sound id, so bank 4 and sound 12
	/// give "4_12", and that key indexes _sndHdls.
	/// </summary>
	private class SoundHandle : IHandle
	{
		public const int INVALID_SOUND_ID = 0;
		private int _bankId = 0;
		private int _soundId = 0;
		
		
		public SoundHandle(int bankId, int id)
		{
			_bankId = bankId;
			_soundId = id;
		}

		public string key
		{
			get
			{
				return string.Empty + _bankId + "_" + _soundId;
			}
		}
		public int soundId
		{
			get
			{
				return _soundId;
			}
		}
	}
	
	/// <summary>
	/// Return codes of the native calls. play and init treat anything other than SUCCEEDED as
	/// failure.
	/// </summary>
	private enum API_RESULT
	{
		FAILED = -1,
		FAILED_INVALID_ARGS = -101,

		SUCCEEDED = 0
	}
	
	/// <summary>
	/// Native entry points. The code treats a zero id from the AddStream* and CreateSound calls as
	/// failure, and a nonzero result from the Is* calls as true.
	/// </summary>
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_Initialize(string config);
	[DllImport("sdlib_android")]
	private static extern void SdSoundSystem_Release();
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_IsInitialized();
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_Suspend();
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_Resume();
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_ResumeFadeIn(int transTimeMSec);

	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_AddData(IntPtr akbBin);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_AddStreamDataFromPath(string akbFilePath);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_AddStreamDataFromFile(string akbFilePath);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_RemoveData(int bankId);
	
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_CreateSound(int bankId, int soundIndex);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_SoundCtrl_Start(int soundId, int offsetTimeMSec);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_SoundCtrl_StartFadeIn(int soundId, int transTimeMSec, float initVolume, float targetVolume, int offsetTimeMSec);
	[DllImport("sdlib_android")]
	private static extern void SdSoundSystem_SoundCtrl_Stop(int soundId, int transTimeMSec);
	[DllImport("sdlib_android")]
	private static extern void SdSoundSystem_StopAllSounds(int transTimeMSec);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_SoundCtrl_IsExist(int soundId);
	[DllImport("sdlib_android")]
	private static extern void SdSoundSystem_SoundCtrl_SetPause(int soundId, int pauseOn, int transTimeMSec);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_SoundCtrl_IsPaused(int soundId);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_SetMasterVolume(float volume, int transTimeMSec);
	[DllImport("sdlib_android")]
	private static extern void SdSoundSystem_SoundCtrl_SetVolume(int soundId, float volume, int transTimeMSec);
	[DllImport("sdlib_android")]
	private static extern float SdSoundSystem_SoundCtrl_GetVolume(int soundId);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_SoundCtrl_IsLoop(int soundId);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_SoundCtrl_GetElapsedPlaybackTime(int soundId);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_SetAssetManagerFromJava(System.IntPtr assetMgr);

	/// <summary>
	/// Category volumes passed to sounds as they start. Only setBGMVol also changes a sound that is
	/// already playing.
	/// </summary>
	private float _volumeSE = 0.5f;
	private float _volumeVo = 0.5f;
	private float _volumeBGM = 0.5f;
	
	public float volumeSE
	{
		get
		{
			return _volumeSE;
		}
	}
	public float volumeVo
	{
		get
		{
			return _volumeVo;
		}
	}
	public float volumeBGM
	{
		get
		{
			return _volumeBGM;
		}
	}
	
	/// <summary>
	/// The current BGM sound handle, or null when none plays. The path it was started from is
	/// compared by file name in isSameCurBGM.
	/// </summary>
	private IHandle _curBgmHdl = null;
	private string _curBgmPath = string.Empty;
	private Stack<PauseData> _bgmStack = null;
	
	
	/// <summary>
	/// _packHdls maps each referenced pack path to its PackHdls, and _packPaths maps every sound
	/// path inside a registered pack to its pack path. _delPackHdls holds packs that were
	/// unregistered while their registration was unfinished. _seHdls lists SE handles for
	/// stopAllSE, and _voiceHdls caches voice banks by path.
	/// </summary>
	private Hashtable _packHdls = null;
	private Hashtable _packPaths = null;
	private Hashtable _delPackHdls = null;
	private List<IHandle> _seHdls = null;
	private Hashtable _voiceHdls = null;
	
	/// <summary>
	/// _bankHdls maps each registration key to its BankHandle, so registering a key twice returns
	/// the existing bank. _sndHdls maps SoundHandle keys to live sounds and is pruned every Update.
	/// </summary>
	private Hashtable _bankHdls = new Hashtable();
	private Hashtable _sndHdls = new Hashtable();

	
	
	public SoundManager()
	{
		_curBgmPath = string.Empty;
		_bgmStack = new Stack<PauseData>();
		
		_packHdls = new Hashtable();
		_packPaths = new Hashtable();
		_delPackHdls = new Hashtable();
		_seHdls = new List<IHandle>();
		_voiceHdls = new Hashtable();
	}

	
	/**
	 * 指定パックのサウンドを読み込んで登録する.
	 * @param packPath パス.前方一致Distinct
	 * @param onLoaded 読み込み終了後に呼ばれる.引数boolは読み込みに成功したか
	 * @param getProgress 読み込み間隔で呼ばれる
	 * @param importance リソース管理の削除判定に使われるリソースの重要度
	 * @param priority ダウンロード優先度.すでにダウンロード中であれば再設定しない.
	 */
	public void loadAndRegisterPack(string packPath, int sliceCount, System.Action<bool> onLoaded = null, 
	                                System.Action<float> getProgress = null,
	                                ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT,
	                                NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0)
    {
        ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();

		PackHdls ph = null;

		System.Action<bool> end = (bool succeed) =>
		{
			if (onLoaded != null)
			{
				onLoaded(succeed);
			}
		};
		
		// A pack waits in _delPackHdls only while its registration has not finished. Moving it
		// back here revives it and makes the waiting unregisterPackRoutine exit without freeing
		// anything.
		if (_delPackHdls.ContainsKey(packPath))
		{
			ph = _delPackHdls[packPath] as PackHdls;
			_packHdls.Add(packPath, ph);
			_delPackHdls.Remove(packPath);
		}
		else if (_packHdls.ContainsKey(packPath))
		{
			ph = _packHdls[packPath] as PackHdls;
		}
		
		// The pack is already loaded or loading, so only the count grows. onLoaded reports success
		// at once, even if registration is still running.
		if (ph != null)
		{
			ph.refCnt++;
			
			end(true);
			return;
		}

		
		ph = new PackHdls();
		// Called when the load ends, whether or not it succeeded.
		ph.packHdl = resMgr.loadPackAsync<TextAsset>(packPath, sliceCount, () =>
		{
			/*
			 * 本メソッドは通信エラーや読み込みに失敗した場合でも呼ばれる。
			 */
			if (!_packHdls.ContainsKey(packPath))
			{
				// The pack was unregistered while loading. An empty bankHdls lets the waiting
				// unregisterPackRoutine finish with nothing to free, and the pack is released
				// without registering banks.
				if (_delPackHdls.ContainsKey(packPath))
				{
					ph.bankHdls = new Hashtable();
					resMgr.unloadPack(ph.packHdl);
					ph.packHdl = null;
				}
				end(false);
				return;
			}
			// On failure the entry and its count are dropped, so a later call starts a fresh load.
			if (resMgr.isFailed(ph.packHdl))
			{
				_packHdls.Remove(packPath);
				end(false);
				return;
			}

			Hashtable sounds = resMgr.getPackResources(ph.packHdl);
			StartCoroutine(registerPackRoutine(packPath, ph, sounds, end, getProgress));
			
		}, importance, priority);

		// The count starts at 1 for this caller, and the entry is what the callback above looks up
		// by packPath.
		ph.refCnt++;
		_packHdls.Add(packPath, ph);
    }
	/// <summary>
	/// Registers each TextAsset of the pack as an in-memory bank, one per frame, then stores the
	/// bank map, clears packHdl and releases the pack from ResourceManager. If the pack was
	/// unregistered before this started, no banks are registered and onLoaded gets false.
	/// </summary>
	private IEnumerator registerPackRoutine(string packPath, PackHdls packHdls, Hashtable sounds, 
	                                        Action<bool> onLoaded, Action<float> getProgress = null)
	{
		/*
		 * 本体の読み込み終了後に実行される.
		 * unregister済みであれば、登録は行わない.
		 * 終了したら終了コールバック呼び出し.
		 */
		Sys.assert(sounds != null, "sound pack data is null. path : " + packPath);
		
		//後のサウンドの停止処理に使うので保持しておく
		Hashtable hdls = new Hashtable();
		
		bool result = (_packHdls.ContainsKey(packPath));
		
		if (result)
		{
			int i = 0;
			int l = sounds.Count;
			foreach (DictionaryEntry de in sounds)
			{
				string path = de.Key as string;
				TextAsset sound = de.Value as TextAsset;
				
				if (sound == null)
				{
					continue;
				}

				//データ毎にバンクの登録を行い、該当ハンドルを設定する
				IHandle h = registerBank(path, sound.bytes);
				hdls.Add(path, h);
				
				// A source path can belong to only one registered pack, since Hashtable.Add throws
				// on a duplicate key.
				_packPaths.Add(path, packPath);

				yield return null;
				
				if (getProgress != null)
				{
					// With 4 sounds the callback sees 0.25, 0.5, 0.75 and 1. Null assets are
					// skipped without advancing i, so with one of the 4 null the last value is
					// 0.75.
					getProgress((i + 1f) /l);
				}
				i++;
			}
		}
		
		//解放処理
		IHandle pHdl = packHdls.packHdl;
		// A non-null bankHdls lets a pending unregisterPackRoutine go on. A null packHdl is what
		// isLoadedPack reads as loaded.
		packHdls.bankHdls = hdls;
		packHdls.packHdl = null;
		
		ResourceManager resMgr = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		resMgr.unloadPack(pHdl);
		
		//コールバック
		onLoaded(result);
	}

	/**
	 * バンドル化していない音声ファイルをWWWで読み込み、バンクを生成する。
	 */
	public void loadAndRegisterBankByWWW(string path, Action<IHandle> onEnd)
	{
		StartCoroutine(loadAndRegisterBankByWWWRoutine(path, onEnd));
	}
	/// <summary>
	/// Registers the downloaded bytes with the URL as key. On a WWW error it reports
	/// SYS_LOAD_FAILED and passes null instead. In both cases the WWW is disposed before onEnd
	/// runs.
	/// </summary>
	private IEnumerator loadAndRegisterBankByWWWRoutine(string path, Action<IHandle> onEnd)
	{
		string p = path;
		WWW se = new WWW(p);

		yield return se;

		Action<IHandle> end = (IHandle hdl) =>
		{
			se.Dispose();
			
			onEnd(hdl);
		};

		if (!string.IsNullOrEmpty(se.error))
		{
			ErrorManager errMgr = SingletonBase<ErrorManager>.getInstance();
			errMgr.error(ErrorManager.ERROR.SYS_LOAD_FAILED);
			
			end(null);
			yield break;
		}
		
		IHandle h = registerBank(path, se.bytes);
		
		end(h);
	}
	
	
	/// <summary>
	/// True only when the pack is referenced and registerPackRoutine has finished, which it signals
	/// by clearing packHdl.
	/// </summary>
	public bool isLoadedPack(string packPath)
	{
		if (!_packHdls.ContainsKey(packPath))
		{
			return false;
		}
		
		var ph = _packHdls[packPath] as PackHdls;
		if (ph == null || ph.packHdl != null)
		{
			return false;
		}
		
		return true;
	}

	/**
	* 指定パックの登録を解除する.
	* @param packPath パス.前方一致Distinct
	*/
	public void unregisterPack(string packPath)
	{
		if (!_packHdls.ContainsKey(packPath))
		{
			return;
		}
		
		PackHdls ph = _packHdls[packPath] as PackHdls;
		
		if (ph == null)
		{
			return;
		}
		
		ph.refCnt--;
		if (ph.refCnt > 0)
		{
			return;
		}
		else if (ph.refCnt < 0)
		{
			ph.refCnt = 0;
		}
		
		_delPackHdls.Add(packPath, ph);
		_packHdls.Remove(packPath);
		StartCoroutine(unregisterPackRoutine(packPath));
	}
	/// <summary>
	/// Waits frame by frame until bankHdls is set, then frees every bank and its _packPaths entry.
	/// Because StartCoroutine runs up to the first yield, a fully registered pack is freed within
	/// unregisterPack itself.
	/// </summary>
	private IEnumerator unregisterPackRoutine(string packPath)
	{
		Hashtable bHdls = null;
		while (true)
		{
			if (!_delPackHdls.ContainsKey(packPath))
			{
				//ロード中に再登録された場合は既に存在しない
				yield break;
			}
			
			var hdls = _delPackHdls[packPath] as PackHdls;
			bHdls = hdls.bankHdls;
			
			if (bHdls != null)
			{
				break;
			}
			yield return null;
		}

		Sys.assert(bHdls != null, "bank handles is null. loading pack is unregistered. path : " + packPath);
		
		foreach (DictionaryEntry de in bHdls)
		{
			unregisterBank(de.Value as IHandle);
			_packPaths.Remove(de.Key);
		}
		
		_delPackHdls.Remove(packPath);
	}

	/**
	 * 指定パスのSEを、登録済みパックから再生する
	 */
	public IHandle playSEInPack(string srcPath)
	{
		IHandle hdl = null;
		if (!_packPaths.ContainsKey(srcPath))
		{
			return null;
		}
		
		var packPath = _packPaths[srcPath];
		var ph = _packHdls[packPath] as PackHdls;
		Sys.assert(ph != null, "pack handle is null. pack path : " + packPath + " src path : " + srcPath);

		var bankHdls = ph.bankHdls;
		if (bankHdls == null)
		{
			return null;
		}
		if (!bankHdls.ContainsKey(srcPath))
		{
			return null;
		}
		hdl = bankHdls[srcPath] as IHandle;

		IHandle sndHdl = play(hdl, 1f * _volumeSE);
		_seHdls.Add(sndHdl);
		return sndHdl;
	}
	/**
	 * 登録済みのサウンドからSEを再生する.
	 */
	public IHandle playRegisteredSE(string path)
	{
		IHandle sndHdl = play(path, 1f * _volumeSE);
		if (sndHdl != null)
		{
			_seHdls.Add(sndHdl);
		}
		return sndHdl;
	}
	/**
	 * 全てのSEを停止する
	 */
	public void stopAllSE()
	{
		foreach (var h in _seHdls)
		{
			if (isExist(h))
			{
				stop(h);
			}
		}
		_seHdls.Clear();
	}

	
	/*
	 * ファイルからバンクをブロッキングで登録して再生する。
	 * 登録したバンクはキャッシュし、cleanAllVoiceで解放する。
	 */
	public IHandle playVoice(string path)
	{
		
		IHandle bankHdl;
		if (_voiceHdls.ContainsKey(path))
		{
			bankHdl = _voiceHdls[path] as IHandle;
		}
		else
		{
			bankHdl = registerBankBlocking(path);
			
			if (bankHdl == null)
			{
				return null;
			}

			_voiceHdls.Add(path, bankHdl);
		}
		
		IHandle sndHdl = play(bankHdl, 1f * _volumeVo);
		return sndHdl;
	}
	
	public void cleanAllVoice()
	{
		/*
		 * voiceのバンクはresource managerの管理外のため、明示的に解放する。
		 */
		foreach (DictionaryEntry de in _voiceHdls)
		{
			var hdl = de.Value as IHandle;
			// Also removes the bank from _bankHdls, so a later playVoice reads the file again.
			unregisterBank(hdl);
		}
		
		_voiceHdls.Clear();
	}
	
	
	/// <summary>
	/// Compares file names without extension, so a/bgm01.akb and b/bgm01.ogg count as the same
	/// track. With no current BGM the current name is empty.
	/// </summary>
	public bool isSameCurBGM(string bgmName)
	{
		var curName = Path.GetFileNameWithoutExtension(_curBgmPath);

		return curName.Equals(bgmName);
	}
	
	/// <summary>
	/// Saves the current track and its position on the stack, then cross-fades to path. The saved
	/// offset is elapsed time plus 500 ms, so 12000 ms is stored as 12500. With reset set, the old
	/// track stops without a fade and path starts even if it is the same track.
	/// </summary>
	public void pushBGM(string path, bool reset = false)
	{
		if (_curBgmHdl != null)
		{
			int elapsedMSec = getElapsedTime(_curBgmHdl);
			
			//今の曲が再開された場合に、フェードアウト分を考慮して
			//再開点は500ms後にセットする。
			PauseData bgmPause = new PauseData(_curBgmPath, elapsedMSec + CROSS_FADE_MSEC);
			_bgmStack.Push(bgmPause);

			int transMSec = 0;
			if (!reset)
			{
				var name = Path.GetFileNameWithoutExtension(path);

				// The entry is already pushed, so a later popBGM returns to this same track and
				// only releases its pause.
				if (isSameCurBGM(name))
				{
					//同じ曲が再生される場合は、再生操作を行わない
					if (isPausedCurrentBGM())
					{
						releasePauseCurrentBGM();
					}
					return;
				}
				
				transMSec = CROSS_FADE_MSEC;
			}
			
			stop(_curBgmHdl, transMSec);
		}
		
		// With no current BGM nothing is pushed, and the track simply starts.
		_curBgmHdl = playBGM(path); 
		_curBgmPath = path;
	}
	/**
	 * スタックへのpushは行われず、トップでの置き変えを実行する
	 */
	public void replaceBGM(string path, bool reset = false)
	{
		if (!reset)
		{
			var name = Path.GetFileNameWithoutExtension(path);
			
			if (isSameCurBGM(name))
			{
				//同じ曲が再生される場合は、再生操作を行わない
				if (isPausedCurrentBGM())
				{
					releasePauseCurrentBGM();
				}
				return;
			}
		}
		
		stop(_curBgmHdl, CROSS_FADE_MSEC);
		_curBgmHdl = playBGM(path); 
		_curBgmPath = path;        
	}

	
	/// <summary>
	/// Restores the last pushed track at its saved offset with a cross-fade, or fades out to
	/// silence when the stack is empty. Does nothing when no BGM is current.
	/// </summary>
	public void popBGM()
	{
		if (_curBgmHdl == null)
		{
			return;
		}
		
		if (_bgmStack.Count > 0)
		{
			var bgmPause = _bgmStack.Pop();
			
			//もし再開する曲が同じ場合、ポーズを解除するだけにする。
			var name = Path.GetFileNameWithoutExtension(bgmPause.path);

			// The popped entry names the current track, so it is discarded and playback only
			// resumes if paused.
			if (isSameCurBGM(name))
			{
				if (isPausedCurrentBGM())
				{
					releasePauseCurrentBGM();
				}
				return;
			}

			stop(_curBgmHdl, CROSS_FADE_MSEC);
			 
			_curBgmHdl = playBGM(bgmPause.path, bgmPause.elMSec);
			_curBgmPath = bgmPause.path;
		}
		else
		{
			stop(_curBgmHdl, CROSS_FADE_MSEC);
			
			_curBgmHdl = null;
			_curBgmPath = string.Empty;
		}
	}

	/// <summary>
	/// Affects only SEs started afterwards.
	/// </summary>
	public void setSEVol(float vol)
	{
		_volumeSE = vol;
	}
	public void setVoiceVol(float vol)
	{
		_volumeVo = vol;
	}
	/// <summary>
	/// Also sets the current BGM's volume at once, with no fade. setVolume ignores a null handle.
	/// </summary>
	public void setBGMVol(float vol)
	{
		_volumeBGM = vol;
		setVolume(_curBgmHdl, 1f * vol);
	}
	
	public void pauseCurrentBGM()
	{
		if (_curBgmHdl == null){
			return;
		}

		pause(_curBgmHdl);
	}
	
	public void releasePauseCurrentBGM()
	{
		if (_curBgmHdl == null){
			return;
		}

		releasePause(_curBgmHdl);
	}
	
	public bool isPausedCurrentBGM()
	{
		if (_curBgmHdl == null){
			return false;
		}
		
		return isPaused(_curBgmHdl);
	}
	
	/// <summary>
	/// The stack is kept, but popBGM does nothing until another track is pushed, because the
	/// current handle is now null.
	/// </summary>
	public void stopCurrentBGM()
	{
		stop(_curBgmHdl, CROSS_FADE_MSEC);
		
		_curBgmHdl = null;
		_curBgmPath = string.Empty;
	}
	
	/**
	 * シーンを跨いでいるためインスタンスを開放出来ないサウンドの解放.
	 */
	public void stopAllSound(string[] ignoreBankKeys)
	{
		stopCurrentBGM();
		
		stopAllSE();
		
		cleanAllVoice();
		
		stopAll();
		
		unregisterBankAll(ignoreBankKeys);
		
		_bgmStack.Clear();
		_packHdls.Clear();
		_packPaths.Clear();
		_delPackHdls.Clear();
	}
	
	
	/// <summary>
	/// When key is already registered, returns the existing bank and ignores file. Otherwise it
	/// copies the bytes into an unmanaged buffer that stays allocated until the bank is
	/// unregistered.
	/// </summary>
	public IHandle registerBank(string key, byte[] file)
	{
		Sys.assert(!string.IsNullOrEmpty(key), "register sound key is null or empty.");
		Sys.assert(file != null, "register sound file is null. key : " + key);
		if (_bankHdls.ContainsKey(key))
		{
			return _bankHdls[key] as IHandle;
		}
		
		/*
		 * データをネイティブメモリにコピーして登録し、バンク毎にハンドルを生成して返す。
		 * 確保したメモリはunregisterBankで解放する。
		 */
		
		BankHandle bh = new BankHandle();
		
		byte[] data = file;
		IntPtr bin = Marshal.AllocHGlobal(data.Length);
		Marshal.Copy(data, 0, bin, data.Length);
		
		int bankId = SdSoundSystem_AddData(bin);
		
		bh.initAsOnmemory(key, bankId, bin);
		_bankHdls.Add(key, bh);
		
		return bh;
	}
	
	/// <summary>
	/// Registers a streamed bank keyed by the full path. A path under StreamingAssets is passed
	/// relative to it, so &lt;streamingAssetsPath&gt;/bgm/a.akb becomes bgm/a.akb. Returns null
	/// when the native id is 0.
	/// </summary>
	public IHandle registerStreamBank(string fPath)
	{
		if (_bankHdls.ContainsKey(fPath))
		{
			return _bankHdls[fPath] as IHandle;
		}
		
		bool isStreamAsset = fPath.StartsWith(Application.streamingAssetsPath);
		
		int id = 0;
		string fileName;
		if (isStreamAsset)
		{
			//StreamingAssets下の場合、StreamingAssetsからの相対パスで登録する
			fileName = fPath.Replace(Application.streamingAssetsPath + "/", string.Empty);
			id = SdSoundSystem_AddStreamDataFromPath(fileName);
		}
		else
		{
			id = SdSoundSystem_AddStreamDataFromFile(fPath);
		}

		if (id == 0)
		{
			return null;
		}
		
		BankHandle bh = new BankHandle();
		bh.initAsStream(fPath, id);
		
		_bankHdls.Add(fPath, bh);

		return bh;
	}

	/// <summary>
	/// Reads the whole file on the calling thread and registers it with the file path as key.
	/// </summary>
	private IHandle registerBankBlocking(string path)
	{
		IHandle bankHdl = null;

		using(FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			byte[] bytes = new byte[fs.Length];

			fs.Read(bytes, 0, bytes.Length);

			bankHdl = registerBank(path, bytes);
		}

		return bankHdl;
	}

	/// <summary>
	/// Each path is registered as a stream bank once and then reused. The track fades in over 500
	/// ms from offsetMSec at the BGM volume and yields null if no sound starts.
	/// </summary>
	private IHandle playBGM(string path, int offsetMSec = 0)
	{
		IHandle bankHdl = registerStreamBank(path);
		IHandle sndHdl = play(bankHdl, 1f * _volumeBGM, CROSS_FADE_MSEC, offsetMSec);
		return sndHdl;
	}

	/// <summary>
	/// Suspends the whole native system when the app is paused, and resumes it with a 500 ms
	/// fade-in when it returns.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			pauseAll();
		}
		else
		{
			releasePauseAll(RESUME_FADE_MSEC);
		}
	}

	/// <summary>
	/// The handle must be a BankHandle; the bank is freed and its key removed from _bankHdls.
	/// </summary>
	public void unregisterBank(IHandle bankHandle)
	{
		if (bankHandle == null){
			return;
		}

		BankHandle bh = toBankHdl(bankHandle);
		unregisterBank(bh);
		
		_bankHdls.Remove(bh.key);
	}

	/// <summary>
	/// Stops all sounds, frees every bank whose key is not in ignoreKeys and rebuilds _bankHdls
	/// from the kept ones. A duplicate in ignoreKeys makes Hashtable.Add throw.
	/// </summary>
	public void unregisterBankAll(string[] ignoreKeys = null)
	{
		stopAll();

		Hashtable ignores = new Hashtable();
		if (ignoreKeys != null)
		{
			foreach(string k in ignoreKeys)
			{
				ignores.Add(k, null);
			}
		}
		
		Hashtable newHdls = new Hashtable();
		
		foreach (DictionaryEntry de in _bankHdls)
		{
			string key = de.Key as string;
			BankHandle bHdl = de.Value as BankHandle;
			
			if (ignores.ContainsKey(key))
			{
				newHdls.Add(key, bHdl);
				continue;
			}
			
			unregisterBank(bHdl);
		}
		
		_bankHdls = newHdls;
	}

	/// <summary>
	/// Returns null when no bank is registered under fPath.
	/// </summary>
	public IHandle play(string fPath, float volume, int transMSec = 0, int offsetMSec = 0)
	{
		if (_bankHdls.ContainsKey(fPath))
		{
			IHandle hdl = _bankHdls[fPath] as IHandle;
			return play(hdl, volume, transMSec, offsetMSec);
		}
		
		return null;
	}

	/// <summary>
	/// Creates a native sound from entry 0 of the bank and fades it in from 0 to volume over
	/// transMSec, starting offsetMSec into it. Returns null if creation or start fails.
	/// </summary>
	public IHandle play(IHandle bankHandle, float volume, int transMSec = 0, int offsetMSec = 0)
	{
		if (bankHandle == null){
			return null;
		}

		BankHandle bh = toBankHdl(bankHandle);

		int sndId = SdSoundSystem_CreateSound(bh.bankId, 0);

		if (sndId == 0)
		{
			return null;
		}

		int ret = SdSoundSystem_SoundCtrl_StartFadeIn(sndId, transMSec, 0f, volume, offsetMSec);
		
		if (ret != (int)API_RESULT.SUCCEEDED)
		{
			return null;
		}

		SoundHandle sh = new SoundHandle(bh.bankId, sndId);
		
		string key = sh.key;
		// Sound ids can be reused by the native side, so a stale entry under the same key is
		// replaced.
		if (_sndHdls.ContainsKey(key))
		{
			_sndHdls.Remove(key);
		}
		_sndHdls.Add(sh.key, sh);
		
		return sh;
	}

	/// <summary>
	/// Stops the sound, with the fade, if it still exists, and removes its handle from tracking
	/// either way.
	/// </summary>
	public void stop(IHandle soundHandle, int transMSec = 0)
	{
		if (soundHandle == null){
			return;
		}

		SoundHandle sh = toSoundHdl(soundHandle);
		
		if (isExist(sh))
		{
			SdSoundSystem_SoundCtrl_Stop(sh.soundId, transMSec);
		}
		
		string key = sh.key;
		if (_sndHdls.ContainsKey(key))
		{
			_sndHdls.Remove(key);
		}
	}

	
	/// <summary>
	/// Pauses at once. Null or already-paused handles are ignored, as releasePause ignores handles
	/// that are not paused.
	/// </summary>
	public void pause(IHandle soundHandle)
	{
		if (soundHandle == null || isPaused(soundHandle)){
			return;
		}

		SoundHandle sh = toSoundHdl(soundHandle);

		SdSoundSystem_SoundCtrl_SetPause(sh.soundId, 1, 0);
	}
	
	public void releasePause(IHandle soundHandle)
	{
		if (soundHandle == null || !isPaused(soundHandle)){
			return;
		}
		
		SoundHandle sh = toSoundHdl(soundHandle);
		
		SdSoundSystem_SoundCtrl_SetPause(sh.soundId, 0, 0);
	}
	
	
	/// <summary>
	/// Suspends the whole native system instead of pausing single sounds.
	/// </summary>
	public void pauseAll()
	{
		SdSoundSystem_Suspend();
	}
	public void releasePauseAll(int transMSec = 0)
	{
		SdSoundSystem_ResumeFadeIn(transMSec);
	}
	
	public void setMasterVolume(float volume)
	{
		SdSoundSystem_SetMasterVolume(volume, 0);
	}

	public void setVolume(IHandle soundHandle, float volume)
	{
		if (soundHandle == null){
			return;
		}

		SoundHandle sh = toSoundHdl(soundHandle);

		SdSoundSystem_SoundCtrl_SetVolume(sh.soundId, volume, 0);
	}

	/// <summary>
	/// A nonzero native result means the instance still exists. Update relies on this to drop
	/// finished sounds.
	/// </summary>
	public bool isExist(IHandle soundHandle)
	{
		if (soundHandle == null){
			return false;
		}

		SoundHandle sh = toSoundHdl(soundHandle);

		return (SdSoundSystem_SoundCtrl_IsExist(sh.soundId) == 0) ? false : true;
	}

	public bool isPaused(IHandle soundHandle)
	{
		if (soundHandle == null){
			return false;
		}

		SoundHandle sh = toSoundHdl(soundHandle);

		return (SdSoundSystem_SoundCtrl_IsPaused(sh.soundId) == 0) ? false : true;
	}

	public bool isLoop(IHandle soundHandle)
	{
		if (soundHandle == null){
			return false;
		}

		SoundHandle sh = toSoundHdl(soundHandle);

		return (SdSoundSystem_SoundCtrl_IsLoop(sh.soundId) == 0) ? false : true;
	}

	/// <summary>
	/// Milliseconds played so far, which pushBGM saves as the resume point. Returns 0 for a null
	/// handle.
	/// </summary>
	public int getElapsedTime(IHandle soundHandle)
	{
		if (soundHandle == null){
			return 0;
		}

		SoundHandle sh = toSoundHdl(soundHandle);

		return SdSoundSystem_SoundCtrl_GetElapsedPlaybackTime(sh.soundId);
	}


	/// <summary>
	/// Also empties _sndHdls. _seHdls and _curBgmHdl keep their stale handles.
	/// </summary>
	private void stopAll()
	{
		SdSoundSystem_StopAllSounds(0);
		_sndHdls.Clear();
	}
	
	
	/// <summary>
	/// Asserts the type and then casts with as, which returns null for any other type.
	/// </summary>
	private static BankHandle toBankHdl(IHandle h)
	{
		Sys.assert(h is BankHandle, "h is not implement BankHandle.");
		return h as BankHandle;
	}
	
	private static SoundHandle toSoundHdl(IHandle h)
	{
		Sys.assert(h is SoundHandle, "h is not implement SoundHandle.");
		return h as SoundHandle;
	}
	
	/// <summary>
	/// Sounds are stopped and banks removed while the native system still runs, and only then is it
	/// released.
	/// </summary>
	protected override void OnDestroy()
	{
		stopAll();
		unregisterBankAll();
		clear();
		
		base.OnDestroy();
	}

	/**
	 * バンクをアン登録（この場合解放の意味合い)
	 * ネイティブ側のデータを削除し、確保したメモリを解放する.
	 */
	private void unregisterBank(BankHandle hdl)
	{
		if (hdl.bankId != BankHandle.INVALID_BANK_ID)
		{
			SdSoundSystem_RemoveData(hdl.bankId);
			hdl.bankId = BankHandle.INVALID_BANK_ID;
		}
		if (hdl.bin != IntPtr.Zero)
		{
			Marshal.FreeHGlobal(hdl.bin);
			hdl.bin = IntPtr.Zero;
		}
	}
	
	
	
	
	
	private bool isInit
	{
		get
		{
			return (SdSoundSystem_IsInitialized() > 0) ? true : false;
		}
	}

	private void Awake()
	{
		init();
	}
	
	/// <summary>
	/// Returns true at once if the system is already initialized. Otherwise, after a successful
	/// initialize, it passes the current activity's Java AssetManager to the native side through
	/// its raw JNI object. Awake ignores the result.
	/// </summary>
	private bool init()
	{
		if (isInit)
		{
			return true;
		}
		
		API_RESULT ret = (API_RESULT)SdSoundSystem_Initialize(string.Empty);
		if (ret != API_RESULT.SUCCEEDED)
		{
			return false;
		}
		
		/*
		 * streamingassetからデータを読み込みstream再生するため、
		 * JavaからAssetManagerを取得しネイティブ側に渡す.
		 */
		
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject assets = activity.Call<AndroidJavaObject>("getAssets");

		SdSoundSystem_SetAssetManagerFromJava(assets.GetRawObject());
		
		return true;
	}
	
	private void clear()
	{
		if (!isInit)
		{
			return;
		}
		SdSoundSystem_Release();
	}
	
	/// <summary>
	/// Rebuilds _sndHdls every frame, keeping only sounds that still exist, so finished sounds drop
	/// out without a stop call. A new table is built because a Hashtable cannot change while it is
	/// being enumerated.
	/// </summary>
	private void Update()
	{
		/*
		 * ここで再生が終了したsndのハンドルの削除を行う
		 */
		Hashtable newHdls = new Hashtable();
		
		foreach (DictionaryEntry de in _sndHdls)
		{
			var key = de.Key;
			var hdl = de.Value as IHandle;
			
			if (isExist(hdl))
			{
				newHdls.Add(key, hdl);
			}
		}
		
		_sndHdls = newHdls;
	}
}
