/*
 * Builds one panel for a class form of a player character. init turns on the grade markers for the
 * grades the character holds in that form. It then either greys the panel out with ranking art
 * when the form is not held, or queues a task that loads the avatar icon for the grade and pattern
 * of the matching entry. A click passes the form id to a callback whose boolean result goes
 * through the shared decide-button handling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvatarCategory : MonoBehaviour {
    [SerializeField]
    BoxCollider _collider = null;
    [SerializeField]
    UITexture _charaIcon = null;
    [SerializeField]
    UILabel _className = null;
    [SerializeField]
    GameObject[] _gradeObjs = null;
    [SerializeField]
    UISprite _baseSprite = null;
    [SerializeField]
    UIButtonCustom _decideButton = null;
    [SerializeField]
    RankingImage2D _rankingImage = null;

    /// <summary>
    /// Receives the form id on click; its return value is handed to clickDecideButtonProc.
    /// </summary>
    private Func<uint, bool> _clickCallback;
    private uint _typeId;


    public void init(ref TaskSystem.Tasks tasks, Func<uint, bool> onClick, PlayerCharacter chara, uint typeId) {
        Sys.assert(_collider != null, "collider is null.");
        Sys.assert(_charaIcon != null, "charaIcon is null.");

        _clickCallback = onClick;
        _typeId = typeId;

        // Defaults that matter only if no entry matches, which returns early anyway; otherwise
        // they end up holding the grade and pattern of the last matching entry, which need not be
        // the largest grade.
        MasterClass.GRADE maxGrade = MasterClass.GRADE.GRADE_1;
        uint maxPat = 1;
        List<PossessionClass> possessionClasses = chara.getClasses();
        EnumBit32<MasterClass.GRADE> exsistGrades = new EnumBit32<MasterClass.GRADE>();
        bool isFormDataFound = false;

        //自変身データから対象形態所持情報取得
        foreach (var possessionClass in possessionClasses) {
            if(_typeId != possessionClass.classId) {    //形態ID非一致はスキップ
                continue;
            }
            //一致したデータからグレード等取得
            exsistGrades.up(possessionClass.grade);
            maxGrade = possessionClass.grade;
            maxPat = possessionClass.pattern;
            isFormDataFound = true;
        }

        //グレード情報更新
        int index = 0;
        // Grade objects are matched to enum values by position: _gradeObjs[0] to the first GRADE
        // value, and so on; enum values beyond the array length are ignored.
        foreach (MasterClass.GRADE grade in EnumExtension.Values<MasterClass.GRADE>()) {
            if(_gradeObjs.Length <= index) {   //グレードとUI数が合ってない場合、中断
                break;
            }
            GameObject gradeObj = _gradeObjs[index];
            if (gradeObj != null) {
                gradeObj.SetActive(exsistGrades.isUp(grade));
            }
            ++index;
        }

        //保持してない形態は選択不可and保持していない旨表示
        if (!isFormDataFound) {
            _baseSprite.spriteName = "omega_panel_grey";

            _decideButton.enabled = false;
            _charaIcon.gameObject.SetActive(false);
            
            //ランキング画像読み込み
            MasterRanking ranking = DataManager.getInstance().masterRanking.get(_typeId);
            _rankingImage.set(ranking, AbstractRankingImage.TYPE.LARGE);
            _className.text = ranking.name;
            return;
        }

        //イメージ画像読み込み
        AvatarIconManager im = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
        AbstractCharacter.Avatar avatar = MasterAvatarDriver.createAvatarByClassGrade(chara.avatar, _typeId, maxGrade, maxPat);
        _className.text = avatar.classInfo.name;
        bool onLoaded = false;
        // The icon load runs inside a task whose poll returns CONTINUE until the texture callback
        // sets onLoaded, so the caller's task list completes only after every panel's icon has
        // arrived.
        tasks.Add(new Task(delegate () {
            im.create(avatar, (Texture tex) => {
                _charaIcon.mainTexture = tex;
                onLoaded = true;
            });
        }, delegate () {
            if (!onLoaded) {
                return TaskSystem.RESULT.CONTINUE;
            }
            return TaskSystem.RESULT.SUCCESS;
        }));
    }
    public void onClick() {
        Sys.assert(_clickCallback != null, "Click Call Back is none.");
        UIInteractionUtils.clickDecideButtonProc(() => {
            return _clickCallback(_typeId);
        });
    }

    /// <summary>
    /// Besides setting the collider size, asserts the serialized references, including that there
    /// is exactly one grade object per GRADE value.
    /// </summary>
    public void setClliderSize(Vector3 size) {
        Sys.assert(_collider != null, "collider is null.");
        Sys.assert(_gradeObjs != null, "gradeObjs is null.");
        Sys.assert(_gradeObjs.Length == EnumExtension.Length<MasterClass.GRADE>(), "gradeObjs length error.");
        Sys.assert(_rankingImage != null, "rankigImage is null.");

        _collider.size = size;
    }
}
