//--------------------------------------------------------------------------------
/// MasterLocaleDriver function extension.
//--------------------------------------------------------------------------------
public static class MasterLocaleDriverExtension
{
	/// <summary>
	/// Gets the value.
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="instance">Instance</param>
	/// <param name="key">key</param>
	public static MasterLocale get( this MasterLocaleDriver instance, string key )
	{
		// The as cast yields null instead of throwing when the stored value is not a MasterLocale.
		return instance.getValue( key ) as MasterLocale;
	}

	/// <summary>
	/// Each typed overload turns the enum into its int value, has LocaleDef.getValue map that int
	/// to the string key, and then uses the string overload. An enum without an overload here has
	/// no implicit conversion to string, so passing it to get does not compile.
	/// </summary>
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.COMMON key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.CARD_SUBSKILL key )				{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.CARD key )						{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.CLASS key )						{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.TITLE key )						{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.WORLD_MAP key )				{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.DECK_EDIT key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.RANKERS_UNION_BASE key )		{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.RANKING_BOARD key )				{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.DUNGEON key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.DUNGEON_REQUIRE key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.DUNGEON_FLOOR_REQUIRE key )			{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.DUNGEON_RESULT key )			{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.CHARAMAKE key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.RANKING key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.BATTLE key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.TREASURE key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.GIFT key )						{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.TREASURE_BOX key )				{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.CONDITION key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.DUNGEON_REQUEST key )			{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.BINDER key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.ERROR key )						{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.ITEM key )						{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.AVATAR key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.HELP key )						{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.SHOP key )						{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.LOST_ARCHIVE key )				{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.NOTICE key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.ELIMINATOR key )				{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.HERO key )						{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.SERIAL_CODE key )				{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.COCKPIT key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.SYMBOL key )					{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.ACCOUNT_INVITE key )			{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.PUBLIC_VIEWING key )				{ return get( instance, LocaleDef.getValue( (int)key ) ); }
	public static MasterLocale get( this MasterLocaleDriver instance, LocaleDef.GACHA key )						{ return get( instance, LocaleDef.getValue( (int)key ) ); }
}
