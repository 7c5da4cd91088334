/*
 * Wraps one Card as held in a deck, class slot or reward, and tracks its reload: a positive
 * reloadWait means the card is still reloading. use starts a wait of the card's reload minus any
 * pending reduction, useAvoidReload starts a wait of exactly AVOID_RELOAD, and the recover methods
 * count it down. The wait may fall below zero, which dispReloadWait shows as 0.
 */
using System.Collections.Generic;

// 所有カード
public class PossessionCard : AbstractData, IServerSaveData, IFoundTreasureContent
{
	//=========================================================================
	//	定数
	//=========================================================================
	public const int AVOID_RELOAD = 1;				// リロード最低値



	//=========================================================================
	//	enum
	//=========================================================================
	// 種別
	public enum TYPE
	{
		DECK = 0,	// デッキ
		CLASS,		// クラス
		PRIZE,		// 報酬
	};



	//=========================================================================
	//	変数
	//=========================================================================
	private TYPE _posType = TYPE.DECK;		// 所持タイプ
	private Card _data;						// カードデータ
	/// <summary>
	/// Can go negative through use or recoverReloadWait; isReloading treats zero and below as
	/// ready.
	/// </summary>
	private int _reloadWait = 0;			// リロード待機数
	/// <summary>
	/// Subtracted from the reload on each use and not reset by use; Deck.recoverReload clears it
	/// once the wait reaches zero.
	/// </summary>
	protected int _nextReloadOff = 0;		// 次回リロード削減数


	//=========================================================================
	//	実装
	//=========================================================================
	// コンストラクタ
	public PossessionCard(Card card, TYPE posType)
	{
		Sys.assert(card != null, "card is null.");
		// Rejects numeric values outside DECK, CLASS and PRIZE.
		Sys.assert(System.Enum.IsDefined(typeof(TYPE), posType), "posType is not defined." + posType);

		_data = card;
		_posType = posType;
	}

	// マスターデータ
	public ITreasureContent treasure { get { return _data.m; } }
	// マスターデータタイプ
	public Treasure.TYPE treasureType { get { return _data.m.treasureType; } }
	// 所持タイプ
	public TYPE posType { get { return _posType; } }

	// カードデータ
	public Card data { get { return _data; } }

	// リロード待機カウント
	public int reloadWait
	{
		get { return _reloadWait; }
		set { _reloadWait = value; }
	}

	// リロード待機フラグ
	public bool isReloading { get { return _reloadWait > 0; } }


	// 次回リロード減少数
	public int nextReloadOff { get { return _nextReloadOff; } }

	// 次回リロード減少中フラグ
	public bool isReloadingOff { get { return _nextReloadOff > 0; } }


	// 表示するリロード値
	public int dispReloadWait
	{
		get
		{
			// 次回リロード値がマイナス表示になる場合、
			if (_reloadWait < 0)
			{
				return 0;
			}

			return _reloadWait;
		}
	}


	// サーバーセーブデータの解析
	public void deserializeServerSave(Dictionary<string, object> data)
	{
		DataParser.parse<int>(data, "reloadWait", (reloadWait) => _reloadWait = reloadWait);
		DataParser.parse<int>(data, "nextReloadOff", (nextReloadOff) => _nextReloadOff = nextReloadOff);
	}


	// カードを使用してリロードを行う
	public void use()
	{
		// E.g. reload 5 with a pending reduction of 2 gives a wait of 3; a reduction larger than
		// the reload gives a negative wait.
		_reloadWait = (int)_data.reload - _nextReloadOff;
	}

	// カードを使用してリロードを行う
	public void useAvoidReload()
	{
		// Ignores both the card's reload and any pending reduction.
		_reloadWait = AVOID_RELOAD;
	}

	// リロード待機値を加算
	public void addReloadWait(uint count)
	{
		_reloadWait += (int)count;
	}

	// リロードが回復する
	public void recoverReloadWait(uint count)
	{
		// No lower bound, e.g. wait 1 recovered by 3 becomes -2.
		_reloadWait -= (int)count;
	}

	public void recoverAllReload()
	{
		// Ready cards are left alone, so a negative wait is not raised to 0.
		if (_reloadWait <= 0)
		{
			return;
		}

		_reloadWait = 0;
	}

	// 次回リロード減少値を加算
	public void addNextReloadOff(uint count)
	{
		// When the card is not reloading no cap applies, e.g. 2 plus 3 gives 5.
		_nextReloadOff += (int)count;
		// The reduction is capped at the current wait while reloading, e.g. wait 3 plus an add of 5 gives 3.
		if (_reloadWait > 0 && _nextReloadOff > _reloadWait)
		{
			_nextReloadOff = _reloadWait;
		}
	}

	// 次回リロード効果を無効化する
	public void clearNextReloadOff()
	{
		// Deck.recoverReload calls this once a card's wait has reached zero or below.
		_nextReloadOff = 0;
	}
}
