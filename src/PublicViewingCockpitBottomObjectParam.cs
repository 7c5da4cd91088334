/// <summary>
/// 公開観戦画面下部オブジェクトのプレハブ生成用パラメーター.
/// </summary>
public class PublicViewingCockpitBottomObjectParam : AbstractPrefabParam {
}
