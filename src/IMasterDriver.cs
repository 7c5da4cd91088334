using System.Collections;
using System.Collections.Generic;

// マスタードライバのインターフェース
public interface IMasterDriver
{
	// リソースパスを取得
	string[] getResPaths(string[] keys);

	// マスターデータを更新
	// 非同期処理で使うコルーチンを返す
	IEnumerator updateFromMaster(HeaderCSVObj[] csvs);
}
