using System;
using UnityEngine;

/// <summary>
/// SoundManager by the game's sound names. A SoundDef id or key names a row of the sound master
/// (MasterSoundDriver), whose file name is the sound's path: sound effects are played from their
/// registered pack (asset path = the pack's source folder + file name), BGM is saved to the device
/// and streamed from there, and voices are saved by pack and read from there.
/// </summary>
public static class SoundManagerExtension
{
	//========================================
	// 定数
	//========================================
	// テーマBGM
	private const SoundDef.BGM THEME_BGM = SoundDef.BGM.TITLE;

	// サウンドの保存先
	private static string saveDir { get { return Application.persistentDataPath + "/"; } }

	//========================================
	// SE
	//========================================
	public static IHandle playSE(this SoundManager sm, SoundDef.SE_COMMON se)			{ return sm.playSEByKey(SoundDef.getValue((int)se)); }
	/// <summary>
	/// Each overload casts its enum to int for SoundDef.getValue. The overloads differ only in enum
	/// type and all look up the key the same way.
	/// </summary>
	public static IHandle playSE(this SoundManager sm, SoundDef.SE_WORLDMAP se)			{ return sm.playSEByKey(SoundDef.getValue((int)se)); }
	public static IHandle playSE(this SoundManager sm, SoundDef.SE_DUNGEON se)			{ return sm.playSEByKey(SoundDef.getValue((int)se)); }
	public static IHandle playSE(this SoundManager sm, SoundDef.SE_DUNGEON_PLAYER se)	{ return sm.playSEByKey(SoundDef.getValue((int)se)); }
	public static IHandle playSE(this SoundManager sm, SoundDef.SE_DUNGEON_ENEMY se)	{ return sm.playSEByKey(SoundDef.getValue((int)se)); }
	public static IHandle playSE(this SoundManager sm, SoundDef.SE_BATTLE_PLAYER se)	{ return sm.playSEByKey(SoundDef.getValue((int)se)); }
	public static IHandle playSE(this SoundManager sm, SoundDef.SE_BATTLE_ENEMY se)		{ return sm.playSEByKey(SoundDef.getValue((int)se)); }

	// マスターのキー(SoundDefの値)でSEを再生. 見つからなければnull
	public static IHandle playSEByKey(this SoundManager sm, string key)
	{
		MasterSoundDriver driver = SingletonBase<DataManager>.getInstance().masterSound;
		MasterSound ms = driver.get(key);
		// Both the master row and its pack type are needed, and null is returned if either is
		// missing. The path is the pack's source folder followed directly by fName, with nothing
		// inserted between them.
		PathDef.PACK_TYPE? packType = driver.getResPackType(key);
		if (ms == null || packType == null) {
			return null;
		}
		return sm.playSEInPack(PathDef.getPackSrc(packType.Value) + ms.fName);
	}

	//========================================
	// ボイス
	//========================================
	// マスターのキーでボイスを再生
	public static IHandle playVoiceByKey(this SoundManager sm, string key)
	{
		MasterSound ms = SingletonBase<DataManager>.getInstance().masterSound.get(key);
		if (ms == null) {
			return null;
		}
		return sm.playVoiceByName(ms.fName);
	}

	// 保存済みのボイスを再生(名前は "パック/ファイル")
	public static IHandle playVoiceByName(this SoundManager sm, string name)
	{
		// For example, name "p1/v001" resolves to persistentDataPath + "/" + the voice pack source
		// + "p1/v001.bin".
		return sm.playVoice(saveDir + PathDef.getPackSrc(PathDef.PACK_TYPE.VOICE) + name + ".bin");
	}

	public static bool isSavedVoicePack(this SoundManager sm, string packKey)
	{
		return SingletonBaseWithGameObject<ResourceManager>.getInstance().isExistsSave(saveDir, PathDef.PACK_TYPE.VOICE, packKey);
	}

	// ボイスパックをダウンロードして保存
	public static void loadAndSaveVoicePack(
		this SoundManager sm,
		string packKey,
		Action<bool> onLoaded = null,
		Action<bool> onSaved = null,
		Action<float> getProgress = null,
		ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT,
		NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0)
	{
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAndSavePack(
			PathDef.PACK_TYPE.VOICE, packKey, saveDir, onLoaded, onSaved, getProgress, importance, priority);
	}

	//========================================
	// BGM
	//========================================
	public static void pushBGM(this SoundManager sm, SoundDef.BGM bgm)
	{
		// A BGM with no master row is skipped silently, with no error and no change to the music.
		MasterSound ms = SingletonBase<DataManager>.getInstance().masterSound.get(bgm);
		if (ms == null) {
			return;
		}
		// The push always goes through the saved file with reset false.
		sm.pushBGMByName(ms.fName, false);
	}

