/*
 * Inspector-filled data for the bottom-left cockpit panel. It holds the cockpit that button clicks
 * are sent to and the params that setParam passes on to the hand-card and reply-charger
 * controllers.
 */
using UnityEngine;

public class GameMainCockpitBottomLeftObjectParam : AbstractPrefabParam
{
	[SerializeField]
	private GameMainCockpit _cockpit;

	[SerializeField]
	private HandCardControllerParam _handCardCtrlParam;

	[SerializeField]
	private CockpitReplyChargerControllerParam _replyChargerCtrlParam;

	public GameMainCockpit cockpit => _cockpit;

	public HandCardControllerParam handCardCtrlParam => _handCardCtrlParam;

	public CockpitReplyChargerControllerParam replyChargerCtrlParam => _replyChargerCtrlParam;
}
