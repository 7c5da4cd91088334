/*
 * Stores numbered parameter sets of conditions for one group, loaded row by row from CSV. Each row
 * names a condition kind and a number; deserializeMaster finds or creates the detail for that pair
 * in a two-level dictionary keyed by kind, then number, and fills up to VALUE_NUM unsigned values
 * into it. When a detail is first created, its kind is also appended to a list chosen by the
 * detail's buff or debuff type, which getUniqueConditionList returns. get and getList look up the
 * dictionary and return null when a key is absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class MasterConditionSpec : AbstractData, IMasterData {
	public const int VALUE_NUM = 8;
	public class ConditionSpecDetail {
		AbstractUnit.CONDITION _kind;
		uint _no;
		AbstractUnit.CONDITION_TYPE _type;
		uint[] _values = new uint[VALUE_NUM];
		public AbstractUnit.CONDITION kind {
			get {
				return this._kind;
			}
		}
		public uint no {
			get {
				return this._no;
			}
		}
		public AbstractUnit.CONDITION_TYPE type {
			get {
				return this._type;
			}
		}
		public uint[] values {
			get {
				return this._values;
			}
		}
		public ConditionSpecDetail(AbstractUnit.CONDITION kind, uint no) {
			this._kind = kind;
			this._no = no;
			// The buff or debuff type is fixed here from the kind, so it also picks the per-type
			// list the kind is filed under.
			this._type = AbstractUnit.isDebuff(kind) ? AbstractUnit.CONDITION_TYPE.DEBUFF : AbstractUnit.CONDITION_TYPE.BUFF;
		}
		public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
			Sys.assert(header != null, "header is null.");
			Sys.assert(data   != null, "data is null.");
			// Reads columns value0 through value7; an empty column leaves that slot at its earlier
			// value, which is 0 for a new detail, so a later row for the same pair overwrites only
			// the slots it fills.
			for (int i = 0; i < VALUE_NUM; i++) {
				HeaderCSVObj.find(header, data, ("value" + i), delegate(string value) {
					if (string.IsNullOrEmpty(value)) {
						return;
					}
					this._values[i] = uint.Parse(value);
				});
			}
		}
	}
	uint _groupId;
	Dictionary< uint, Dictionary< uint, ConditionSpecDetail > > _conditions = new Dictionary< uint, Dictionary< uint, ConditionSpecDetail > >();
	List<AbstractUnit.CONDITION>[] _conditionsByType;
	public uint groupId {
		get {
			return this._groupId;
		}
	}
	public MasterConditionSpec(uint groupId) {
		this._groupId = groupId;
		AbstractUnit.CONDITION_TYPE[] typeValues = EnumExtension.Values<AbstractUnit.CONDITION_TYPE>();
		int typeValuesLength = typeValues.Length;
		// One list per CONDITION_TYPE value, indexed by that value's int, so
		// getUniqueConditionList can index straight in.
		this._conditionsByType = new List<AbstractUnit.CONDITION>[typeValuesLength];
		for (int i = 0; i < typeValuesLength; i++) {
			this._conditionsByType[i] = new List<AbstractUnit.CONDITION>();
		}
	}
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data) {
		Sys.assert(header != null, "header is null.");
		Sys.assert(data   != null, "data is null.");
		HeaderCSVObj.find(header, data, "kind", delegate(string k) {
			uint iKind = uint.Parse(k);
			AbstractUnit.CONDITION kind = (AbstractUnit.CONDITION)(int)iKind;
			Dictionary< uint, ConditionSpecDetail > condition = null;
			// The kind's inner dictionary is created as soon as the kind column is read, before
			// the no column is looked up, so a kind can end up with an empty dictionary that
			// getList returns instead of null.
			if (!this._conditions.ContainsKey(iKind)) {
				condition = new Dictionary< uint, ConditionSpecDetail >();
				this._conditions.Add(iKind, condition);
			} else {
				condition = this._conditions[iKind];
			}
			HeaderCSVObj.find(header, data, "no", delegate(string n) {
				if (condition == null) {
					return;
				}
				uint no = uint.Parse(n);
				ConditionSpecDetail conditionSpec = null;
				if (!condition.ContainsKey(no)) {
					conditionSpec = new ConditionSpecDetail(kind, no);
					condition.Add(no, conditionSpec);
					this._conditionsByType[(int)(conditionSpec.type)].Add(conditionSpec.kind);
				} else {
					conditionSpec = condition[no];
				}
				conditionSpec.deserializeMaster(header, data);
			});
		});
	}
	public ConditionSpecDetail get(AbstractUnit.CONDITION condition, uint no) {
		uint iCondition = (uint)(int)condition;
		if (!this._conditions.ContainsKey(iCondition) || !(this._conditions[iCondition].ContainsKey(no))) {
			return null;
		}
		return this._conditions[iCondition][no];
	}
	public Dictionary< uint, ConditionSpecDetail > getList(AbstractUnit.CONDITION condition) {
		uint iCondition = (uint)(int)condition;
		if (!this._conditions.ContainsKey(iCondition)) {
			return null;
		}
		return this._conditions[iCondition];
	}
	public List<AbstractUnit.CONDITION> getUniqueConditionList(AbstractUnit.CONDITION_TYPE type) {
		return this._conditionsByType[(int)type];
	}
    public bool isDebuff(AbstractUnit.CONDITION condition) {
        return AbstractUnit.isDebuff(condition);
    }
}
