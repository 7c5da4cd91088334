/*
 * Shows the binder's current card count against the possession maximum; BinderUI sets both through
 * setCountLabel.
 */
using UnityEngine;

public class BinderUIHeader : AbstractPrefab, IBinderUIObject
{
	[SerializeField]
	private UILabel _posCountMax;
	[SerializeField]
	private UILabel _posCountCur;

	/// <summary>
	/// Exposes no buttons.
	/// </summary>
	public BinderUI.Button[] buttons{ get { return null; } }

    public void setCountLabel(uint cur, uint max)
    {
        _posCountCur.text = cur.ToString();
        _posCountMax.text = max.ToString();
    }

	public override void setParam(AbstractPrefabParam prefabParam)
	{
		BinderUIHeaderParam param = prefabParam as BinderUIHeaderParam;
		// The parameter is only type-checked; nothing from it is stored.
		if (param == null) { return; }
	}

	private void Start()
	{
		Sys.assert(_posCountCur != null, "posCur is null.");
        Sys.assert(_posCountMax != null, "posMax is null.");
	}
}

public class BinderUIHeaderParam : AbstractPrefabParam {}
