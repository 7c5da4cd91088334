/*
 * Top UI object with no behavior of its own and no buttons.
 */
using UnityEngine;


public class NoticeUITopObject : AbstractPrefab, INoticeUIObject
{
    public NoticeUI.Button[] buttons { get { return null; } }
}
