/// <summary>
/// Each class holds a single static char of the UUID file key; Auth sets them.
/// </summary>
public static class UuidCryptKey0
{
	/// <summary>
	/// The numbers run from 0 to 31, one class per char, so the key is 32 chars long, and adding or
	/// removing a class changes that count. Each field is a plain public static, not readonly and
	/// not set here, so it holds whatever some other code last wrote.
	/// </summary>
	public static char c;
}

public static class UuidCryptKey1
{
	public static char c;
}

public static class UuidCryptKey2
{
	public static char c;
}

public static class UuidCryptKey3
{
	public static char c;
}

public static class UuidCryptKey4
{
	public static char c;
}

public static class UuidCryptKey5
{
	public static char c;
}

public static class UuidCryptKey6
{
	public static char c;
}

public static class UuidCryptKey7
{
	public static char c;
}

public static class UuidCryptKey8
{
	public static char c;
}

public static class UuidCryptKey9
{
	public static char c;
}

public static class UuidCryptKey10
{
	public static char c;
}

public static class UuidCryptKey11
{
	public static char c;
}

public static class UuidCryptKey12
{
	public static char c;
}

public static class UuidCryptKey13
{
	public static char c;
}

public static class UuidCryptKey14
{
	public static char c;
}

public static class UuidCryptKey15
{
	public static char c;
}

public static class UuidCryptKey16
{
	public static char c;
}

public static class UuidCryptKey17
{
	public static char c;
}

public static class UuidCryptKey18
{
	public static char c;
}

public static class UuidCryptKey19
{
	public static char c;
}

public static class UuidCryptKey20
{
	public static char c;
}

public static class UuidCryptKey21
{
	public static char c;
}

public static class UuidCryptKey22
{
	public static char c;
}

public static class UuidCryptKey23
{
	public static char c;
}

public static class UuidCryptKey24
{
	public static char c;
}

public static class UuidCryptKey25
{
	public static char c;
}

public static class UuidCryptKey26
{
	public static char c;
}

public static class UuidCryptKey27
{
	public static char c;
}

public static class UuidCryptKey28
{
	public static char c;
}

public static class UuidCryptKey29
{
	public static char c;
}

public static class UuidCryptKey30
{
	public static char c;
}

public static class UuidCryptKey31
{
	public static char c;
}
