/*
 * Weekdays as uint enum values, MON = 0 through SUN = 6.
 */
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


public sealed class WeekDay 
{
	public enum TYPE : uint
	{
		MON = 0,
		TUES,
		WED,
		THURS,
		FRI,
		SAT,
		SUN,
	}
}
