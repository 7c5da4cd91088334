/// <summary>
/// Each class holds a single static char of the shared key; Auth sets them when the bridge session gives the key.
/// </summary>
public static class SharedCryptKey0
{
	/// <summary>
	/// There are thirty-two classes, numbered 0 to 31, each with one public writable char. Until
	/// Auth sets a field it reads as the char type's default value.
	/// </summary>
	public static char c;
}

/// <summary>
/// This has the same layout as SharedCryptKey0. Every class from 0 to 31 holds one char of the
/// shared key.
/// </summary>
public static class SharedCryptKey1
{
	public static char c;
}

public static class SharedCryptKey2
{
	public static char c;
}

public static class SharedCryptKey3
{
	public static char c;
}

public static class SharedCryptKey4
{
	public static char c;
}

public static class SharedCryptKey5
{
	public static char c;
}

public static class SharedCryptKey6
{
	public static char c;
}

public static class SharedCryptKey7
{
	public static char c;
}

public static class SharedCryptKey8
{
	public static char c;
}

public static class SharedCryptKey9
{
	public static char c;
}

public static class SharedCryptKey10
{
	public static char c;
}

public static class SharedCryptKey11
{
	public static char c;
}

public static class SharedCryptKey12
{
	public static char c;
}

public static class SharedCryptKey13
{
	public static char c;
}

public static class SharedCryptKey14
{
	public static char c;
}

public static class SharedCryptKey15
{
	public static char c;
}

public static class SharedCryptKey16
{
	public static char c;
}

public static class SharedCryptKey17
{
	public static char c;
}

public static class SharedCryptKey18
{
	public static char c;
}

public static class SharedCryptKey19
{
	public static char c;
}

public static class SharedCryptKey20
{
	public static char c;
}

public static class SharedCryptKey21
{
	public static char c;
}

public static class SharedCryptKey22
{
	public static char c;
}

public static class SharedCryptKey23
{
	public static char c;
}

public static class SharedCryptKey24
{
	public static char c;
}

public static class SharedCryptKey25
{
	public static char c;
}

public static class SharedCryptKey26
{
	public static char c;
}

public static class SharedCryptKey27
{
	public static char c;
}

public static class SharedCryptKey28
{
	public static char c;
}

public static class SharedCryptKey29
{
	public static char c;
}

public static class SharedCryptKey30
{
	public static char c;
}

public static class SharedCryptKey31
{
	public static char c;
}
