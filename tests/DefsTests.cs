using Xunit;

// The definition tables: the names the callers use find the row of the text, sound or pack they mean.
public class DefsTests
{
	[Fact]
	public void aCallersTextNameFindsTheKeyOfTheTextItNames()
	{
		// x307 is 0x307 = 775, the title of the normal treasure box.
		Assert.Equal("TREASURE_BOX_TITLE_NORMAL", LocaleDef.getValue((int)LocaleDef.TREASURE_BOX.x307));
		Assert.Equal("CONDITION_CONDITION_POISON", LocaleDef.getValue((int)LocaleDef.CONDITION.empoison));
		// A text of its own gets a row named like the table's other rows.
		Assert.Equal("DUNGEON_GACHA_HIT", LocaleDef.getValue((int)LocaleDef.DUNGEON.GACHA_HIT));
	}

	[Fact]
	public void theSoundNoneNamesNoCue()
	{
		Assert.Equal(string.Empty, SoundDef.getValue((int)SoundDef.SE_COMMON.NONE));
		Assert.Equal("SE_COMMON_CARD_SELECT_N", SoundDef.getValue((int)SoundDef.SE_COMMON.CARD_NORMAL));
	}

	[Fact]
	public void everyPackKindHasABundleNameAndASourceFolder()
	{
		// A kind missing from the tables makes getPackPath and getPackSrc throw.
		foreach (PathDef.PACK_TYPE type in System.Enum.GetValues(typeof(PathDef.PACK_TYPE)))
		{
			if (type == PathDef.PACK_TYPE.MAX)
			{
				continue;
			}
			Assert.False(string.IsNullOrEmpty(PathDef.getPackPath(type, "c01")));
			Assert.False(string.IsNullOrEmpty(PathDef.getPackSrc(type, "c01/")));
		}
	}
}
