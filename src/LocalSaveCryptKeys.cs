/// <summary>
/// Each class holds a single static char of the local save key; Auth sets them.
/// </summary>
public static class LocalSaveCryptKey0
{
	/// <summary>
	/// There are thirty-two classes, numbered 0 to 31, each with one public writable char. Reads
	/// made before Auth has set a field return the char type's default value.
	/// </summary>
	public static char c;
}

/// <summary>
/// This has the same layout as LocalSaveCryptKey0. Keep all thirty-two classes, since each holds
/// one char of the key.
/// </summary>
public static class LocalSaveCryptKey1
{
	public static char c;
}

public static class LocalSaveCryptKey2
{
	public static char c;
}

public static class LocalSaveCryptKey3
{
	public static char c;
}

public static class LocalSaveCryptKey4
{
	public static char c;
}

public static class LocalSaveCryptKey5
{
	public static char c;
}

public static class LocalSaveCryptKey6
{
	public static char c;
}

public static class LocalSaveCryptKey7
{
	public static char c;
}

public static class LocalSaveCryptKey8
{
	public static char c;
}

public static class LocalSaveCryptKey9
{
	public static char c;
}

public static class LocalSaveCryptKey10
{
	public static char c;
}

public static class LocalSaveCryptKey11
{
	public static char c;
}

public static class LocalSaveCryptKey12
{
	public static char c;
}

public static class LocalSaveCryptKey13
{
	public static char c;
}

public static class LocalSaveCryptKey14
{
	public static char c;
}

public static class LocalSaveCryptKey15
{
	public static char c;
}

public static class LocalSaveCryptKey16
{
	public static char c;
}

public static class LocalSaveCryptKey17
{
	public static char c;
}

public static class LocalSaveCryptKey18
{
	public static char c;
}

public static class LocalSaveCryptKey19
{
	public static char c;
}

public static class LocalSaveCryptKey20
{
	public static char c;
}

public static class LocalSaveCryptKey21
{
	public static char c;
}

public static class LocalSaveCryptKey22
{
	public static char c;
}

public static class LocalSaveCryptKey23
{
	public static char c;
}

public static class LocalSaveCryptKey24
{
	public static char c;
}

public static class LocalSaveCryptKey25
{
	public static char c;
}

public static class LocalSaveCryptKey26
{
	public static char c;
}

public static class LocalSaveCryptKey27
{
	public static char c;
}

public static class LocalSaveCryptKey28
{
	public static char c;
}

public static class LocalSaveCryptKey29
{
	public static char c;
}

public static class LocalSaveCryptKey30
{
	public static char c;
}

public static class LocalSaveCryptKey31
{
	public static char c;
}
