/*
 * A dungeon card turns a chosen rate into player selection tasks. addSelectTasks filters rates by
 * requirements, shows a notice dialog when none remain, and otherwise picks one rate by weight. It
 * then groups that rate's effects under the master's select entries and hands each group to
 * CardSelect to queue tasks. Effects whose number has no select entry of its own are routed to the
 * generic select group.
 */
using UnityEngine;
using System.Collections.Generic;
using static Rpn;

public abstract class DungeonCard : Card, ISelectCard {

    /// <summary>
    /// Pairs the select entries sharing one effect number with the effects routed to them, tagged
    /// with the chosen rate's group number.
    /// </summary>
    public class EffectsOnSelects {
        private uint _groupNo;
        private List<MasterDungeonCard.Select> _selects = new List<MasterDungeonCard.Select>();
        private List<MasterCard.Effect> _effects = new List<MasterCard.Effect>();

        public EffectsOnSelects() {

        }

        public List<MasterDungeonCard.Select> selects {
            get { return _selects; }
            set { _selects = value; }
        }
        public uint groupNo {
            get { return _groupNo; }
            set { _groupNo = value; }
        }
        public List<MasterCard.Effect> effects {
            get { return _effects; }
            set { _effects = value; }
        }
    }

    public DungeonCard(uint uid, MasterCard master, uint[] randomValues)
    : base(uid, master, randomValues) {
    }

    public MasterDungeonCard cm {
        get {
            return (MasterDungeonCard)m;
        }
    }

    public bool addSelectTasks( ITaskHolder tasks, GameMainScene scene ) {

        bool hasOption = false;
        List<MasterCard.Rate> rates = getRatesWithCheckRequirement(scene);

        // With no eligible rate the player only sees a notice dialog and no selection is queued.
        if (rates.Count == 0) {
            dispNotingRatesDialog(tasks);
            return false;
        }

        MasterCard.Rate effectRate = getFixedEffectRate(rates);
        MasterCard.Effect[] effects = createEffectsByRate(effectRate);
        
        List<EffectsOnSelects> effectsOnSelectsList = getEffectsOnSelectsList(this, effectRate.groupNo, effects);
        
        CardSelect tmp = new CardSelect();
        foreach (EffectsOnSelects effectsOnSelects in effectsOnSelectsList) {
            // True is returned if any group added options.
            hasOption |= tmp.addSelectTasks(tasks, scene, this, effectsOnSelects);
        }
        
        return hasOption;
    }

    protected List<EffectsOnSelects> getEffectsOnSelectsList(
        DungeonCard card, uint groupNo, params MasterCard.Effect[] effects
    ) {

        List<EffectsOnSelects> effectsOnSelectsList = new List<EffectsOnSelects>();

        // The grouping key is the select's effectNo; every select with the same number lands in
        // one group, and each new group gets the given groupNo.
        Dictionary<uint, EffectsOnSelects> effectsOnSelectsDic = new Dictionary<uint, EffectsOnSelects>();
        foreach (MasterDungeonCard.Select select in cm.selects) {

            EffectsOnSelects selectGroup = null;
            if (effectsOnSelectsDic.ContainsKey(select.effectNo)) {
                selectGroup = effectsOnSelectsDic[select.effectNo];
            } else {
                selectGroup = new EffectsOnSelects();
                selectGroup.groupNo = groupNo;
            }
            
            selectGroup.selects.Add(select);

            effectsOnSelectsDic[select.effectNo] = selectGroup;

        }

        // Each non-null effect joins the group for its own effect number or, lacking one, the
        // GENERIC_EFFECT_NO group, which must exist. Example: selects numbered 1 and generic with
        // effects 1 and 3 put effect 1 in group 1 and effect 3 in the generic group.
        foreach (MasterCard.Effect effect in effects) {

            if (effect == null) { continue; }

            EffectsOnSelects selectGroup = null;
            if (effectsOnSelectsDic.ContainsKey(effect.no)) {
                selectGroup = effectsOnSelectsDic[effect.no];
            } else {
                Sys.assert(effectsOnSelectsDic.ContainsKey(MasterDungeonCard.GENERIC_EFFECT_NO), "Select don't have GENERIC_EFFECT_NO.");
                selectGroup = effectsOnSelectsDic[MasterDungeonCard.GENERIC_EFFECT_NO];
            }
            
            selectGroup.effects.Add(effect);

            if (effectsOnSelectsDic.ContainsKey(effect.no)) {
                effectsOnSelectsDic[effect.no] = selectGroup;
            } else {
                effectsOnSelectsDic[MasterDungeonCard.GENERIC_EFFECT_NO] = selectGroup;
            }
        }

        // Groups that received selects but no effects are still returned.
        foreach (KeyValuePair<uint, EffectsOnSelects> kv in effectsOnSelectsDic) {
            effectsOnSelectsList.Add(kv.Value);
        }

        return effectsOnSelectsList;
    }

    private void dispNotingRatesDialog( ITaskHolder tasks) {

        // Builds a single-button dialog from locale text and queues it on the given task holder.
        CommonDialogSingleButtonParam param = new CommonDialogSingleButtonParam();

        MasterLocaleDriver localeDriver = SingletonBase<DataManager>.getInstance().masterLocale;

        param.titleLabel = localeDriver.get(LocaleDef.CARD.NONING_RATES_TITLE).msg;
        param.contentLabel = localeDriver.get(LocaleDef.CARD.NONING_RATES_MESSAGE).msg;
        param.button.label = localeDriver.get(LocaleDef.COMMON.OK).msg;

        tasks.add(new GameMainWaitDialogTask(param, null, true, false));

    }
}
