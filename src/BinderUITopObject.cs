/*
 * An empty binder UI piece: it exposes no buttons and ignores its parameter apart from a type
 * check.
 */
using UnityEngine;

public class BinderUITopObject : AbstractPrefab, IBinderUIObject
{
	public BinderUI.Button[] buttons { get { return null; } }

	public override void setParam(AbstractPrefabParam prefabParam)
	{
		BinderUITopObjectParam param = prefabParam as BinderUITopObjectParam;
		if (param == null) { return; }
	}
}

public class BinderUITopObjectParam : AbstractPrefabParam {}
