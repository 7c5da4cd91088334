/*
 * Requests a native token from the auth API: it resets the shared request counter on construction,
 * keeps the inherited post chain as it is, and runs the exchange through a NetworkProcessHttp
 * process object.
 */
using System.Collections.Generic;

/// <summary>
/// ネイティブトークン発行.
/// </summary>
public class NetworkApiAuthCreateNativeToken : AbstractNetworkAuthApi
{
	// public methods.
	// ------------------------------------------------------------
	public NetworkApiAuthCreateNativeToken() {
		initRequestId();
	}
	// ============================================================



	// public properties.
	// ------------------------------------------------------------
	/// <summary>
	/// 接続先のパス.
	/// </summary>
	public override string connectPath {
		get {
			return "app/api/auth/create_nativetoken";
		}
	}
	// ============================================================



	// protected methods.
	// ------------------------------------------------------------
	/// <summary>
	/// ポストプロセスを生成して返す.
	/// </summary>
	protected override List<INetworkPostTask> createPostTasks() {
		// Returns the inherited chain unchanged, ending with this object's postProcess.
		List<INetworkPostTask> posts = base.createPostTasks();
		return posts;
	}

	/// <summary>
	/// 通信実行オブジェクトを生成して返す.
	/// </summary>
	protected override NetworkProcess createProcess() {
		return new NetworkProcessHttp();
	}
	// ============================================================
}
