/*
 * Dropdown choice cell that shows a grade as a sprite instead of text. After the base view update,
 * it reads the grade filter; when the grade differs from the last one shown, it swaps the sprite
 * and clears the label.
 */
using UnityEngine;

public class GradeChoicesCell : OrderChoicesCell
{
    [SerializeField]
    private UISprite _gradeSprite; //!< ドロップダウンに登録されているランク別のスプライト

    private MasterClass.GRADE _grade;


    // 初期化処理
    protected override void Start()
    {
        base.Start();
        Sys.assert(_gradeSprite != null, "gradeSprite is null.");
    }

    // ビューの更新処理
    protected override void updateView()
    {
        base.updateView();

        AvatarFilterGrade filter = (AvatarFilterGrade)data;
        if (filter.grade != _grade)
        {
            _grade = filter.grade;
            _gradeSprite.spriteName = MasterClass.getGradeParam(_grade).imageName;
            _label.text = string.Empty;
        }
    }
}
