/// <summary>
/// Key-value master driver reading Locale/MasterLocale and creating one MasterLocale per key,
/// ignoring the index.
/// </summary>
public class MasterLocaleDriver : AbstractKeyValueDriver
{
	public MasterLocaleDriver() : base() {}
	
	public override string[] getResPaths(string[] keys)
	{
		return new string[]{"Locale/MasterLocale"};
	}

	protected override AbstractValue createValue(int index, string key)
	{
		return new MasterLocale(key);
	}
}
