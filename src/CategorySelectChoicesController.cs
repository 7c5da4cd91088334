/*
 * Keeps a bit set of selected values of enum E for a group of choice cells and reports it through
 * a callback. The constructor selects every value of E unless a default bit set is given. init
 * hands each cell a select callback and a test that calls the cell selected when all its bits are
 * set. select toggles bits (multi-select) or replaces them (single), then re-evaluates every
 * registered cell. exec, run by select when immediate selection is on and otherwise by the caller,
 * passes the bits to selectCategory and then to the optional execCallBack.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 選択肢コントローラー.
/// </summary>
public class CategorySelectChoicesController<E> : IOrderChoicesController where E : struct, IComparable, IFormattable, IConvertible
{
  //--------------------------------------------------------------------------.
  // 内部変数.

  // 選択肢項目作成の情報.
  private bool _multipleSelectEnable = false;
  /// <summary>
  /// When true, every select call ends in exec. When false, the bits reach selectCategory only when
  /// exec is called from outside.
  /// </summary>
  private bool _immediateSelection = false;
  private Action<EnumBit32<E>> _selectCategory;
  private Action _execCallBack;

  /// <summary>
  ///  選択したカテゴリ.
  /// </summary>
  private EnumBit32<E> _bits = new EnumBit32<E>();

  /// <summary>
  /// 全てのカテゴリ.
  /// </summary>
  private EnumBit32<E> _all = new EnumBit32<E>();

  // セルリスト.
  private List<IOrderChoicesCell> _cells = new List<IOrderChoicesCell>();

  //--------------------------------------------------------------------------.
  // 初期化処理.

  /// <summary>
  /// コンストラクタ.
  /// </summary>
  /// <param name="multipleSelectEnable">複数選択可能か. </param>
  /// <param name="selectCategory">フィルターを掛ける. </param>
  /// <param name="defaultBits">デフォルトのフィルタービット. </param>
  /// <param name="immediateSelection">即時更新を行うか. </param>
  public CategorySelectChoicesController(bool multipleSelectEnable, Action<EnumBit32<E>> selectCategory, EnumBit32<E> defaultBits = null, bool immediateSelection = false)
  {
    // 全フィルタービットを格納.
    E[] cases = EnumExtension.Values<E>();
    foreach (var c in cases)
    {
      _all.up(c);
    }

    if (defaultBits == null)
    {
      // 初期選択状態のフィルタービットを格納.
      foreach (var c in cases)
      {
        _bits.up(c);
      }
    }
    else
    {
      // EnumBit32 is a reference type here (its default is null), so the caller's object itself is
      // kept and later changed by select.
      _bits = defaultBits;
    }

    _multipleSelectEnable = multipleSelectEnable;
    _selectCategory = selectCategory;
    _immediateSelection = immediateSelection;
  }

  //--------------------------------------------------------------------------.
  // getter/setter.

  /// <summary>
  /// カテゴリを返却.
  /// </summary>
  public EnumBit32<E> categories
  {
    get { return _bits; }
  }

  /// <summary>
  /// execの後に呼び出される処理を設定.
  /// </summary>
  public Action execCallBack
  {
    set { _execCallBack = value; }
  }

  //--------------------------------------------------------------------------.
  // デリゲートメソッド.

  /// <summary>
  /// 初期化処理.
  /// </summary>
  /// <param name="cells">対象のセル達.</param>
  public void init(List<IOrderChoicesCell> cells)
  {
    cells.ForEach((cell) =>
      {
        init(cell);
      });
  }

  /// <summary>
  /// 初期化処理.
  /// </summary>
  /// <param name="cell">対象のセル.</param>
  public void init(IOrderChoicesCell cell)
  {
    // A cell counts as selected when its bits are a subset of _bits. For example, cell 0b0110 with
    // _bits 0b0111 is selected, but with _bits 0b0010 it is not. A cell whose order is not an
    // ICategorySelectOrder<E> fails the assert here.
    cell.init((order) => { select(order); }, (order) =>
    {
      ICategorySelectOrder<E> check = cell.orderChoices as ICategorySelectOrder<E>;
      Sys.assert(check != null, "category select is null.");
      uint bits = check.bits.bits;
      return (bits & _bits.bits) == bits;
    });

    _cells.Add(cell);
  }

  /// <summary>
  /// 選択した時の処理を行う.
  /// </summary>
  /// <param name="orderChoices">対象のorder. </param>
  public void select(IOrderChoices orderChoices)
  {
    ICategorySelectOrder<E> check = orderChoices as ICategorySelectOrder<E>;
    Sys.assert(check != null, "category select is null.");

    if (_multipleSelectEnable)
    {
      // 複数選択.
      if (_bits.isUp(check.bits))
      {
        _bits.drop(check.bits);
      }
      else
      {
        _bits.up(check.bits);
      }
    }
    else
    {
      // 単体選択.
      _bits.clear();
      _bits.up(check.bits);
    }

    // 選択状態を更新.
    _cells.ForEach((cell) =>
      {
        ICategorySelectOrder<E> order = cell.orderChoices as ICategorySelectOrder<E>;
        // Here a cell with a non-category order is silently skipped, rather than asserted as in
        // init.
        if (order == null) { return; }

        uint bits = order.bits.bits;
        if ((bits & _bits.bits) == bits)
        {
          cell.selected = true;
        }
        else
        {
          cell.selected = false;
        }
      });

    if (_immediateSelection)
    {
      exec();
    }
  }

  /// <summary>
  /// 実行.
  /// </summary>
  public void exec()
  {
    // _selectCategory is called without a null check, so the constructor must receive a non-null
    // callback. It is given the live _bits object.
    _selectCategory(_bits);

    if (_execCallBack != null)
    {
      _execCallBack();
    }
  }
}
