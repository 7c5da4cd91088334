//--------------------------------------------------------------------------------
/// MasterSoundDriver function extension.
//--------------------------------------------------------------------------------
public static class MasterSoundDriverExtension
{
	/// <summary>
	/// Gets the value.
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="instance">Instance</param>
	/// <param name="key">key</param>
	public static MasterSound get( this MasterSoundDriver instance, string key )
	{
		// The as cast yields null instead of throwing when the stored value is not a MasterSound.
		return instance.getValue( key ) as MasterSound;
	}

	/// <summary>
	/// Each typed overload passes the enum's int value through SoundDef.getValue to get the string
	/// key, then uses the string overload. Adding a SoundDef enum needs a matching overload before
	/// get accepts it.
	/// </summary>
	public static MasterSound get( this MasterSoundDriver instance, SoundDef.SE_COMMON key )					{ return get( instance, SoundDef.getValue( (int)key ) ); }
	public static MasterSound get( this MasterSoundDriver instance, SoundDef.SE_WORLDMAP key )					{ return get( instance, SoundDef.getValue( (int)key ) ); }
	public static MasterSound get( this MasterSoundDriver instance, SoundDef.SE_DUNGEON key )					{ return get( instance, SoundDef.getValue( (int)key ) ); }
	public static MasterSound get( this MasterSoundDriver instance, SoundDef.SE_DUNGEON_PLAYER key )			{ return get( instance, SoundDef.getValue( (int)key ) ); }
	public static MasterSound get( this MasterSoundDriver instance, SoundDef.SE_DUNGEON_ENEMY key )				{ return get( instance, SoundDef.getValue( (int)key ) ); }
	public static MasterSound get( this MasterSoundDriver instance, SoundDef.SE_BATTLE_PLAYER key )				{ return get( instance, SoundDef.getValue( (int)key ) ); }
	public static MasterSound get( this MasterSoundDriver instance, SoundDef.SE_BATTLE_ENEMY key )				{ return get( instance, SoundDef.getValue( (int)key ) ); }
	public static MasterSound get( this MasterSoundDriver instance, SoundDef.BGM key )							{ return get( instance, SoundDef.getValue( (int)key ) ); }
	public static MasterSound get( this MasterSoundDriver instance, SoundDef.VOICE key )						{ return get( instance, SoundDef.getValue( (int)key ) ); }
}
