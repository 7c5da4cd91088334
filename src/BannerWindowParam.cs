/// <summary>
/// バナーウインドウパラメータ
/// </summary>
public class BannerWindowParam : AbstractPrefabParam {}
