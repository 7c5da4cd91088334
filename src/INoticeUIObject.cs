/*
 * Notice UI contract with a load flag and NoticeUI buttons.
 */
using UnityEngine;

public interface INoticeUIObject
{
	bool isLoaded { get; }
	NoticeUI.Button[] buttons { get; }
}
