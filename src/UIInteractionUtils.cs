/// <summary>
/// Handles a button click by running a check the caller supplies, then one matching callback and
/// one sound effect played through SoundManager. The tri-state overloads all lead into the private
/// clickButtonProc. The public wrappers only change the default sounds. The SE_COMMON and
/// SE_WORLDMAP overloads wrap their choice of sound in a PlaySE delegate. The Process overloads
/// take a simpler two-way path through buttonProc.
/// </summary>
public static class UIInteractionUtils {

	public delegate void Act();
	/// <summary>
	/// Tri-state check: true picks the success branch, false the failure branch, and null the
	/// disabled branch.
	/// </summary>
	public delegate bool? If();
	public delegate bool Process();
	/// <summary>
	/// Plays the sound for a given result, so the overloads for each enum can share one dispatcher.
	/// </summary>
	private delegate void PlaySE(SoundManager sm, bool? status);

	public static bool? clickIconButtonProc(If ifCB, Act successCB, Act failCB = null, SoundDef.SE_COMMON successSE = SoundDef.SE_COMMON.SELECT, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED, SoundDef.SE_COMMON disabledSE = SoundDef.SE_COMMON.DISABLED) {
		return clickButtonProc(ifCB, successCB, failCB, successSE, failSE, disabledSE);
	}

	public static bool? clickDecideButtonProc(If ifCB, Act successCB, Act failCB = null, SoundDef.SE_COMMON successSE = SoundDef.SE_COMMON.DECIDE, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED, SoundDef.SE_COMMON disabledSE = SoundDef.SE_COMMON.DISABLED) {
		return clickButtonProc(ifCB, successCB, failCB, successSE, failSE, disabledSE);
	}

	public static bool? clickCancelButtonProc(If ifCB, Act successCB, Act failCB = null, SoundDef.SE_COMMON successSE = SoundDef.SE_COMMON.BACK, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED, SoundDef.SE_COMMON disabledSE = SoundDef.SE_COMMON.DISABLED) {
		return clickButtonProc(ifCB, successCB, failCB, successSE, failSE, disabledSE);
	}

	public static bool? clickCloseButtonProc(If ifCB, Act successCB, Act failCB = null, SoundDef.SE_COMMON successSE = SoundDef.SE_COMMON.BACK, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED, SoundDef.SE_COMMON disabledSE = SoundDef.SE_COMMON.DISABLED) {
		return clickButtonProc(ifCB, successCB, failCB, successSE, failSE, disabledSE);
	}
	
	/// <summary>
	/// The only wrapper that takes disabledCB; its failure sound defaults to BACK rather than
	/// DISABLED.
	/// </summary>
	public static bool? clickSwitchButtonProc(If ifCB, Act successCB, Act failCB = null, Act disabledCB = null, SoundDef.SE_COMMON successSE = SoundDef.SE_COMMON.SELECT, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.BACK, SoundDef.SE_COMMON disabledSE = SoundDef.SE_COMMON.DISABLED) {
		return clickButtonProc(ifCB, successCB, failCB, disabledCB, successSE, failSE, disabledSE);
	}

	/// <summary>
	/// if文の評価結果によってコールバック・SEを分岐する(SE_COMMON)
	/// </summary>
	/// <returns>if文の評価結果</returns>
	public static bool? clickButtonProc(If ifCB, Act successCB, Act failCB, SoundDef.SE_COMMON successSE, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED, SoundDef.SE_COMMON disabledSE = SoundDef.SE_COMMON.DISABLED) {
		return clickButtonProc(ifCB, successCB, failCB, null, successSE, failSE, disabledSE);
	}

	/// <summary>
	/// if文の評価結果によってコールバック・SEを分岐する(SE_COMMON)
	/// </summary>
	/// <returns>if文の評価結果</returns>
	public static bool? clickButtonProc(If ifCB, Act successCB, Act failCB, Act disabledCB, SoundDef.SE_COMMON successSE, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED, SoundDef.SE_COMMON disabledSE = SoundDef.SE_COMMON.DISABLED) {
		// The anonymous method captures the three sounds, and its branches match the callback
		// dispatch, so the sound always fits the callback that ran.
		return clickButtonProc(ifCB, successCB, failCB, disabledCB, delegate(SoundManager sm, bool? status) {
			if(status == null) {
				sm.playSE(disabledSE);
			} else if((bool)status) {
				sm.playSE(successSE);
			} else {
				sm.playSE(failSE);
			}
		});
	}

	/// <summary>
	/// if文の評価結果によってコールバック・SEを分岐する(SE_WORLDMAP)
	/// </summary>
	/// <returns>if文の評価結果</returns>
	public static bool? clickButtonProc(If ifCB, Act successCB, Act failCB, SoundDef.SE_WORLDMAP successSE, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED, SoundDef.SE_COMMON disabledSE = SoundDef.SE_COMMON.DISABLED) {
		return clickButtonProc(ifCB, successCB, failCB, null, delegate(SoundManager sm, bool? status) {
			if(status == null) {
				sm.playSE(disabledSE);
			} else if((bool)status) {
				sm.playSE(successSE);
			} else {
				sm.playSE(failSE);
			}
		});
	}

	/// <summary>
	/// ifCB is called exactly once and must not be null. The matching callback runs before the
	/// sound plays, and the result is returned unchanged so the caller can branch on it.
	/// </summary>
	private static bool? clickButtonProc(If ifCB, Act successCB, Act failCB, Act disabledCB, PlaySE playSECB) {
		var status = ifCB();
		if(status == null) {
			callbackProc(disabledCB);
		} else if((bool)status) {
			callbackProc(successCB);
		} else {
			callbackProc(failCB);
		}
		playSECB(SoundManager.getInstance(), status);
		return status;
	}

	/// <summary>
	/// A null callback is skipped, so any branch can be left without an action.
	/// </summary>
	private static void callbackProc(Act act) {
		if(act != null) {
			act();
		}
	}

	/// <summary>
	/// Two-state versions: there is no disabled state, and the process itself both decides the
	/// result and performs the action.
	/// </summary>
	public static bool clickIconButtonProc(Process process, SoundDef.SE_COMMON successSE = SoundDef.SE_COMMON.SELECT, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED) {
		return buttonProc(process, successSE, failSE);
	}

	public static bool clickDecideButtonProc(Process process, SoundDef.SE_COMMON successSE = SoundDef.SE_COMMON.DECIDE, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED) {
		return buttonProc(process, successSE, failSE);
	}

	public static bool clickCancelButtonProc(Process process, SoundDef.SE_COMMON successSE = SoundDef.SE_COMMON.BACK, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED) {
		return buttonProc(process, successSE, failSE);
	}

	public static bool clickCloseButtonProc(Process process, SoundDef.SE_COMMON successSE = SoundDef.SE_COMMON.BACK, SoundDef.SE_COMMON failSE = SoundDef.SE_COMMON.DISABLED) {
		return buttonProc(process, successSE, failSE);
	}

	/// <summary>
	/// A null process returns false and plays no sound; otherwise the sound follows the process
	/// result, e.g. true plays successSE.
	/// </summary>
	private static bool buttonProc(Process process, SoundDef.SE_COMMON successSE, SoundDef.SE_COMMON failSE) {
		if(process == null) {
			return false;
		}
		
		bool status = process();
		SoundManager.getInstance().playSE(status ? successSE : failSE);
		return status;
	}
}
