/*
 * Center panel of the character-making screen. It toggles an avatar skill window and shows a
 * random thanks phrase in a speech balloon. init and setParam do nothing. Callers feed the skill
 * window through setAvatarSkill before it is toggled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharaMakeUICenterObjectParam : AbstractPrefabParam
{
  public CharaMakeUICenterObjectParam()
  {
  }
}

public class CharaMakeUINear2DCenterObject : AbstractCharaMakeUIObject
{
  [SerializeField]
  private UILabel _labelThanksWord;
  [SerializeField]
  private UISprite _balloon;
  [SerializeField]
  private TweenersPlayer _balloonTP;
  [SerializeField]
  private AvatarSkillWindow _skillWindow;

  public CharaMakeUINear2DCenterObject()
  {
  }

  public void init(CharaMakeUI ui)
  {
  }

  public override void setParam(AbstractPrefabParam prefabParam)
  {
  }

  /// <summary>
  /// The switch helper gets the negated isView of the skill window. A null isView stays null, and
  /// the helper picks dispStart, dispEnd or neither along with the matching sound.
  /// </summary>
  public void onClickAvatarSKill()
  {
    UIInteractionUtils.clickSwitchButtonProc(() => {
      bool? nullable = this._skillWindow.isView;
      return nullable.HasValue ? new bool?(!nullable.GetValueOrDefault()) : new bool?();
    }, new UIInteractionUtils.Act(this._skillWindow.dispStart), new UIInteractionUtils.Act(this._skillWindow.dispEnd), null, SoundDef.SE_COMMON.COMMON_WINDOW_START, SoundDef.SE_COMMON.COMMON_WINDOW_END, SoundDef.SE_COMMON.COMMON_BUTTON_RETURN);
  }

  public void setAvatarSkill(MasterClass classInfo)
  {
    this._skillWindow.setData(classInfo);
  }

  /// <summary>
  /// Uses the avatar's personality id and gender to fetch its thanks phrases. It picks one at
  /// random, since the int Range excludes the upper bound, then shows the balloon and plays its
  /// start tweens.
  /// </summary>
  public void setThanksWord(PlayerCharacter chara)
  {
    uint id = chara.avatar.personality.id;
    AbstractMasterAvatar.GENDER gender = chara.avatar.gender;
    string[] personality = SingletonBase<DataManager>.getInstance().masterAvatar.getPersonality(id).getThanksWords(gender);
    int index = 0;
    index = UnityEngine.Random.Range(0, personality.Length);
    this._labelThanksWord.text = personality[index];
    this._balloon.gameObject.SetActive(true);
    this._balloonTP.playStartTweenerList();
  }

  protected override void Start()
  {
    base.Start();
  }
}
