/// <summary>
/// カード効果処理をまとめたクラスです.
/// </summary>
public static partial class CardFunc {
  //===========================================================================
  /// <summary>
  /// 効果処理の戻り値です.
  /// </summary>
  public enum RESULT {
    /// <summary>
    /// バトルをそのまま継続.
    /// </summary>
    CONTINUE,

    /// <summary>
    /// バトルを終了.
    /// </summary>
    END
  }

  //===========================================================================
  /// <summary>
  /// 効果処理のデリゲートです.
  /// </summary>
  private delegate RESULT EffectFunc(TaskSystem.Tasks destTasks, GameSceneRoot scene,
    ISceneUnit invoker, Target target, string[] values);

  //===========================================================================
  /// <summary>
  /// 効果處理の移動系オプションの実行結果です.
  /// </summary>
  private enum MOVE_OPT_RESULT {
    /// <summary>
    /// なにも行わない.
    /// </summary>
    NONE,

    /// <summary>
    /// 直前の効果をキャンセルしてN歩前に戻る.
    /// </summary>
    BACK_PREV,

    /// <summary>
    /// 移動を中断する.
    /// </summary>
    STOP
  }

  //===========================================================================
  /// <summary>
  /// 効果射生成デリゲートです.
  /// </summary>
  private delegate AbstractFunc CreateFunc();

  //===========================================================================
  /// <summary>
  /// 再使用可能になるターンを更新するデリゲートです.
  /// </summary>
  private delegate void AddReloadWaitProc(PossessionCard card, uint turn);

  //===========================================================================
  /// <summary>
  /// 条件判定の対象種別です.
  /// </summary>
  private enum CONDITION_TARGET {
    /// <summary>
    /// ターゲット.
    /// </summary>
    UNIT,

    /// <summary>
    /// 操作プレイヤー.
    /// </summary>
    PLAYER,

    /// <summary>
    /// 操作プレイヤー以外.
    /// </summary>
    ENEMY
  }

  //===========================================================================
  /// <summary>
  /// バトルのサブスキルの再使用可能になるターンを更新する機能です.
  /// </summary>
  private partial class ShortenReloadTime : AbstractBattleSubSkillFunc {
    /// <summary>
    /// リロード待機時間を回復します。
    /// </summary>
    /// <param name="character">リロード時間の回復を行うキャラクター</param>
    private void recoverReloadWait(PlayerCharacter character) {
      // Only these four card kinds are swept; reloading cards of any other master type keep their
      // full wait.
      MasterCard.TYPE[] masterTypes = new MasterCard.TYPE[] {
        MasterCard.TYPE.MOVE,
        MasterCard.TYPE.SOLO,
        MasterCard.TYPE.COOP,
        MasterCard.TYPE.BATTLE
      };

      // Both deck and class cards are covered, so a character's class cards recover alongside the
      // deck.
      PossessionCard.TYPE[] possessionTypes = new PossessionCard.TYPE[] {
        PossessionCard.TYPE.DECK,
        PossessionCard.TYPE.CLASS
      };

      // Each master and possession pair is queried on its own, four times two giving eight lookups
      // per character; a card is reached only through the pair that matches it.
      foreach(MasterCard.TYPE masterType in masterTypes) {
        foreach(PossessionCard.TYPE possesstionType in possessionTypes) {
          foreach(PossessionCard card in character.getReloadingCards(masterType, possesstionType)) {
            // Every reloading card found gets the same recovery amount from this skill's turn
            // value, whatever its remaining wait.
            card.recoverReloadWait(_turn);
          }
        }
      }
    }
  }
}
