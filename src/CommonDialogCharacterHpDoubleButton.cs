/*
 * Shows a character's current and max HP on a double-button dialog. The HP bar is scaled by the
 * ratio of hp to hpMax. The current-HP label takes the colour of the first threshold entry at or
 * above that ratio.
 */
using System;
using UnityEngine;
using System.Collections;

public class CommonDialogCharacterHpDoubleButtonParam : CommonDialogDoubleButtonParam, ICommonDialogCharacterParam
{
    private AbstractCharacter _character;
    public AbstractCharacter character { get { return _character; } set { _character = value; } }
}

public class CommonDialogCharacterHpDoubleButton : CommonDialogDoubleButton
{
    [SerializeField]
    private UILabel _curHp;

    [SerializeField]
    private UILabel _maxHp;

    [SerializeField]
    private GameObject _hpBar;

    [SerializeField]
    private HpLabelColor[] _hpLabelColors;

    protected override IEnumerator initDialog()
    {
        // The base init is started as its own coroutine and is not awaited, so its label setup
        // runs alongside this one.
        StartCoroutine(base.initDialog());
        var param = this.param as ICommonDialogCharacterParam;
        uint hp = 0;
        uint hpMax = 0;
        float hpRate = 0.0f;
        if (param != null)
        {
            var chara = param.character;
            if (chara != null)
            {
                hp = chara.hp;
                hpMax = chara.hpMax;
                hpRate = (float)chara.hp / (float)chara.hpMax;
                // The first matching entry wins, so entries should be in ascending hpRate order.
                // For example, with thresholds 0.25, 0.5 and 1.0, a ratio of 0.4 picks the 0.5
                // colour. If nothing matches, the label keeps its existing colour.
                foreach (var desc in _hpLabelColors)
                {
                    if (hpRate <= desc.hpRate)
                    {
                        _curHp.color = desc.color;
                        break;
                    }
                }
            }
        }
        // With no character param or a null character, both labels show 0 and the bar is scaled to
        // 0.
        _curHp.text = hp.ToString();
        _maxHp.text = hpMax.ToString();
        _hpBar.transform.SetLocalScaleX(hpRate);
        yield break;
    }

    /// <summary>
    /// One inspector-editable threshold and colour pair. memo is only a note and is not read by the
    /// dialog.
    /// </summary>
    [Serializable]
    private class HpLabelColor
    {
        [SerializeField]
        private float _hpRate;

        [SerializeField]
        private string _memo = string.Empty;

        [SerializeField]
        private Color _color = Color.white;

        public string memo { get { return _memo; } }

        public float hpRate { get { return _hpRate; } }

        public Color color { get { return _color; } }
    }
}
