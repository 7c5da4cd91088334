/// <summary>
/// Each class holds one entry of the shared pack replace table; Auth sets them.
/// </summary>
public static class SharedPackReplaceTable0
{
	/// <summary>
	/// There are thirty-two classes, numbered 0 to 31, each holding one int entry that is public
	/// and writable. Before Auth sets an entry it reads as 0.
	/// </summary>
	public static int idx;
}

/// <summary>
/// This has the same layout as SharedPackReplaceTable0. Every class from 0 to 31 holds one entry of
/// the table, and nothing here checks the range of its value.
/// </summary>
public static class SharedPackReplaceTable1
{
	public static int idx;
}

public static class SharedPackReplaceTable2
{
	public static int idx;
}

public static class SharedPackReplaceTable3
{
	public static int idx;
}

public static class SharedPackReplaceTable4
{
	public static int idx;
}

public static class SharedPackReplaceTable5
{
	public static int idx;
}

public static class SharedPackReplaceTable6
{
	public static int idx;
}

public static class SharedPackReplaceTable7
{
	public static int idx;
}

public static class SharedPackReplaceTable8
{
	public static int idx;
}

public static class SharedPackReplaceTable9
{
	public static int idx;
}

public static class SharedPackReplaceTable10
{
	public static int idx;
}

public static class SharedPackReplaceTable11
{
	public static int idx;
}

public static class SharedPackReplaceTable12
{
	public static int idx;
}

public static class SharedPackReplaceTable13
{
	public static int idx;
}

public static class SharedPackReplaceTable14
{
	public static int idx;
}

public static class SharedPackReplaceTable15
{
	public static int idx;
}

public static class SharedPackReplaceTable16
{
	public static int idx;
}

public static class SharedPackReplaceTable17
{
	public static int idx;
}

public static class SharedPackReplaceTable18
{
	public static int idx;
}

public static class SharedPackReplaceTable19
{
	public static int idx;
}

public static class SharedPackReplaceTable20
{
	public static int idx;
}

public static class SharedPackReplaceTable21
{
	public static int idx;
}

public static class SharedPackReplaceTable22
{
	public static int idx;
}

public static class SharedPackReplaceTable23
{
	public static int idx;
}

public static class SharedPackReplaceTable24
{
	public static int idx;
}

public static class SharedPackReplaceTable25
{
	public static int idx;
}

public static class SharedPackReplaceTable26
{
	public static int idx;
}

public static class SharedPackReplaceTable27
{
	public static int idx;
}

public static class SharedPackReplaceTable28
{
	public static int idx;
}

public static class SharedPackReplaceTable29
{
	public static int idx;
}

public static class SharedPackReplaceTable30
{
	public static int idx;
}

public static class SharedPackReplaceTable31
{
	public static int idx;
}
