/// <summary>
/// Carries the item id read by the medal confirm dialog; 0 means none.
/// </summary>
public class GetMasterMedalConfirmDialogParam : CommonDialogDoubleButtonParam {
  uint _itemId;

  public uint itemId {
    get { return _itemId; }
    set { _itemId = value; }
  }

  public GetMasterMedalConfirmDialogParam(uint itemId = 0) {
    _itemId = itemId;
  }
}
