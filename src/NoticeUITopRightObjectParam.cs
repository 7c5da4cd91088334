/*
 * Parameter that carries the NoticeUI called by the top-right buttons.
 */
using UnityEngine;


public class NoticeUITopRightObjectParam : AbstractPrefabParam
{
    [SerializeField] NoticeUI _ui = null;

    public NoticeUI ui { get { return _ui; } }
}
