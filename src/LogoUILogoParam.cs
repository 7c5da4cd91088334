using UnityEngine;

/// <summary>
/// ロゴ用ロゴのパラメータ
/// </summary>
public class LogoUILogoParam : AbstractPrefabParam
{
}
