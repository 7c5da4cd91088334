/*
 * Shows a class emblem with a digit-sprite rank, but only for grade 7 classes. Two flags work
 * together: _enabled records that set accepted a grade 7 class, and _disped records that the
 * appear tweens played and have not been reversed. disp plays the appear tweens once, and only
 * while enabled. undisp plays the end tweens, and the end-finished handler added in Awake
 * deactivates the object afterwards. unset reverses a shown emblem, or hides a hidden one at once,
 * and clears _enabled.
 */
using UnityEngine;

/// <summary>
/// キャラクターアイコンのクラス紋章.
/// </summary>
public class CharacterIconClassEmblem : MonoBehaviour
{
  //--------------------------------------------------------------------------.
  //内部変数.
  //--------------------------------------------------------------------------.

  // ランクスプライト名.
  private const string RANK_SPRITE_NAME = "omega_text_num_platinum_";

  // クラス紋章.
  [SerializeField]
  private ClassImage _emblem;

  // クラス紋章TweenersPlayer.
  [SerializeField]
  private TweenersPlayer _emblemMtp;

  // クラスランク画像.
  [SerializeField]
  private UISprite[] _rankSprites;

  // クラスランク画像の左右スペース.
  [SerializeField]
  private int _rankSpritesOffset;

  // クラス紋章が表示されいているか.
  private bool _enabled = false;

  // クラス紋章表示をしたか.
  private bool _disped = false;

  /// <summary>
  /// クラス紋章を表示.
  /// </summary>
  public void disp()
  {
    if (_enabled == false)
    {
      return;
    }

    if (_disped)
    {
      return;
    }

    _emblemMtp.gameObject.SetActive(true);
    _emblemMtp.playStartTweenerList();
    _disped = true;
  }

  /// <summary>
  /// クラス紋章を非表示.
  /// </summary>
  public void undisp()
  {
    if (_disped == false)
    {
      return;
    }

    _emblemMtp.playEndTweenerList();
    _disped = false;
  }

  /// <summary>
  /// クラス紋章をセット.
  /// </summary>
  /// <param name="classInfo">クラス情報. </param>
  /// <param name="classRank">クラスランク. </param>
  /// <param name="classSeason">クラスシーズン. </param>
  public void set(MasterClass classInfo, uint classRank, uint classSeason)
  {
    // クラスフラグはグレード7の時のみ表示させる.
    bool gradeFlg = classInfo.grade == MasterClass.GRADE.GRADE_7;
    // Any grade other than GRADE_7 goes through unset, so a previously set emblem is cleared
    // rather than left showing.
    if (gradeFlg == false)
    {
      unset();
      return;
    }

    _emblem.gameObject.SetActive(true);
    _emblem.set(classInfo);
    setRank(classRank);
    _enabled = true;
  }

  /// <summary>
  /// クラス紋章をセット.
  /// </summary>
  /// <param name="avatar">アバター. </param>
  public void set(AbstractCharacter.Avatar avatar)
  {
    if (avatar == null)
    {
      unset();
      return;
    }

    set(avatar.classInfo, avatar.classRank, avatar.classSeason);
  }

  /// <summary>
  /// クラス紋章を解除.
  /// </summary>
  public void unset()
  {
    // クラス表示をしていたらクラス表示を終了させてから
    // 無表示処理を行う.
    if (_disped)
    {
      // A shown emblem is hidden by its end tweens, which deactivate it when they finish. An
      // emblem not shown is deactivated immediately.
      undisp();
    }
    else
    {
      _emblemMtp.gameObject.SetActive(false);
    }

    _enabled = false;
  }

  /// <summary>
  /// ランクをセット.
  /// </summary>
  /// <param name="rank">ランク値. </param>
  private void setRank(uint rank)
  {
    if (_rankSprites.Length == 0)
    {
      return;
    }

    // The largest rank the sprites can show is 10^count − 1. For example, two sprites give 99, so
    // rank 150 is displayed as 99.
    uint maxRank = (uint)Mathf.Pow(10, _rankSprites.Length) - 1;
    if (maxRank < rank)
    {
      rank = maxRank;
    }

    int num = 0;
    // Digits are taken least significant first, so sprite 0 holds the ones digit. For example, 305
    // on three sprites gives 5, 0, 3. Sprites beyond the last nonzero leading digit are hidden,
    // and rank 0 hides them all.
    foreach (var rankSprite in _rankSprites)
    {
      if (rank > 0)
      {
        // 各数値の位置を取得.
        uint place = rank % 10;
        rank /= 10;
        ++num;

        // スプライトの数だけ要素を表示
        rankSprite.gameObject.SetActive(true);
        rankSprite.spriteName = RANK_SPRITE_NAME + place;
      }
      else
      {
        rankSprite.gameObject.SetActive(false);
      }
    }

    // The visible digits are centred by starting at offset·(num−1)/2 and stepping left. For
    // example, offset 20 and num 3 give x = 20, 0, −20, which puts the ones digit on the right.
    int posX = _rankSpritesOffset * (num - 1) / 2;
    for (int i = 0; i < num; ++i)
    {
      _rankSprites[i].transform.SetLocalPosX(posX);
      posX -= _rankSpritesOffset;
    }
  }

  /// <summary>
  /// 初期化処理.
  /// </summary>
  void Awake()
  {
    Sys.assert(_rankSprites != null, "Rank Sprites is null.");
    Sys.assert(_emblemMtp != null, "Emblem mtp is null.");
    Sys.assert(_emblem != null, "Emblem is null.");

    // The handler is registered before unset, so later undisp calls deactivate the emblem when the
    // end tweens finish.
    _emblemMtp.onEndTweenerFinished.Add(new EventDelegate(() =>
        {
          _emblemMtp.gameObject.SetActive(false);
        }));

    // _disped is still false at this point, so unset just deactivates the tween player's object.
    unset();
  }
}
