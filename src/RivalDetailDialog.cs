/*
 * Compares the player's current character with a rival in one ranking. It shows names, the class
 * for the rival's grade, a next-grade icon, two rank icons placed on a grade ladder, a balloon
 * message with the rank gap, and a 3D rival model drawn by the overlay camera. initDialog does the
 * immediate setup and queues three loads (two avatar icons and the model) into one TaskSystem.
 * Each task polls a flag that its load callback sets, and Update drives the queue every frame.
 * onEnd sets _isEnded so that a model arriving later is released in its callback instead of
 * attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class RivalDetailDialog : AbstractDialog<RivalDetailDialogParam>
{
    protected const int BASE_ANIM_LAYER = 0;

    [Serializable]
    public class Grade
    {
        public string _key = string.Empty;
        public Transform _posV = null;
        public Color _color = Color.white;

        public Grade(string key)
        {
            _key = key;
        }
    }

    [Serializable]
    private class Icon
    {
        [SerializeField]
        private GameObject _cell = null;

        [SerializeField]
        private UILabel _name = null;

        [SerializeField]
        private UILabel _rankPoint = null;

        [SerializeField]
        private UITexture _charaIcon = null;

        /// <summary>
        /// Name and rank text are always set. Position and color change only when a grade key
        /// matches, and the first match wins.
        /// </summary>
        public void setRankingInfo
        (
            AbstractCharacter character,
            RankingSeason season,
            uint rank,
            Grade[] grades
        )
        {
            _name.text = character.name;
            _rankPoint.text = rank.ToString();

            RankingGrade rankingGrade = RankingGrade.getByRank(season, rank);
            Grade targetGrade = null;
            foreach (Grade g in grades)
            {
                if (rankingGrade.key == g._key)
                {
                    targetGrade = g;
                    break;
                }
            }

            if (targetGrade == null)
            {
                return;
            }

            _cell.transform.SetPosY(targetGrade._posV.position.y);
            _rankPoint.color = targetGrade._color;
        }

        public void setIconTexture(Texture tex)
        {
            _charaIcon.mainTexture = tex;
        }
    }

    [SerializeField]
    private UIWidget _renderingArea;

    [SerializeField]
    private UILabel _charaName;

    [SerializeField]
    private UILabel _className;

    [SerializeField]
    private GameObject _nextGradeParent;

    [SerializeField]
    private Icon _mineIcon = new Icon();

    [SerializeField]
    private Icon _rivalIcon = new Icon();

    /// <summary>
    /// Default ladder of seven keys; lookup scans in order and takes the first match, so duplicate
    /// keys after the first are never used.
    /// </summary>
    [SerializeField]
    private Grade[] _grades = new Grade[] {
        new Grade("grade7"),
        new Grade("grade6"),
        new Grade("grade5"),
        new Grade("grade4"),
        new Grade("grade3"),
        new Grade("grade2"),
        new Grade("grade1"),
    };

    [SerializeField]
    private RankingGradeIcon.DISP_TYPE _gradeIconDispType = RankingGradeIcon.DISP_TYPE.NORMAL;

    [SerializeField]
    private AvatarSkillWindow _skillWindow;

    [SerializeField]
    private UILabel _balloonLabel;

    [SerializeField]
    private Vector3 _cameraPos = Vector3.zero;

    [SerializeField]
    private Vector3 _cameraRot = Vector3.zero;

    [SerializeField]
    private GameObject _overlayNear2d;

    private CharacterModel _avatar;

    private bool _isEnded = false;

    private static readonly CharacterModel.RESOURCE[] RESOURCES =
    {
        CharacterModel.RESOURCE.AVATAR,
        CharacterModel.RESOURCE.ANIM,
    };

    /// <summary>
    /// Picks the UI animation resource by the rival avatar's gender.
    /// </summary>
    private static readonly Hashtable ANIM = new Hashtable
    {
        { AbstractMasterAvatar.GENDER.MALE , "p_anim_ui_male" },
        { AbstractMasterAvatar.GENDER.FEMALE , "p_anim_ui_female" },
    };

    protected static readonly int IDLE_ANIM_HASH = Animator.StringToHash("Base Layer.idle");
    protected static readonly int DEAD_ANIM_HASH = Animator.StringToHash("Base Layer.death");

    /// <summary>
    /// Driven by Update; the tasks that initDialog adds make progress only while this component
    /// updates.
    /// </summary>
    private TaskQueue _taskQ = new TaskQueue(null, null);

    public void onClickAvatarSkill()
    {
        // Opens the skill window when it is not showing and closes it otherwise, with the matching
        // sounds.
        UIInteractionUtils.clickSwitchButtonProc(
            () => !_skillWindow.isView,
            _skillWindow.dispStart,
            _skillWindow.dispEnd,
            null,
            SoundDef.SE_COMMON.COMMON_FADE_IN,
            SoundDef.SE_COMMON.COMMON_FADE_OUT,
            SoundDef.SE_COMMON.COMMON_CANCEL
        );
    }

    protected override void onEnd()
    {
        base.onEnd();
        // The caller's end callback runs before the model is released.
        if (param.onEnd != null)
        {
            param.onEnd();
        }

        // _avatar is only set in its model callback; a model that arrives after this is released there.
        _isEnded = true;
        if (_avatar != null)
        {
            _avatar.destroy();
            _avatar.unload(RESOURCES);
        }
    }

    protected override IEnumerator initDialog()
    {
        Sys.assert(_renderingArea != null, "renderingArea is null.");
        Sys.assert(_charaName != null, "charaName is null.");
        Sys.assert(_className != null, "className is null.");
        Sys.assert(_nextGradeParent != null, "nextGradeParent is null.");
        Sys.assert(_mineIcon != null, "mineCharaName is null.");
        Sys.assert(_rivalIcon != null, "mineCharaRank is null.");
        Sys.assert(_skillWindow != null, "skillWindow is null.");
        Sys.assert(_overlayNear2d != null, "overlayNear2d is null.");

        AbstractCharacter rival = param.rival;
        uint rankingId = param.rankingId;

        DataManager dm = SingletonBase<DataManager>.getInstance();
        MasterLocaleDriver ml = dm.masterLocale;
        RankingSeason season = dm.ranking.getCurrentSeason();

        Player player = dm.player.getMine();
        PlayerCharacter mineChara = player.getCurrentPlayerCharacter();
        uint mineRank = 0;
        // Rank 0 means no rank held; the join rank fills in for the player, while the rival keeps
        // 0.
        if (mineChara.isExistRanking(rankingId))
        {
            mineRank = mineChara.getRanking(rankingId).displayRank;
        }
        if (mineRank == 0) //保持してなければ、ここで加入ランクを表示.
        {
            mineRank = season.getRanking(rankingId).joined;
        }

        uint rivalRank = 0;
        if (rival.isExistRanking(rankingId))
        {
            rivalRank = rival.getRanking(rankingId).displayRank;
        }

        // The rival's rank alone decides the grade, and so the class and next-grade icon shown.
        RankingGrade rankingGrade = RankingGrade.getByRank(season, rivalRank);

        // Class
        MasterAvatarDriver masterAvatar = SingletonBase<DataManager>.getInstance().masterAvatar;
        MasterClass.GRADE masterGrade = RankingGrade.getTargetClassGrade(rankingGrade);
        // The ranking id doubles as the class id, with pattern 1.
        MasterClass masterClass = masterAvatar.getClass(rankingId, masterGrade, 1);
        Sys.assert(masterClass != null, "class get failed. class id:" + rankingId + " grade: " + masterGrade + " pattern:" + 1);

        _charaName.text = rival.name; // 名前
        _className.text = masterClass.name; // クラス名

        // 次のランク
        UIClassGrade.setGradePrefab(_nextGradeParent.transform, rankingGrade, _gradeIconDispType);

        // The three loads share one TaskSystem, each finishing when its captured flag is set.
        TaskSystem avatarTasks = new TaskSystem(null, null);
        bool isEndCreateRivalIcon = false;
        // アイコン
        _rivalIcon.setRankingInfo(rival, season, rivalRank, _grades);
        avatarTasks.add(new Task(() =>
        {
            AvatarIconManager manager = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
            manager.create(rival,
                tex =>
                {
                    _rivalIcon.setIconTexture(tex);
                    isEndCreateRivalIcon = true;
                }
            );

        },
        () => isEndCreateRivalIcon ? TaskSystem.RESULT.FINISH : TaskSystem.RESULT.LOOP
        ));

        // アイコン
        bool isEndCreateMineIcon = false;
        _mineIcon.setRankingInfo(mineChara, season, mineRank, _grades);
        avatarTasks.add(new Task(() =>
        {
            AvatarIconManager manager = SingletonBaseWithGameObject<AvatarIconManager>.getInstance();
            manager.create(mineChara,
                tex =>
                {
                    _mineIcon.setIconTexture(tex);
                    isEndCreateMineIcon = true;
                }
            );

        },
        () => isEndCreateMineIcon ? TaskSystem.RESULT.FINISH : TaskSystem.RESULT.LOOP
        ));

        // アバター
        bool isEndCreateRivalAvatar = false;
        avatarTasks.add(new Task(() =>
        {
            AbstractCharacter.Avatar avatar = MasterAvatarDriver.createAvatarByRank(rival.avatar, season, rankingId, rivalRank);
            CharacterModelUtils.createCharacterModel(rival.name, avatar, RESOURCES, model =>
            {
                // The dialog already ended, so the late model is released instead of attached.
                if (_isEnded)
                {
                    model.destroy();
                    model.unload(RESOURCES);
                    return;
                }
                // Parenting to the dialog plus the OVERLAY_3D layer makes the camera set up below
                // draw the model.
                model.root.transform.parent = transform;
                model.root.SetLayerRecursively((int)CameraManager.LAYER.OVERLAY_3D);
                _avatar = model;
                isEndCreateRivalAvatar = true;
            },
            new CharacterModel.AdditionalResourceInfo((string)ANIM[rival.avatar.gender], "w_gun_01", "p_circle_shadow"), false);
        },
        () => isEndCreateRivalAvatar ? TaskSystem.RESULT.FINISH : TaskSystem.RESULT.LOOP
        ));

        _taskQ.add(avatarTasks);

        _skillWindow.setData(masterClass);

        //吹き出し
        string gradeStr = ml.get(MasterClass.getGradeParam(masterGrade).rankNameDef).msg;
        // Ranks are unsigned, so the larger value is always subtracted from. Example: mine 3 and
        // rival 10 use the 0346 text with 7; mine 10 and rival 3 use 0345 with 7; equal ranks give
        // 0.
        if (mineRank < rivalRank)
        {
            _balloonLabel.text =
                UIFormat.replaceDiffRank
                (
                    ml.get(LocaleDef.RANKERS_UNION_BASE.Language_0346).msg,
                    mineChara.name, rival.name, (rivalRank - mineRank).ToString(),
                    gradeStr
                );
        }
        else
        {
            _balloonLabel.text =
                UIFormat.replaceDiffRank
                (
                    ml.get(LocaleDef.RANKERS_UNION_BASE.Language_0345).msg,
                    mineChara.name, rival.name, (mineRank - rivalRank).ToString(),
                    gradeStr
                );
        }

        // カメラセット
        Camera camera = SingletonBaseWithGameObject<CameraManager>.getInstance().getCamera(
            CameraManager.LAYER.OVERLAY_3D);
        // Places the overlay camera from the serialized pose and clips its viewport to the
        // rendering widget.
        camera.transform.position = _cameraPos;
        camera.transform.rotation = Quaternion.Euler(_cameraRot);
        CameraUtils.setViewportFromUIWidget(_renderingArea, camera);
        yield break;
    }

    protected override void preStartAnim()
    {
        // Moves the overlay onto the near 2D layer before the base start animation plays.
        _overlayNear2d.SetLayerRecursively((int)CameraManager.LAYER.OVERLAY_NEAR_2D);
        base.preStartAnim();
    }

    private void Update()
    {
        _taskQ.execute();
    }

    protected override bool close(System.Action callback = null)
    {
        // The caller's callback runs first, then the skill window is closed.
        return base.close(() =>
        {
            callCallback(callback);
            _skillWindow.dispEnd();
        });
    }

    private void setGrade(RankingGrade grade, Transform parent)
    {
        ResourceManager resManager = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        // Loads the prefab named "Icon" plus the camel-cased grade key, puts it under the parent
        // and applies the display type.
        resManager.loadAsync<GameObject>(PathDef.PACK_TYPE.PLAYER, "Icon" + grade.key.ToCamelCase(true),
            prefab =>
            {
                Sys.assert(prefab != null, "Load failed prefab");
                GameObject icon = Instantiate(prefab) as GameObject;
                Sys.assert(icon != null, "Failed instantiate");
                icon.transform.SetParent(parent, false);

                RankingGradeIcon rankingGradeIcon = icon.GetComponent<RankingGradeIcon>();
                Sys.assert(rankingGradeIcon != null, "Failed GetComponent()");

                rankingGradeIcon.setType(_gradeIconDispType);
            }
        );
    }
}
