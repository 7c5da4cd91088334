using UnityEngine;

public sealed class Device {

	public enum TYPE {
		UKNOWN,
		IOS,
		ANDROID,
		PSN,
}


public const TYPE CUR_TYPE = TYPE.ANDROID;
/// <summary>
/// The enum value as a number in text, such as "2" for ANDROID.
/// </summary>
public static readonly string CUR_TYPE_STR = ( ( int )CUR_TYPE ).ToString();
	
	public Device() {
	}
}
