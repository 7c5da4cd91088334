/*
 * Lists a unit's buff or debuff categories as rows of icon scrolls. Every icon scroll gets six
 * horizontal cells, and clicking a cell queues a mini message dialog. Categories whose bit is set
 * fill rows in enum order, the next row shows attribute buffs or debuffs, and the remaining rows
 * are destroyed. The frame then shrinks by the height of the removed rows and the grid shifts to
 * match. Only one message dialog may be queued at a time, tracked by a task queue driven in Update
 * and ended in onEnd.
 */
using System.Collections;
using UnityEngine;

/* 状態異常一覧ダイアログ。
*/
public class ConditionDialog : AbstractDialog<ConditionDialogParam> {
	public enum DISP_MODE {
		BUFF,
		DEBUFF,
	}

	protected const uint CELL_COUNT = 6;

	[SerializeField]
	UIGrid _grid;
	[SerializeField]
	UIWidget _frame;
	[SerializeField]
	ConditionDialogIconScroll[] _iconScrolls;

	[SerializeField]
	GameObject _smallIconPrefab;	

	TaskQueue _taskQ = new TaskQueue();
	
	protected override IEnumerator initDialog() {
		Sys.assert(_grid != null, "grid is null.");
		Sys.assert(_frame != null, "frame is null.");
		Sys.assert(_iconScrolls != null, "iconScrolls is null.");

		foreach (ConditionDialogIconScroll iconScroll in _iconScrolls) {
			iconScroll.scrollView.init<ConditionDialogSmallCatIcon.IconData, ConditionDialogSmallCatIconScrollObject>(_smallIconPrefab, CELL_COUNT, 1, UIScrollView.Movement.Horizontal, (cell, a) => { 
				cell.init(onClickIcon); 
			}, true);
		}

		int scrollCount = 0;
		AbstractUnit unit = param.unit;
		switch (param.dispMode) {
		case DISP_MODE.BUFF:
			scrollCount = createConditionDisp(AbstractUnit.getBuffCategoryBits(unit.unitType), (category, index) => { 
				_iconScrolls[index].init(category, unit); 
			});
			// scrollCount equals the number of category rows, so this is the row just after them.
			// createConditionDisp stops one short of the array so this index stays in range.
			_iconScrolls[scrollCount].gameObject.SetActive (true);
			_iconScrolls[scrollCount].initAttrBuff (unit);
			break;
		case DISP_MODE.DEBUFF:
			scrollCount = createConditionDisp(AbstractUnit.getDebuffCategoryBits(unit.unitType), (category, index) => { 
				_iconScrolls[index].init(category, unit);
			});
			_iconScrolls[scrollCount].gameObject.SetActive (true);
			_iconScrolls[scrollCount].initAttrDebuff (unit);
			break;
		}
		// Counts the attribute row so that only rows after it are destroyed.
		++scrollCount;

		for(int i = scrollCount; i < _iconScrolls.Length; ++i) {
			Destroy(_iconScrolls[i].gameObject);
		}

		_grid.Reposition();

		// 表示されてない項目の高さの分だけ縮めて、邪魔にならないように
		// ウィンドウも下げる。
		int diff = (int)(_grid.cellHeight * (_iconScrolls.Length - scrollCount));
		_frame.height -= diff;
		_grid.transform.AddLocalPosY((float)(-diff / 2));

		yield break;
	}

	void Update() {
		_taskQ.execute();
	}

	protected override void onEnd() {
		base.onEnd();

		_taskQ.end();
	}

	int createConditionDisp<T>(EnumBit64<T> bits, System.Action<T, int> init) where T : struct, System.IComparable, System.IConvertible, System.IFormattable {
		int index = 0;
		foreach(T category in EnumExtension.Values<T>()) {
			if (!bits.isUp(category)) { continue; }

			// デザイン側の許容を超えていたら終了。
			if (index >= _iconScrolls.Length - 1) {
				break;
			}
			init(category, index);
			++index;
		}
		return index;
	}

	bool onClickIcon(string name, string desc) {
		// Refuses a second click while a message dialog task is still queued; returning false
		// reports the refusal to the cell.
		if (!_taskQ.isEmpty) { return false; }
		MasterLocaleDriver localeDriver = DataManager.getInstance().masterLocale;
		name = localeDriver.get(LocaleDef.COMMON.CONDITION_01).msg.Replace("<<name>>", name);
		_taskQ.add(new GameMainWaitDialogTask(new CommonDialogMiniMessageParam(name, desc)));
		return true;
	}
}
