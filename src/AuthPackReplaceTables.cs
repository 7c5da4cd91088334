/// <summary>
/// Each class holds one entry of the auth pack replace table; Auth sets them.
/// </summary>
public static class AuthPackReplaceTable0
{
	/// <summary>
	/// Each class holds its own static field, so a table number is picked by class name at compile
	/// time rather than by an index into one array. The field starts at 0 and keeps the last
	/// assigned value for the life of the application domain.
	/// </summary>
	public static int idx;
}

public static class AuthPackReplaceTable1
{
	public static int idx;
}

public static class AuthPackReplaceTable2
{
	public static int idx;
}

public static class AuthPackReplaceTable3
{
	public static int idx;
}

public static class AuthPackReplaceTable4
{
	public static int idx;
}

public static class AuthPackReplaceTable5
{
	public static int idx;
}

public static class AuthPackReplaceTable6
{
	public static int idx;
}

public static class AuthPackReplaceTable7
{
	public static int idx;
}

public static class AuthPackReplaceTable8
{
	public static int idx;
}

public static class AuthPackReplaceTable9
{
	public static int idx;
}

public static class AuthPackReplaceTable10
{
	public static int idx;
}

public static class AuthPackReplaceTable11
{
	public static int idx;
}

public static class AuthPackReplaceTable12
{
	public static int idx;
}

public static class AuthPackReplaceTable13
{
	public static int idx;
}

public static class AuthPackReplaceTable14
{
	public static int idx;
}

public static class AuthPackReplaceTable15
{
	public static int idx;
}

public static class AuthPackReplaceTable16
{
	public static int idx;
}

public static class AuthPackReplaceTable17
{
	public static int idx;
}

public static class AuthPackReplaceTable18
{
	public static int idx;
}

public static class AuthPackReplaceTable19
{
	public static int idx;
}

public static class AuthPackReplaceTable20
{
	public static int idx;
}

public static class AuthPackReplaceTable21
{
	public static int idx;
}

public static class AuthPackReplaceTable22
{
	public static int idx;
}

public static class AuthPackReplaceTable23
{
	public static int idx;
}

public static class AuthPackReplaceTable24
{
	public static int idx;
}

public static class AuthPackReplaceTable25
{
	public static int idx;
}

public static class AuthPackReplaceTable26
{
	public static int idx;
}

public static class AuthPackReplaceTable27
{
	public static int idx;
}

public static class AuthPackReplaceTable28
{
	public static int idx;
}

public static class AuthPackReplaceTable29
{
	public static int idx;
}

public static class AuthPackReplaceTable30
{
	public static int idx;
}

public static class AuthPackReplaceTable31
{
	/// <summary>
	/// Table31 is the last of 32 classes numbered 0 through 31; adding an entry means adding a new
	/// class.
	/// </summary>
	public static int idx;
}
