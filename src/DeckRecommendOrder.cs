/*
 * Dialog choice that builds a recommended deck from a DeckRecommend setting. Its label starts as
 * the setting's master name.
 */
using System;
using System.Collections.Generic;

public class DeckRecommendOrder : ICommonDialogRecommendOrder
{
  private string _label;
  private DeckRecommend _setting;
  private List<Card> _cards;
  private int _maxCount;
  private Action<List<Card>> _createDeck;

  public DeckRecommendOrder(DeckRecommend setting, List<Card> cards, int maxCount, Action<List<Card>> createDeck)
  {
    this._setting = setting;
    this._label = setting.m.name;
    this._cards = cards;
    this._maxCount = maxCount;
    this._createDeck = createDeck;
  }

  public string label
  {
    get
    {
      return this._label;
    }
    set
    {
      this._label = value;
    }
  }

  /// <summary>
  /// Asks the setting for a selection of at most the given count from the cards, then hands the
  /// result to the create callback.
  /// </summary>
  public void exec()
  {
    this._createDeck(this._setting.get(this._cards, this._maxCount));
  }
}
