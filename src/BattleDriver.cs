using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトル保存データドライバー.
/// </summary>
public class BattleDriver : AbstractDriver,
	ILocalSaveDriver
{
	/// <summary>
	/// 保存しているバトル情報.
	/// </summary>
	private Battle _battle = new Battle();

	/// <summary>
	/// コンストラクター.
	/// </summary>
	public BattleDriver()
		: base(new DRIVER_TYPE[] {
			DRIVER_TYPE.LOCAL_SAVE,
		})
	{
		return;
	}

	/// <summary>
	/// ローカルセーブのキー.
	/// </summary>
	/// <value>ローカルセーブのキー</value>
	public string saveKey
	{
		get
		{
			// Names the local-save slot for this driver; changing it leaves earlier battle saves
			// unread under the old key.
			return "battle";
		}
	}

	/// <summary>
	/// バトルデータを取得します.
	/// </summary>
	/// <returns>バトルデータ</returns>
	public Battle getData()
	{
		return _battle;
	}

	/// <summary>
	/// バトル状態データ取得.
	/// </summary>
	/// <returns>The datas.</returns>
	public override List<AbstractData> getDatas()
	{
		// A fresh list is built on each call, but it holds the same Battle instance that getData
		// returns, not a copy.
		var datas = new List<AbstractData>();
		datas.Add(_battle);
		return datas;
	}

	/// <summary>
	/// ローカルセーブデータのシリアライズ処理.
	/// </summary>
	/// <returns>処理の列挙子</returns>
	/// <param name="datas"></param>
	public IEnumerator updateToLocalSave(Dictionary<string, object> datas)
	{
		// Finishes on the first step; the enumerator only fits the coroutine-shaped save interface
		// and never waits.
		_battle.serializeLocalSave(datas);
		yield break;
	}

	/// <summary>
	/// ローカルセーブデータのデシリアライズ処理.
	/// </summary>
	/// <returns>The to local save.</returns>
	/// <param name="datas">Datas.</param>
	public IEnumerator updateFromLocalSave(Dictionary<string, object> datas)
	{
		_battle.deserializeLocalSave(datas);
		yield break;
	}
}
