/*
 * Result list cell that builds on the costume selection cell to mark exchanged costumes.
 * updateView shows the sold overlay and price for exchanged items and tints the cell with the sold
 * colours. Deselecting a cell reapplies the tint, so an exchanged cell does not keep the selected
 * look.
 */
using UnityEngine;

public class GachaResultScrollCell : CostumeSelectScrollCell {
  [SerializeField]
  private UIWidget _selledObjParent = null;
  [SerializeField]
  private UILabel  _selledPrice = null;
  [SerializeField]
  private Color     _selledBaseColor = Color.grey;
  [SerializeField]
  private Color   _selledObjColor = Color.grey;
	//------------------------------------------------------------
	// IScrollRenderUnit
	//------------------------------------------------------------
	public override bool selected {
		set {
      // The base setter runs first so its selection colours are already applied before an
      // exchanged cell is recoloured; a selected cell keeps the base look.
      base.selected = value;
      if (!value) {
        // 交換済みは消えろ
        CostumeSelectScrollView.CostumeChoices saveData = base.data as CostumeSelectScrollView.CostumeChoices;
        changeColorObj(saveData.item.exchanged);
      }
		}
	}
	
	//------------------------------------------------------------
	// monobehaviour
	//------------------------------------------------------------
  protected override void Start() {
    base.Start();
    Sys.assert(_selledObjParent != null, "selledObjParent is null.");
    Sys.assert(_selledPrice     != null, "selledPrice is null.");
  }

	protected override void updateView() {
		base.updateView();

    CostumeSelectScrollView.CostumeChoices saveData = base.data as CostumeSelectScrollView.CostumeChoices;

    // For an exchanged item, the price label shows the exchangeRate of the MasterClass looked up
    // by its classId, grade and pattern. Otherwise the overlay is hidden and the label text is
    // left as it was.
    bool state = saveData.item.exchanged;
    _selledObjParent.gameObject.SetActive(state);
    changeColorObj(state);

    if (state) {
      MasterAvatarDriver avatarDriver = SingletonBase<DataManager>.getInstance().masterAvatar;
      MasterClass classInfo = avatarDriver.getClass(saveData.item.classId, saveData.item.classGrade, saveData.item.pattern);

      _selledPrice.text = classInfo.exchangeRate.ToString();
    }
	}

  // 状態に応じて色を変更する
  private void changeColorObj(bool isChange) {
    // Unexchanged cells only reset the name and texture to white; the sprite and button colours
    // stay as the base class set them.
    if (!isChange) {
      // 変化なし
      _className.color = Color.white;
      _texture.color = Color.white;
      return;
    }
    // 売却済みの色に染める
    _sprite.color = _selledBaseColor;
    setButtonColor(_selledBaseColor);
    _className.color = _selledObjColor;
    _texture.color = _selledObjColor;
  }
}