	public static void replaceBGM(this SoundManager sm, SoundDef.BGM bgm)
	{
		MasterSound ms = SingletonBase<DataManager>.getInstance().masterSound.get(bgm);
		if (ms == null) {
			return;
		}
		// The argument is a string, so this calls SoundManager's own replaceBGM, not this
		// extension.
		sm.replaceBGM(getBgmPath(ms.fName));
	}

	/// <summary>
	/// Both the push and the replace play THEME_BGM, which is the title BGM.
	/// </summary>
	public static void pushThemeBGM(this SoundManager sm)		{ sm.pushBGM(THEME_BGM); }
	public static void replaceThemeBGM(this SoundManager sm)	{ sm.replaceBGM(THEME_BGM); }

	// 保存済みのBGMを名前で再生
	public static void pushBGMByName(this SoundManager sm, string name, bool reset)
	{
		sm.pushBGM(getBgmPath(name), reset);
	}

	public static bool isSavedBGM(this SoundManager sm, string name)
	{
		return SingletonBaseWithGameObject<ResourceManager>.getInstance().isExistsSave(saveDir, PathDef.TYPE.SOUND_BGM, name);
	}

	// BGMをダウンロードして保存
	public static void loadAndSaveBGM(
		this SoundManager sm,
		string name,
		Action<bool> onLoaded = null,
		Action<bool> onSaved = null,
		Action<float> getProgress = null,
		ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT,
		NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0)
	{
		// The save folder is saveDir plus the BGM path, the same folder that getBgmPath reads
		// from, where the file gets the ".bin" suffix.
		SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAndSave(
			PathDef.TYPE.SOUND_BGM, name, saveDir + PathDef.getPath(PathDef.TYPE.SOUND_BGM),
			onLoaded, onSaved, getProgress, importance, priority);
	}

	public static void loadAndSaveBGM(
		this SoundManager sm,
		SoundDef.BGM bgm,
		Action<bool> onLoaded = null,
		Action<bool> onSaved = null,
		Action<float> getProgress = null,
		ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT,
		NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0)
	{
		MasterSound ms = SingletonBase<DataManager>.getInstance().masterSound.get(bgm);
		if (ms == null) {
			// When the row is missing, both callbacks are given false right away, so a caller
			// waiting on either one still hears back.
			if (onLoaded != null) onLoaded(false);
			if (onSaved != null) onSaved(false);
			return;
		}
		sm.loadAndSaveBGM(ms.fName, onLoaded, onSaved, getProgress, importance, priority);
	}

	//========================================
	// パック・停止
	//========================================
	public static void loadAndRegisterPack(
		this SoundManager sm,
		PathDef.PACK_TYPE packType,
		Action<bool> onLoaded = null,
		Action<float> getProgress = null,
		ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT,
		NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0)
	{
		// A null postfix means the pack's path without a variant.
		sm.loadAndRegisterPack(packType, null, onLoaded, getProgress, importance, priority);
	}

	// postfix: the pack's variant (an enemy's sound set)
	public static void loadAndRegisterPack(
		this SoundManager sm,
		PathDef.PACK_TYPE packType,
		string postfix,
		Action<bool> onLoaded = null,
		Action<float> getProgress = null,
		ResourceManager.IMPORTANCE importance = ResourceManager.IMPORTANCE.NEGLECT,
		NetworkRequest.PRIORITY priority = NetworkRequest.PRIORITY.MIDDLE0)
	{
		// The slice count depends only on the pack type, whatever the postfix.
		sm.loadAndRegisterPack(PathDef.getPackPath(packType, postfix), PathDef.getPackSliceCount(packType), onLoaded, getProgress, importance, priority);
	}

	public static bool isLoadedPack(this SoundManager sm, PathDef.PACK_TYPE packType, string postfix = null)
	{
		return sm.isLoadedPack(PathDef.getPackPath(packType, postfix));
	}

	public static void unregisterPack(this SoundManager sm, PathDef.PACK_TYPE packType, string postfix = null)
	{
		sm.unregisterPack(PathDef.getPackPath(packType, postfix));
	}

	// 全サウンドの停止と解放
	public static void stopAllSound(this SoundManager sm)
	{
		// With one argument this resolves to SoundManager's own stopAllSound, not to this
		// extension, so it does not call itself.
		sm.stopAllSound(null);
	}

	private static string getBgmPath(string name)
	{
		return saveDir + PathDef.getPath(PathDef.TYPE.SOUND_BGM) + name + ".bin";
	}
}
