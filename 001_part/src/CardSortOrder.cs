using System;
using System.Collections;

/// <summary>
/// A chosen sort category plus direction; the static tables below are keyed first by category, then
/// by order.
/// </summary>
public class CardSortOrder : IOrderChoices, ISortOrder<CardSortOrder.SORT_CATEGORY, CardSortOrder.SORT_ORDER>
{
  public static readonly Hashtable SORT_CATEGPRY_NAME = new Hashtable()
  {
    {
      (object) CardSortOrder.SORT_CATEGORY.GET,
      (object) LocaleDef.COMMON.SORT_GET
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.ID,
      (object) LocaleDef.COMMON.SORT_ID
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.NAME,
      (object) LocaleDef.COMMON.SORT_NAME
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.RARITY,
      (object) LocaleDef.COMMON.SORT_RARITY
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.RELOAD,
      (object) LocaleDef.COMMON.SORT_RELOAD
    }
  };
  public static readonly Hashtable SORT_ORDER_SYMBOL = new Hashtable()
  {
    {
      (object) CardSortOrder.SORT_ORDER.GREATER,
      (object) LocaleDef.COMMON.SORT_UP_SYMBOL
    },
    {
      (object) CardSortOrder.SORT_ORDER.LESS,
      (object) LocaleDef.COMMON.SORT_DOWN_SYMBOL
    }
  };
  /// <summary>
  /// Per category and order, the locale key shown as the order name; NAME GREATER reads as Z to A
  /// because its comparer sorts ascending by reading.
  /// </summary>
  public static readonly Hashtable SORT_ORDER_STRING = new Hashtable()
  {
    {
      (object) CardSortOrder.SORT_CATEGORY.GET,
      (object) new Hashtable()
      {
        {
          (object) CardSortOrder.SORT_ORDER.GREATER,
          (object) LocaleDef.COMMON.SORT_NEWEST
        },
        {
          (object) CardSortOrder.SORT_ORDER.LESS,
          (object) LocaleDef.COMMON.SORT_OLDEST
        }
      }
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.ID,
      (object) new Hashtable()
      {
        {
          (object) CardSortOrder.SORT_ORDER.GREATER,
          (object) LocaleDef.COMMON.SORT_LARGER
        },
        {
          (object) CardSortOrder.SORT_ORDER.LESS,
          (object) LocaleDef.COMMON.SORT_SMALLER
        }
      }
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.NAME,
      (object) new Hashtable()
      {
        {
          (object) CardSortOrder.SORT_ORDER.GREATER,
          (object) LocaleDef.COMMON.SORT_ZA
        },
        {
          (object) CardSortOrder.SORT_ORDER.LESS,
          (object) LocaleDef.COMMON.SORT_AZ
        }
      }
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.RARITY,
      (object) new Hashtable()
      {
        {
          (object) CardSortOrder.SORT_ORDER.GREATER,
          (object) LocaleDef.COMMON.SORT_PHT
        },
        {
          (object) CardSortOrder.SORT_ORDER.LESS,
          (object) LocaleDef.COMMON.SORT_TPH
        }
      }
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.RELOAD,
      (object) new Hashtable()
      {
        {
          (object) CardSortOrder.SORT_ORDER.GREATER,
          (object) LocaleDef.COMMON.SORT_SMALLER_TURN
        },
        {
          (object) CardSortOrder.SORT_ORDER.LESS,
          (object) LocaleDef.COMMON.SORT_LARGER_TURN
        }
      }
    }
  };
  /// <summary>
  /// Comparisons indexed by category then order; every category needs both GREATER and LESS entries
  /// or the lookup returns null.
  /// </summary>
  public static readonly Hashtable SORT_FUNCS = new Hashtable()
  {
    {
      (object) CardSortOrder.SORT_CATEGORY.GET,
      (object) new Hashtable()
      {
        {
          (object) CardSortOrder.SORT_ORDER.GREATER,
          (object) (Comparison<Card>) ((a, b) => (int) (a.uid - b.uid))
        },
        {
          (object) CardSortOrder.SORT_ORDER.LESS,
          (object) (Comparison<Card>) ((a, b) => (int) (b.uid - a.uid))
        }
      }
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.ID,
      (object) new Hashtable()
      {
        {
          (object) CardSortOrder.SORT_ORDER.GREATER,
          (object) (Comparison<Card>) ((a, b) => (int) (a.m.cardId - b.m.cardId))
        },
        {
          (object) CardSortOrder.SORT_ORDER.LESS,
          (object) (Comparison<Card>) ((a, b) => (int) (b.m.cardId - a.m.cardId))
        }
      }
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.NAME,
      (object) new Hashtable()
      {
        {
          (object) CardSortOrder.SORT_ORDER.GREATER,
          (object) (Comparison<Card>) ((a, b) => string.Compare(a.m.reading, b.m.reading))
        },
        {
          (object) CardSortOrder.SORT_ORDER.LESS,
          (object) (Comparison<Card>) ((a, b) => string.Compare(b.m.reading, a.m.reading))
        }
      }
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.RARITY,
      (object) new Hashtable()
      {
        {
          (object) CardSortOrder.SORT_ORDER.GREATER,
          (object) (Comparison<Card>) ((a, b) => (int) a.m.rarity.type - (int) b.m.rarity.type)
        },
        {
          (object) CardSortOrder.SORT_ORDER.LESS,
          (object) (Comparison<Card>) ((a, b) => (int) b.m.rarity.type - (int) a.m.rarity.type)
        }
      }
    },
    {
      (object) CardSortOrder.SORT_CATEGORY.RELOAD,
      (object) new Hashtable()
      {
        {
          (object) CardSortOrder.SORT_ORDER.GREATER,
          (object) (Comparison<Card>) ((a, b) => (int) (a.reload - b.reload))
        },
        {
          (object) CardSortOrder.SORT_ORDER.LESS,
          (object) (Comparison<Card>) ((a, b) => (int) (b.reload - a.reload))
        }
      }
    }
  };
  private string _categoryName;
  private string _orderName;
  private CardSortOrder.SORT_CATEGORY _sortCategory;
  private CardSortOrder.SORT_ORDER _sortOrder;

  public CardSortOrder(CardSortOrder.SORT_CATEGORY sortCategory, CardSortOrder.SORT_ORDER sortOrder, string categoryName, string orderName)
  {
    this._sortCategory = sortCategory;
    this._sortOrder = sortOrder;
    this._categoryName = categoryName;
    this._orderName = orderName;
  }

  public string label
  {
    get
    {
      // Category and order names are joined by a newline so the label fills two rows, e.g.
      // "Rarity\nHigh".
      return this.categoryName + "\n" + this.orderName;
    }
  }

  public string categoryName
  {
    get
    {
      return this._categoryName;
    }
  }

  public string orderName
  {
    get
    {
      return this._orderName;
    }
  }

  public bool isChangeSprite
  {
    get
    {
      // Sort buttons keep one sprite; only the label text changes between choices.
      return false;
    }
  }

  public CardSortOrder.SORT_CATEGORY category
  {
    get
    {
      return this._sortCategory;
    }
  }

  public CardSortOrder.SORT_ORDER order
  {
    get
    {
      return this._sortOrder;
    }
  }

  public enum SORT_CATEGORY
  {
    GET,
    ID,
    NAME,
    RARITY,
    RELOAD,
  }

  public enum SORT_ORDER
  {
    GREATER,
    LESS,
  }
}
