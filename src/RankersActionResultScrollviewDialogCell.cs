/*
 * Draws one row of the ranker result list: character icon, name, class emblem, a card shown
 * through a child TempItemCell, and a request marker. The child TempItemCell is created in Awake.
 * Data holds the row's values, and its icon is filled in later through setCharaIcon. updateView
 * copies Data onto the widgets and records the card id and class type it drew. checkUpdateData
 * compares against those values to skip redraws.
 */
using System;
using UnityEngine;

public class RankersActionResultScrollviewDialogCell : AbstractScrollObject<RankersActionResultScrollviewDialogCell.Data>
{
	/// <summary>
	/// Row values for one cell. The icon starts unset and is supplied by setCharaIcon once loaded.
	/// </summary>
	public class Data
	{
        private DungeonPlay.REQUEST _dispMineRequest;
        public DungeonPlay.REQUEST dispMineRequest {
            get { return _dispMineRequest; }
        }

        private Texture _charaIcon;
        public Texture charaIcon { get { return _charaIcon; } }

        private AbstractCharacter _character;
        public AbstractCharacter character { get { return _character; } }
        
        private PossessionCard _card;
        public PossessionCard card { get { return _card; } }

        public Data(DungeonPlay.REQUEST dispMineRequest, AbstractCharacter character, PossessionCard card)
        {
			_dispMineRequest = dispMineRequest;
            _character = character;
            _card = card;
        }

        public void setCharaIcon(Texture icon)
        {
            _charaIcon = icon;
        }
    }

    [SerializeField]
    private UITexture _charaIcon;

    [SerializeField]
    private CommonLoading _loading;

    [SerializeField]
    private ClassImage _classEmblem;

    [SerializeField]
    private UILabel _charaName;

    [SerializeField]
    private Transform _cellParent;
    
    [SerializeField]
    private TempItemCell _cellPrefab;

    [SerializeField]
    private GameObject _request;

	// params
	private TempItemCell _tempItemCell;
    /// <summary>
    /// The card id and class type last drawn by updateView, which checkUpdateData compares against.
    /// </summary>
    private uint _dispCardId;
    private uint _dispClassType;

    /// <summary>
    /// _tempItemCell is created in Awake, so this must run after Awake. The factory receives that
    /// child cell so its callbacks can act on it.
    /// </summary>
    public void init(Func<TempItemCell, FoundTreasureIcon.Callbacks> createCallbacks)
    {
        _tempItemCell.init(createCallbacks(_tempItemCell));
    }

	private void Awake()
	{
        Sys.assert(_cellParent != null, "cellParent is null.");
        Sys.assert(_cellPrefab != null, "cellPrefab is null.");

        //--------------------------------
        //	TempItemCell 生成
        //--------------------------------
        var item = (GameObject)Instantiate(_cellPrefab.gameObject);
        // Passing false keeps the prefab's local position, rotation and scale under _cellParent.
        item.transform.SetParent(_cellParent, false);
        _tempItemCell = item.GetComponent<TempItemCell>();

		Sys.assert(_tempItemCell != null, "tempItemCell is null.");
    }

    protected override void Start()
    {
        base.Start();

        Sys.assert(_charaIcon != null, "charaIcon is null.");
        Sys.assert(_loading != null, "loading is null.");
        Sys.assert(_classEmblem != null, "classEmblem is null.");
        Sys.assert(_charaName != null, "charaName is null.");
        Sys.assert(_request != null, "request is null.");
    }

    protected override void updateView()
    {
        _charaIcon.mainTexture = data.charaIcon;
        _charaName.text = data.character.name;
        _classEmblem.set(data.character.avatar.classInfo);

        // While the icon is missing, the loading indicator is shown. Once the icon is set, its
        // GameObject is hidden.
        if (data.charaIcon == null)
        {
            _loading.disp(true);
        }
        else 
        {
            _loading.gameObject.SetActive(false);
        }
        
        _tempItemCell.setData(new TempItemCell.Data(data.card, data.character));
        // The request marker is active only when the card master's request reports isUp for the
        // row's dispMineRequest.
        _request.SetActive(data.card.data.m.request.isUp(data.dispMineRequest));

        _dispCardId = data.card.data.m.cardId; 
        _dispClassType = data.character.avatar.classInfo.type;
    }
    
    /// <summary>
    /// The method returns true, meaning redraw, while the cell has no texture. Otherwise it returns
    /// false only when the current data's class type and card id match what was last drawn.
    /// Example: card 100 and class 2 are drawn with no icon, so it returns true until an icon
    /// appears. After that, the same card and class return false.
    /// </summary>
    protected override bool checkUpdateData(RankersActionResultScrollviewDialogCell.Data Data)
    {
        if (_charaIcon.mainTexture == null)
        {
            return true;
        }

        if (data.character.avatar.classInfo.type == _dispClassType &&
            data.card.data.m.cardId == _dispCardId)
        {
            return false;
        }

        return true;
    }
}
