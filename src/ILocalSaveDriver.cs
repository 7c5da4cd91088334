using System.Collections;
using System.Collections.Generic;

// ローカルセーブデータドライバ
public interface ILocalSaveDriver
{
	// セーブキー
	string saveKey{ get; }

	// ローカルセーブデータへ
	// 非同期処理で使うコルーチンを返す
	IEnumerator updateToLocalSave(Dictionary<string, object> datas);

	// ローカルセーブデータから
	// 非同期処理で使うコルーチンを返す
	IEnumerator updateFromLocalSave(Dictionary<string, object> datas);
}
