/// <summary>
/// Shorthands for state functions.
/// </summary>
public static class FSM {
	// 今のフレームはこの状態のまま(次のフレームで再実行)
	public const FSMSystem.ACTION STAY = FSMSystem.ACTION.END;
}
