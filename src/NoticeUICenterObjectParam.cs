/*
 * Parameter that carries the NoticeUI to which the center panel sends page and detail requests.
 */
using UnityEngine;


public class NoticeUICenterObjectParam : AbstractPrefabParam
{
    [SerializeField] NoticeUI _ui = null;

    public NoticeUI ui { get { return _ui; } }
}
