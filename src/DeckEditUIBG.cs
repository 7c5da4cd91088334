/*
 * Background panel for deck editing. It takes its anchors from a DeckEditUIBGParam and ignores
 * other parameter types. Its Start does not call base.Start, so the hide-on-end-tween handler is
 * not registered.
 */
using System;
using UnityEngine;

public class DeckEditUIBG : AbstractDeckEditUIObject
{
  [SerializeField]
  private UIWidget _widget;

  public DeckEditUIBG()
  {
  }

  public override void setParam(AbstractPrefabParam prefabParam)
  {
    DeckEditUIBGParam deckEditUiBgParam = prefabParam as DeckEditUIBGParam;
    if (deckEditUiBgParam == null)
      return;
    this._widget.setAncher(deckEditUiBgParam.leftAnchor, deckEditUiBgParam.rightAnchor, deckEditUiBgParam.bottomAnchor, deckEditUiBgParam.topAnchor);
  }

  protected override void Start()
  {
    Sys.assert(this._widget != null, "widget is null.");
  }
}
