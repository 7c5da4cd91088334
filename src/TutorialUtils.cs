/*
 * Reports the item tutorial as finished when ID_244 or ID_246 is completed, or, failing both, when
 * ID_359 is completed.
 */
using UnityEngine;

/// <summary> チュートリアル用のユーティリティ </summary>
public static class TutorialUtils {
  /// <summary> アイテムチュートリアルが終わったかどうかを確認する(タイミング式も含まれる) </summary>
  public static bool isCompletedItemTutorial(PlayerTutorialState turorialState) {
    return isCompletedTutorialWithEnd(turorialState, TutorialDef.ID.ID_244, TutorialDef.ID.ID_246);
  }


  /// <summary> 保てのチュートリアルが終了したかどうか(できれば定数使いたくないので、単発用) </summary>
  static bool isCompletedTutorialWithEnd(PlayerTutorialState tutorialState, params TutorialDef.ID[] ids) {
    // Any single listed ID is enough; with an empty list only the ID_359 check decides.
    foreach (var id in ids) {
      if (tutorialState.isComplete(id)) {
        return true;
      }
    }
    // 終了したことを確認
    return tutorialState.isComplete(TutorialDef.ID.ID_359);
  }
}
