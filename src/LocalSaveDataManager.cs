using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Local save files. A file holds one msgpack map from each driver's saveKey to that driver's data,
/// encrypted by FileManager with the key given. pull and push work on a buffer of the file kept
/// here; flush writes the buffer to the file and clearBuf drops it.
/// </summary>
public class LocalSaveDataManager : SingletonBaseWithGameObject<LocalSaveDataManager> {
	//==========================================================================
	// private members
	//============================================================
	// ファイルパスごとのバッファ
	private Dictionary<string, Dictionary<string, object>> _bufs = new Dictionary<string, Dictionary<string, object>>();
	// 読み込み中のファイルパス
	private List<string> _loadingPaths = new List<string>();

	//==========================================================================
	// public static methods
	//============================================================
	// 子データをキーの下にシリアライズ
	public static void serializeChild(Dictionary<string, object> dstData, string key, ILocalSaveData child) {
		// A missing child (a character with no current floor) writes nothing; its reader treats
		// the key as optional.
		if (child == null) {
			return;
		}
		var childData = new Dictionary<string, object>();
		child.serializeLocalSave(childData);
		dstData[key] = childData;
	}

	//==========================================================================
	// public methods
	//============================================================
	// ファイル(のバッファ)からドライバへ
	public void pull(string path, ILocalSaveDriver driver, Action onFinished, string cryptKey) {
		StartCoroutine(pullRoutine(path, driver, onFinished, cryptKey));
	}

	// ドライバからバッファへ
	public void push(string path, ILocalSaveDriver driver, Action onFinished, string cryptKey) {
		StartCoroutine(pushRoutine(path, driver, onFinished, cryptKey));
	}

	// バッファをファイルへ書き出す
	public void flush(string path, Action onFinished, string cryptKey) {
		Dictionary<string, object> buf;
		if (!_bufs.TryGetValue(path, out buf)) {
			if (onFinished != null) onFinished();
			return;
		}
		byte[] data = MessagePack.serialize(buf);
		FileManager.getInstance().write(
			path,
			(byte[] cur) => { return data; },
			() => { if (onFinished != null) onFinished(); },
			null,
			cryptKey
		);
	}

	public void clearBuf(string path) {
		_bufs.Remove(path);
	}

	public bool isExistsSaveData(string path) {
		return FileManager.getInstance().isExistsFile(path);
	}

	// ファイル(暗号化されたまま)のMD5
	public string getMd5Hash(string path) {
		if (!isExistsSaveData(path)) {
			return null;
		}
		byte[] hash;
		using (MD5 md5 = MD5.Create()) {
			hash = md5.ComputeHash(File.ReadAllBytes(path));
		}
		var sb = new StringBuilder();
		foreach (byte b in hash) {
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}

	// サーババックアップ用にファイル(暗号化されたまま)を文字列にする
	public string exportBackup(string path) {
		if (!isExistsSaveData(path)) {
			return null;
		}
		return Convert.ToBase64String(File.ReadAllBytes(path));
	}

	// サーババックアップをファイルに戻し、鍵で読み直す
	public void importBackup(string path, string backupData, Action onFinished, string cryptKey) {
		byte[] data = Convert.FromBase64String(backupData);
		clearBuf(path);
		FileManager.getInstance().write(
			path,
			(byte[] cur) => { return data; },
			() => { StartCoroutine(importRoutine(path, onFinished, cryptKey)); },
			null,
			null
		);
	}

	//==========================================================================
	// private methods
	//============================================================
	private IEnumerator pullRoutine(string path, ILocalSaveDriver driver, Action onFinished, string cryptKey) {
		yield return StartCoroutine(loadBuf(path, cryptKey));

		object datas;
		_bufs[path].TryGetValue(driver.saveKey, out datas);
		var driverDatas = datas as Dictionary<string, object>;
		if (driverDatas == null) {
			driverDatas = new Dictionary<string, object>();
		}
		yield return StartCoroutine(driver.updateFromLocalSave(driverDatas));

		if (onFinished != null) onFinished();
	}

	private IEnumerator pushRoutine(string path, ILocalSaveDriver driver, Action onFinished, string cryptKey) {
		// The file is read first so that the other drivers' data in it survive the next flush.
		yield return StartCoroutine(loadBuf(path, cryptKey));

		// The driver writes into its own dictionary as it stands; it decides what to keep.
		var buf = _bufs[path];
		object datas;
		buf.TryGetValue(driver.saveKey, out datas);
		var driverDatas = datas as Dictionary<string, object>;
		if (driverDatas == null) {
			driverDatas = new Dictionary<string, object>();
			buf[driver.saveKey] = driverDatas;
		}
		yield return StartCoroutine(driver.updateToLocalSave(driverDatas));

		if (onFinished != null) onFinished();
	}

	private IEnumerator importRoutine(string path, Action onFinished, string cryptKey) {
		yield return StartCoroutine(loadBuf(path, cryptKey));

		if (onFinished != null) onFinished();
	}

	// ファイルをバッファへ読み込む(読み込み済みなら何もしない)
	private IEnumerator loadBuf(string path, string cryptKey) {
		while (_loadingPaths.Contains(path)) {
			yield return null;
		}
		if (_bufs.ContainsKey(path)) {
			yield break;
		}

		var buf = new Dictionary<string, object>();
		if (isExistsSaveData(path)) {
			_loadingPaths.Add(path);
			bool isRead = false;
			FileManager.getInstance().read(
				path,
				(byte[] data) => {
					var saved = MessagePack.deserialize(data) as Dictionary<string, object>;
					if (saved != null) {
						buf = saved;
					}
					isRead = true;
				},
				cryptKey
			);
			while (!isRead) {
				yield return null;
			}
			_loadingPaths.Remove(path);
		}
		_bufs[path] = buf;
	}
}
