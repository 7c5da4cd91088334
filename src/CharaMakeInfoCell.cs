/*
 * Configures one character-creation info cell: an optional icon plus a styled text label, both
 * driven by a font property object. `init` copies text, outline, size, gradient and pivot settings
 * onto the label. It loads the icon only when there is text, and otherwise marks the icon with a
 * placeholder sprite name. `isLoaded` reports ready once that placeholder is set or the icon load
 * has finished, so callers can poll it after `init`.
 */
using UnityEngine;

public class CharaMakeInfoCell : AbstractCharaMakeUIObject {
  //--------------------------------------------------------------------------------------------------
  // 定数定義
  //--------------------------------------------------------------------------------------------------
    private readonly string NULL_ICON = "null_icon";
  //--------------------------------------------------------------------------------------------------
  // enum定義		
  //--------------------------------------------------------------------------------------------------

  //--------------------------------------------------------------------------------------------------
  // クラス定義	
  //--------------------------------------------------------------------------------------------------

  //--------------------------------------------------------------------------------------------------
  // public 変数 
  //--------------------------------------------------------------------------------------------------
  public override bool isLoaded
  {
    // The cell counts as loaded in two cases: no icon was requested (the placeholder name is set),
    // or the icon's load has completed.
    get
    {
        // `init` sets `NULL_ICON` when the text is empty, so this short-circuits before
        // `isLoading` is read for an icon that never started loading.
        return _icon.spriteName == NULL_ICON || _icon.isLoading == false;
    }
  }

  //--------------------------------------------------------------------------------------------------
  // public 関数 
  //--------------------------------------------------------------------------------------------------
  public void init(string iconPath, IAtkFontProp prop, uint index) {
    // `index` is the cell's position in its list. It picks an entry from `_colorOffsets` and
    // scales the grey passed to the colour helper.
    AtkFontText text = prop.fontText;
    UILeadingType leadingType = prop.leadingType;
    // The text string doubles as the sprite name inside `iconPath`. Empty text therefore means
    // there is nothing to load, and the placeholder name is used instead.
    if (!string.IsNullOrEmpty(text.text)) {
      _icon.LoadSprite(iconPath, text.text);
    }
    else {
      _icon.spriteName = NULL_ICON;
    }
    _text.text = text.text;
    _text.outlineWidth = text.outlineSize;
    _text.outlineColor = text.outlineColor;
    // An outline effect is enabled only for a positive outline size, so a size of 0 leaves the
    // label unstyled.
    _text.effectStyle = text.outlineSize > 0 ? UILabel.Effect.Outline : UILabel.Effect.None;
    // The label's current modifier is kept unless the branch below replaces it with `None`.
    UILabel.Modifier modifier = _text.modifier;
    // The colour is recomputed when the property forces it or when the label already has a
    // modifier. In either case the modifier is cleared, so the computed colour shows as set.
    if (prop.isForceModifyColor || _text.modifier != UILabel.Modifier.None) {
      modifier = UILabel.Modifier.None;
      uint colorOffset = MasterFinder<MasterOffset>.Instance.find(text.color.enumValue).indexOffset;
      if (_colorOffsets != null) {
        // A serialized offset table overrides the master offset and repeats by index. For example,
        // with 3 entries, index 4 uses entry 4 % 3 = 1.
        colorOffset = _colorOffsets[index % _colorOffsets.Length];
      }
      // The second colour is a grey of 0.15 per index on each channel. For example, index 2 gives
      // (0.3, 0.3, 0.3). Index 0 gives black.
      _text.color = ColorUtil.changeColorFromBase(text.color.color, new Color(0.15f * index,0.15f * index,0.15f * index), (uint)colorOffset);
    }
    _text.fontSize = (int)text.fontSize;
    _text.modifier = modifier;
    // Each known leading type resets the label's local y to 0 and sets the matching pivot. Unknown
    // types leave position and pivot untouched.
    switch (leadingType) {
      case UILeadingType.BOTTOM: {
        _text.transform.localPosition = new Vector2(_text.transform.localPosition.x, 0);
        _text.pivot = UIWidget.Pivot.Bottom;
        break;
      }
      case UILeadingType.CENTER: {
        _text.transform.localPosition = new Vector2(_text.transform.localPosition.x, 0);
        _text.pivot = UIWidget.Pivot.Center;
        break;
      }
      case UILeadingType.TOP: {
        _text.transform.localPosition = new Vector2(_text.transform.localPosition.x, 0);
        _text.pivot = UIWidget.Pivot.Top;
        break;
      }
      default: {
        break;
      }
    }
    // The label is marked changed before the size adjustment, so the helper works on the new text
    // and font size.
    _text.MarkAsChanged();
    Sys.setLabelSizeAdjust(_text, 10);
    _text.applyGradient = text.isGradient;
    _text.gradientBottom = text.gradientBottom;
    _text.gradientTop = text.gradientTop;
    // The cell is shown only after every label and icon setting has been applied.
    setActive(true);
  }

  //--------------------------------------------------------------------------------------------------
  // privete 変数 
  //--------------------------------------------------------------------------------------------------
  [SerializeField]
  UILabel _text;
  [SerializeField]
  CustomTexture _icon;
  [SerializeField]
  uint[] _colorOffsets;

  //--------------------------------------------------------------------------------------------------
  // privete 関数 
  //--------------------------------------------------------------------------------------------------

  //--------------------------------------------------------------------------------------------------
  // Unityイベント
  //--------------------------------------------------------------------------------------------------
  protected override void Start() {
    base.Start();
    Sys.assert(_text != null, "text is null.");
    Sys.assert(_icon != null, "icon is null.");
  }

}
