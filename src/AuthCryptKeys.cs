/// <summary>
/// Thirty-two static classes, suffixed 0 through 31, each hold one public static char field named c
/// that any code can read or overwrite. Nothing in this file assigns them, so each starts as '\0'
/// until something sets it.
/// </summary>
public static class AuthCryptKey0
{
	/// <summary>
	/// Static, so there is exactly one value for this class in the whole program, not one per
	/// instance, and it starts again at '\0' each time the program starts.
	/// </summary>
	public static char c;
}

public static class AuthCryptKey1
{
	public static char c;
}

/// <summary>
/// The declarations sort by name as text (0, 1, 10 to 19, 2 to 9, then 20 to 31), yet together they
/// cover every suffix from 0 to 31 exactly once.
/// </summary>
public static class AuthCryptKey10
{
	public static char c;
}

public static class AuthCryptKey11
{
	public static char c;
}

public static class AuthCryptKey12
{
	public static char c;
}

public static class AuthCryptKey13
{
	public static char c;
}

public static class AuthCryptKey14
{
	public static char c;
}

public static class AuthCryptKey15
{
	public static char c;
}

public static class AuthCryptKey16
{
	public static char c;
}

public static class AuthCryptKey17
{
	public static char c;
}

public static class AuthCryptKey18
{
	public static char c;
}

public static class AuthCryptKey19
{
	public static char c;
}

public static class AuthCryptKey2
{
	public static char c;
}

public static class AuthCryptKey3
{
	public static char c;
}

public static class AuthCryptKey4
{
	public static char c;
}

public static class AuthCryptKey5
{
	public static char c;
}

public static class AuthCryptKey6
{
	public static char c;
}

public static class AuthCryptKey7
{
	public static char c;
}

public static class AuthCryptKey8
{
	public static char c;
}

public static class AuthCryptKey9
{
	public static char c;
}

public static class AuthCryptKey20
{
	public static char c;
}

public static class AuthCryptKey21
{
	public static char c;
}

public static class AuthCryptKey22
{
	public static char c;
}

public static class AuthCryptKey23
{
	public static char c;
}

public static class AuthCryptKey24
{
	public static char c;
}

public static class AuthCryptKey25
{
	public static char c;
}

public static class AuthCryptKey26
{
	public static char c;
}

public static class AuthCryptKey27
{
	public static char c;
}

public static class AuthCryptKey28
{
	public static char c;
}

public static class AuthCryptKey29
{
	public static char c;
}

public static class AuthCryptKey30
{
	public static char c;
}

public static class AuthCryptKey31
{
	public static char c;
}
