/*
 * Bottom panel of the gacha result screen. setParam moves it to the position from a matching param
 * and ignores any other param type, and setAvatarSkill hands a class to the skill window.
 */
using UnityEngine;

public class GachaResultUIBottomObject : AbstractGachaUIObject {
  [SerializeField]
  private AvatarSkillWindow    _skillWindow = null;
  
  public override void setParam(AbstractPrefabParam prefabParam) {
    GachaResultUIBottomObjectParam resultPram = prefabParam as GachaResultUIBottomObjectParam;

    if(resultPram == null) {
      return;
    }
    

    this.transform.localPosition = resultPram.localPosition;
  }

  // クラスの説明を設定する
  public void setAvatarSkill(MasterClass classInfo) {
    _skillWindow.setData(classInfo);
  }

  protected override void Start() {
    base.Start();

    Sys.assert(_skillWindow != null, "skillWindow is null.");
  }
}
