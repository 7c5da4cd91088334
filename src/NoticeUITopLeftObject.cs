/*
 * Top-left UI object with no behavior of its own and no buttons.
 */
using UnityEngine;


public class NoticeUITopLeftObject : AbstractPrefab, INoticeUIObject
{
    public NoticeUI.Button[] buttons { get { return null; } }
}
