/// <summary>
/// Each class holds a single static char.
/// </summary>
public static class AuthCryptKey0
{
	/// <summary>
	/// Not assigned here, so it holds the default char until set elsewhere.
	/// </summary>
	public static char c;
}

public static class AuthCryptKey1
{
	public static char c;
}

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
