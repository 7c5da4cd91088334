/// <summary>
/// パラメータ
/// </summary>
public class NoticeListDialogParam : AbstractDialogParam {
}
