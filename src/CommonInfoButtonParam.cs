using UnityEngine;

/// <summary>
/// CommonInfoButtonのパラメーター.
/// </summary>
public class CommonInfoButtonParam : AbstractPrefabParam
{
}
