/*
 * Scroll-list cell that shows one costume choice: grade icon, class and costume names, an optional
 * ranking number and an asynchronously loaded image. updateView reads the bound CostumeChoices
 * item, resolves its master class by class id, grade and pattern, and refreshes each element. It
 * rebuilds the grade prefab only when the grade changed and reloads the image only when the shown
 * texture's name differs. The image handle is the shared state here: unloadImage releases it
 * before every new load and again in OnDestroy.
 */
using UnityEngine;

public class CostumeSelectScrollCell :
    OrderChoicesCell
{
    /// <summary>
    /// コスチュームセルのデータ
    /// </summary>
    public class Data
    {
        private uint _classId;
        private uint _pattern;
        private bool _exchanged;
        private uint _rank;
        private AbstractMasterAvatar.GENDER _gender;
        private uint _season;

        /// <summary>
        /// The constructor always overwrites this initial value with its classGrade argument.
        /// </summary>
        private MasterClass.GRADE _classGrade = MasterClass.GRADE.GRADE_1;
        
        /// <summary>
        /// Optional arguments default to pattern 1, not exchanged, rank 0 and season 0; the cell
        /// hides the ranking row for rank 0.
        /// </summary>
        public Data(
            uint classId,
            MasterClass.GRADE classGrade,
            AbstractMasterAvatar.GENDER gender,
            uint pattern = 1,
            bool exchanged = false ,
            uint rank = 0,
            uint season = 0)
        {
            _classId = classId;
            _classGrade = classGrade;
            _gender = gender;
            _pattern = pattern;
            _exchanged = exchanged;
            _rank = rank;
            _season = season;
        }

        public uint classId
        {
            get { return _classId; }
        }
        public MasterClass.GRADE classGrade
        {
            get { return _classGrade; }
        }
        public uint pattern
        {
            get { return _pattern; }
        }
        public bool exchanged
        {
            get { return _exchanged; }
        }
        public AbstractMasterAvatar.GENDER gender
        {
            get
            {
                return _gender;
            }
        }

        //ランキングクラスの順位
        public uint rank
        {
            get { return _rank; }
        }

        public uint season
        {
            get { return _season; }
        }

    }

    //-------------------------------------------------------------

    [SerializeField]
    protected UITexture _texture;

    [SerializeField]
    private GameObject _gradeParent;

    [SerializeField]
    private RankingGradeIcon.DISP_TYPE _dispType;

    [SerializeField]
    protected UILabel _className;

    [SerializeField]
    private UILabel _costumeName;

    [SerializeField]
    private GameObject _rankParent;

    [SerializeField]
    private UILabel _rank;

    // 画像読み込み中の表示
    [SerializeField]
    private CommonLoading _loadingIcon;

    private IHandle _imageHdl;
    private string _imageName = string.Empty;

    /// <summary>
    /// Numeric grade last used to build the grade prefab; it starts at 0, so the first update
    /// builds the prefab unless the grade converts to 0.
    /// </summary>
    private uint _grade;

    //-------------------------------------------------------------

    protected override void Start()
    {
        base.Start();

        Sys.assert(_texture != null, "texture is null.");
        Sys.assert(_gradeParent != null, "gradeParent is null.");
        Sys.assert(_className != null, "className is null.");
        Sys.assert(_costumeName != null, "costumeName is null.");
        Sys.assert(_rank != null, "rank is null.");
        Sys.assert(_loadingIcon != null, "loadingIcon is null.");
    }

    private void OnDestroy()
    {
        unloadImage();
    }

    //-------------------------------------------------------------

    protected override void updateView()
    {
        base.updateView();

        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

        // The cell's data must be a CostumeChoices; the item it wraps supplies every value shown
        // below.
        var choices = this.data as CostumeSelectScrollView.CostumeChoices;

        // グレードを更新
        {
            var classGrade = choices.item.classGrade;

            var gradeValue = (uint)classGrade;
            
            if (_grade != gradeValue)
            {
                UIClassGrade.setGradePrefab(_gradeParent.transform, classGrade, _dispType);
                _grade = gradeValue;
            }
        }

        var masterAvatar = SingletonBase<DataManager>.getInstance().masterAvatar;

        {
            var masterCls = masterAvatar.getClass(
                choices.item.classId,
                choices.item.classGrade,
                choices.item.pattern);

            _className.text = masterCls.name;
            _costumeName.text = masterCls.getCosName(choices.item.gender);

            //ランキングの順位表示ON
            _rank.text = (choices.item.rank > 0 ? choices.item.rank.ToString() : masterLocale.get(LocaleDef.GACHA.None).msg);
            
            // The ranking row is shown only for grade 7 classes with a non-zero rank; rank 3 at
            // grade 7 shows 3, while rank 3 at grade 6 hides the row.
            if (masterCls.grade == MasterClass.GRADE.GRADE_7 && choices.item.rank != 0)
            {
                _rankParent.SetActive(true);
                _rank.text = choices.item.rank.ToString();
            }
            else
            {
                _rankParent.SetActive(false);
            }

            var imageName = masterCls.getImagePath(choices.item.gender);

            // Reload only when no texture is shown or its name differs from the new path;
            // unloading first clears the handle so loadImage does not return early.
            if (_texture.mainTexture == null ||
                _texture.mainTexture.name != imageName)
            {
                unloadImage();
                loadImage(imageName);
            }
        }
    }

    private void loadImage(string imageName)
    {
        // A held handle blocks a new request, so callers must unload first.
        if (_imageHdl != null)
        {
            return;
        }

        _imageName = imageName;

        // The old texture is cleared and the loading indicator shown until the callback assigns a
        // matching texture.
        _texture.mainTexture = null;

        _loadingIcon.gameObject.SetActive(true);

        _loadingIcon.dispStart();

        _imageHdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture2D>(
            PathDef.TYPE.ITEM_CHANGE,
            imageName ,
            (tex) =>
        {
            // Unity's overloaded null check catches a cell destroyed while the load was in flight.
            if (this == null)
            {
                return;
            }

            if (tex == null)
            {
                return;
            }

            //存在しない画像
            if (tex.name != _imageName)
            {
                // Comparing with _imageName, the most recent request, also drops a texture that
                // arrives for an earlier name.
                return;
            }

            _texture.mainTexture = tex;
            _loadingIcon.dispEnd();
        });
    }

    private void unloadImage()
    {
        if (_imageHdl == null)
        {
            return;
        }

        ResourceManager manager = SingletonBaseWithGameObject<ResourceManager>.getInstance();
        // If no manager instance is returned, the handle is left as is and nothing is released.
        if (manager == null)
        {
            return;
        }

        manager.unload(_imageHdl);

        _imageHdl = null;
    }
}
