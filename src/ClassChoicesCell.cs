/// <summary>
/// クラスを扱うOrderChoicesCell.
/// </summary>
using UnityEngine;

public class ClassChoicesCell : OrderChoicesCell
{
  // クラスエンブレム.
  [SerializeField]
  private ClassImage _classEmblem;

  /// <summary>
  /// クラスのID.
  /// </summary>
  private uint _classId;

  protected override void Start()
  {
    base.Start();

    // nullチェック.
    Sys.assert(_classEmblem != null, "classEmblem is null.");
  }

  /// <summary>
  /// 表示更新.
  /// </summary>
  protected override void updateView()
  {
    base.updateView();

    // data must be an AvatarFilterClass; otherwise class_ is null and reading item throws.
    AvatarFilterClass class_ = data as AvatarFilterClass;

    // クラスを表示する.
    var item = class_.item;

    // 前回IDと異なっていたら更新する.
    if (item.rankingId != _classId)
    {
      // The emblem is reloaded only when the item's rankingId changes. The class is looked up at
      // GRADE_1.
      _classId = item.rankingId;
      _classEmblem.set(SingletonBase<DataManager>.getInstance().masterAvatar.getClass(_classId, MasterClass.GRADE.GRADE_1, 1));
    }
  }
}
