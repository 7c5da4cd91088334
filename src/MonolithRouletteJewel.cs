/*
 * Draws an event's jewel: a prize sprite for ORIGINAL_EVENT events, otherwise a negative or
 * positive sprite, plus a level label coloured by outcome.
 */
using UnityEngine;

public class MonolithRouletteJewel : MonoBehaviour
{
	public enum EVENT_TYPE
	{
		NEGA,
		POSI,
		PRIZE,
	}

	public const string NEGA_SPRITE_NAME = "omega_icon_roulette_debuff_00";
	public const string POSI_SPRITE_NAME = "omega_icon_roulette_buff_00";
	public const string PRIZE_SPRITE_NAME = "omega_icon_roulette_card_00";

	[SerializeField]
	private UISprite _iconSprite = null;

	[SerializeField]
	private UILabel _level = null;

	[SerializeField]
	private Color _negaColor = Color.white;

	[SerializeField]
	private Color _posiColor = Color.white;


	/// <summary>
	/// The label is the localized difficulty text, a dot and dispLevel, wrapped by
	/// replaceColorChart in _negaColor or _posiColor.
	/// </summary>
	public void setIcon(MasterDungeonRandomEvent randomEvent, bool isNega)
	{
		MasterLocaleDriver driver = SingletonBase<DataManager>.getInstance().masterLocale;
		string spriteName = string.Empty;

		if (randomEvent.type == MasterDungeonRandomEvent.TYPE.ORIGINAL_EVENT)
		{
			spriteName = PRIZE_SPRITE_NAME;
		}
		else
		{
			spriteName = isNega ?
			NEGA_SPRITE_NAME :
			POSI_SPRITE_NAME;
		}

		_iconSprite.spriteName = spriteName;

		string levelSentence = UIFormat.replaceColorChart(
			isNega ?
			_negaColor : _posiColor,
			driver.get(LocaleDef.COMMON.DUNGEON_MONOLITH_DIFFICULTY).msg + "." + randomEvent.dispLevel.ToString());

		_level.text = levelSentence; 
	}

	// Use this for initialization
	private void Start()
	{
		Sys.assert(_iconSprite != null, "iconSprite is null.");
		Sys.assert(_level != null, "level is null.");
	}
}
