/*
 * Choice cell showing a class icon and its grade. It expects its data to be an
 * AvatarUICenterObject.ClassChoices. While that item's icon texture is missing a loading indicator
 * is shown, and Update swaps in the texture once the item supplies it.
 */
using UnityEngine;

public class AvatarIcon : OrderChoicesCell {
    [SerializeField]
    UITexture _charaIcon = null;
    [SerializeField]
    GameObject _gradeParent = null;
    [SerializeField]
    RankingGradeIcon.DISP_TYPE _dispType;

    [SerializeField]
    CommonLoading _loadingIcon = null;

    public override bool selected {
        set {
            base.selected = value;
        }
    }

    protected override void Start() {
        base.Start();
        Sys.assert(_charaIcon != null, "charaIcon is null.");
        Sys.assert(_gradeParent != null, "gradeParent is null.");
    }

    protected override void updateView() {
        base.updateView();
        AvatarUICenterObject.ClassChoices item = this.data as AvatarUICenterObject.ClassChoices;

        _charaIcon.mainTexture = item.charaIcon;
        _loadingIcon.disp(item.charaIcon == null);

        UIClassGrade.setGradePrefab(_gradeParent.transform, item.item.grade, _dispType);
    }

    void Update() {
        AvatarUICenterObject.ClassChoices item = this.data as AvatarUICenterObject.ClassChoices;
        // Checked each frame because the texture can arrive after updateView; it is applied once,
        // while the loading indicator is still playing.
        if (item.charaIcon != null && _loadingIcon.isPlaying) {
            _loadingIcon.dispEnd();
            _charaIcon.mainTexture = item.charaIcon;
        }
    }
}
