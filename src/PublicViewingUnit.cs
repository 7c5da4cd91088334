/// <summary>
/// 公開観戦用プレイヤーユニット.
/// </summary>
public class PublicViewingUnit : GameMainUnit {

	/// <summary>
	/// 生成された管理クラスのうち公開観戦用の管理クラスを返す.
	/// </summary>
	/// <value>The pv real ctrl.</value>
	public PublicViewingRealPlayer pvRealCtrl {
		// Returns null if the REAL slot does not hold a PublicViewingRealPlayer.
		get { return _controllers[ ( int )TYPE.REAL ] as PublicViewingRealPlayer; }
	}

	//! コントローラー生成
	override protected IGameMainUnitController[] createControllers() {
		// Array order must follow the TYPE enum, since controllers are read by (int)TYPE; the
		// assert checks only the count.
		IGameMainUnitController[] ret = new IGameMainUnitController[] {
				new PublicViewingPlayer(),
				new PublicViewingRealPlayer(),
				new GameMainEliminator(),
				new GameMainEnemy()
			};

		Sys.assert( ret.Length == EnumExtension.Length<TYPE>(), "Controllers length is invalid."	);

		return ret;
	}
}
