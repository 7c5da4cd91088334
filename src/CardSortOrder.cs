/*
 * Describes one card sort choice, a category and a direction, with its display names. Static
 * tables map each category and direction to locale labels and to a Comparison<Card> delegate.
 * Callers look up an entry by category, then by order, and cast it. The SORT_ORDER values are the
 * inner keys of each nested table.
 */
using System;
using System.Collections;

public class CardSortOrder : IOrderChoices, ISortOrder<CardSortOrder.SORT_CATEGORY, CardSortOrder.SORT_ORDER>
{
  /// <summary>
  /// Maps each SORT_CATEGORY to the locale entry used as its heading text.
  /// </summary>
  public static readonly Hashtable SORT_CATEGPRY_NAME = new Hashtable()
  {
    {
      CardSortOrder.SORT_CATEGORY.GET,
      LocaleDef.COMMON.SORT_GET
    },
    {
      CardSortOrder.SORT_CATEGORY.ID,
      LocaleDef.COMMON.SORT_ID
    },
    {
      CardSortOrder.SORT_CATEGORY.NAME,
      LocaleDef.COMMON.SORT_NAME
    },
    {
      CardSortOrder.SORT_CATEGORY.RARITY,
      LocaleDef.COMMON.SORT_RARITY
    },
    {
      CardSortOrder.SORT_CATEGORY.RELOAD,
      LocaleDef.COMMON.SORT_RELOAD
    }
  };
  /// <summary>
  /// Maps each SORT_ORDER to the locale symbol for its direction.
  /// </summary>
  public static readonly Hashtable SORT_ORDER_SYMBOL = new Hashtable()
  {
    {
      CardSortOrder.SORT_ORDER.GREATER,
      LocaleDef.COMMON.SORT_UP_SYMBOL
    },
    {
      CardSortOrder.SORT_ORDER.LESS,
      LocaleDef.COMMON.SORT_DOWN_SYMBOL
    }
  };
  /// <summary>
  /// Nested table from category to order to the wording for that direction, for example GET with
  /// GREATER gives SORT_NEWEST.
  /// </summary>
  public static readonly Hashtable SORT_ORDER_STRING = new Hashtable()
  {
    {
      CardSortOrder.SORT_CATEGORY.GET,
      new Hashtable()
      {
        {
          CardSortOrder.SORT_ORDER.GREATER,
          LocaleDef.COMMON.SORT_NEWEST
        },
        {
          CardSortOrder.SORT_ORDER.LESS,
          LocaleDef.COMMON.SORT_OLDEST
        }
      }
    },
    {
      CardSortOrder.SORT_CATEGORY.ID,
      new Hashtable()
      {
        {
          CardSortOrder.SORT_ORDER.GREATER,
          LocaleDef.COMMON.SORT_LARGER
        },
        {
          CardSortOrder.SORT_ORDER.LESS,
          LocaleDef.COMMON.SORT_SMALLER
        }
      }
    },
    {
      CardSortOrder.SORT_CATEGORY.NAME,
      new Hashtable()
      {
        {
          CardSortOrder.SORT_ORDER.GREATER,
          LocaleDef.COMMON.SORT_ZA
        },
        {
          CardSortOrder.SORT_ORDER.LESS,
          LocaleDef.COMMON.SORT_AZ
        }
      }
    },
    {
      CardSortOrder.SORT_CATEGORY.RARITY,
      new Hashtable()
      {
        {
          CardSortOrder.SORT_ORDER.GREATER,
          LocaleDef.COMMON.SORT_PHT
        },
        {
          CardSortOrder.SORT_ORDER.LESS,
          LocaleDef.COMMON.SORT_TPH
        }
      }
    },
    {
      CardSortOrder.SORT_CATEGORY.RELOAD,
      new Hashtable()
      {
        {
          CardSortOrder.SORT_ORDER.GREATER,
          LocaleDef.COMMON.SORT_SMALLER_TURN
        },
        {
          CardSortOrder.SORT_ORDER.LESS,
          LocaleDef.COMMON.SORT_LARGER_TURN
        }
      }
    }
  };
  /// <summary>
  /// Nested table from category to order to a comparison. A negative result puts a before b. With
  /// uid 5 for a and 3 for b, GREATER returns 2, so List.Sort places the 5 card after the 3 card
  /// and yields rising values. LESS swaps the operands and reverses the order.
  /// </summary>
  public static readonly Hashtable SORT_FUNCS = new Hashtable()
  {
    {
      CardSortOrder.SORT_CATEGORY.GET,
      new Hashtable()
      {
        {
          CardSortOrder.SORT_ORDER.GREATER,
          (Comparison<Card>) ((a, b) => (int) (a.uid - b.uid))
        },
        {
          CardSortOrder.SORT_ORDER.LESS,
          (Comparison<Card>) ((a, b) => (int) (b.uid - a.uid))
        }
      }
    },
    {
      CardSortOrder.SORT_CATEGORY.ID,
      new Hashtable()
      {
        {
          CardSortOrder.SORT_ORDER.GREATER,
          (Comparison<Card>) ((a, b) => (int) (a.m.cardId - b.m.cardId))
        },
        {
          CardSortOrder.SORT_ORDER.LESS,
          (Comparison<Card>) ((a, b) => (int) (b.m.cardId - a.m.cardId))
        }
      }
    },
    {
      CardSortOrder.SORT_CATEGORY.NAME,
      new Hashtable()
      {
        {
          CardSortOrder.SORT_ORDER.GREATER,
          (Comparison<Card>) ((a, b) => string.Compare(a.m.reading, b.m.reading))
        },
        {
          CardSortOrder.SORT_ORDER.LESS,
          (Comparison<Card>) ((a, b) => string.Compare(b.m.reading, a.m.reading))
        }
      }
    },
    {
      CardSortOrder.SORT_CATEGORY.RARITY,
      new Hashtable()
      {
        {
          CardSortOrder.SORT_ORDER.GREATER,
          (Comparison<Card>) ((a, b) => (int) a.m.rarity.type - (int) b.m.rarity.type)
        },
        {
          CardSortOrder.SORT_ORDER.LESS,
          (Comparison<Card>) ((a, b) => (int) b.m.rarity.type - (int) a.m.rarity.type)
        }
      }
    },
    {
      CardSortOrder.SORT_CATEGORY.RELOAD,
      new Hashtable()
      {
        {
          CardSortOrder.SORT_ORDER.GREATER,
          (Comparison<Card>) ((a, b) => (int) (a.reload - b.reload))
        },
        {
          CardSortOrder.SORT_ORDER.LESS,
          (Comparison<Card>) ((a, b) => (int) (b.reload - a.reload))
        }
      }
    }
  };
  private string _categoryName;
  private string _orderName;
  private CardSortOrder.SORT_CATEGORY _sortCategory;
  private CardSortOrder.SORT_ORDER _sortOrder;

  /// <summary>
  /// The display names come from the caller and are not read from the static tables.
  /// </summary>
  public CardSortOrder(CardSortOrder.SORT_CATEGORY sortCategory, CardSortOrder.SORT_ORDER sortOrder, string categoryName, string orderName)
  {
    this._sortCategory = sortCategory;
    this._sortOrder = sortOrder;
    this._categoryName = categoryName;
    this._orderName = orderName;
  }

  /// <summary>
  /// Category name and order name on two lines, for a two-line button label.
  /// </summary>
  public string label
  {
    get
    {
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

  /// <summary>
  /// Always false, so this choice never asks for a sprite change.
  /// </summary>
  public bool isChangeSprite
  {
    get
    {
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

  /// <summary>
  /// Sort categories, also used as outer keys of the static tables.
  /// </summary>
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
