/*
 * Shakes the cameras of the listed layers by moving their local position in each LateUpdate from
 * emit until the time runs out or the amplitude fades. Start picks a random sign for each axis.
 * Each frame adds only the change in amplitude since the last frame, so the offset from the
 * starting point is direction times current amplitude. stop fires the finish callback once and
 * then defers to the base.
 */
using UnityEngine;

public class CameraShakeEffect : AbstractEffect {
	//================================================================================
	// Behavior Method
	//================================================================================
	private const float	END_AMP_SUM_LIMIT = 0.01f;	//最後の振幅の値がこの値を満たしたかどうか


	//================================================================================
	// Member
	//================================================================================
	[SerializeField]
	private bool							_play = false;
	[SerializeField]
	private float							_endTime;			//この時間に達した際に終了
	[SerializeField]
	private Shake							_shakeH;			//横揺れの揺れ方
	[SerializeField]
	private Shake							_shakeV;			//縦揺れの揺れ方
	[SerializeField]
	private CameraManager.LAYER[]			_targetLayers;		//ターゲットレイヤー

	/// <summary>
	/// emit sets it and stop clears it before invoking it, so a stop re-entered from the callback
	/// does not run it twice.
	/// </summary>
	private System.Action					_onFinished;
	private float							_time;				//時間
	private Vector2							_dir = Vector2.zero;
	/// <summary>
	/// Amplitude applied on the previous frame. emit does not reset it, so the first frame of a
	/// later play moves by the difference from the previous play's last amplitude.
	/// </summary>
	private Vector2							_oldAmp = Vector2.zero;
	/// <summary>
	/// Built once, on the first played frame, and kept; a camera that appears on a layer afterwards
	/// is not picked up.
	/// </summary>
	private Camera[]						_targets = null;	//実体のカメラ


	//================================================================================
	// 実装
	//================================================================================

	//============================================================
	// メソッド
	//------------------------------
	//エフェクトを開始する
	public override void									emit(System.Action onFinished = null) {
		_onFinished = onFinished;
		_time = 0;
		_play = true;
	}


	//エフェクトを終了する
	public override void									stop() {
		if(_onFinished != null) {
			var onFinished = _onFinished;
			_onFinished = null;
			onFinished();
		}
		base.stop();
	}


	//ユーザ定義の色を設定する
	public override void									setColor(Color color) {;}


	//半透明モードを開始する
	public override void									startAlphaMode() {;}


	//半透明を設定する 0->完全に透明 1->完全に不透明 (0.0～1.0)
	public override void									setAlphaRate(float rate) {;}


	//半透明モードを終了する
	public override void									endAlphaMode() {;}


	//============================================================
	// コールバック
	//------------------------------
	protected void											Start() {
		//横方向反転を決定する
		_dir.x = Random.Range(0, 2) != 0 ? -1 : 1;

		//縦方向反転を決定する
		_dir.y = Random.Range(0, 2) != 0 ? -1 : 1;
	}


	protected override void									LateUpdate() {
		base.LateUpdate();

		//イメージが再生中でない場合は処理しない
		if(!_play)
			return;

		//ターゲットカメラを抽出する
		if(_targets == null) {
			var targets = new System.Collections.Generic.List<Camera>();
			foreach(var layer in _targetLayers) {
				var camera = SingletonBaseWithGameObject<CameraManager>.getInstance().getCamera(layer);
				if(camera != null)
					targets.Add(camera);
			}
			_targets = targets.ToArray();
		}

		var end = false;

		//エフェクト時間を進める
		_time += Time.deltaTime;
		// A non-positive _endTime ends the effect on its first played frame, after that frame's
		// offset has been applied.
		if(_endTime <= 0 || _time > _endTime) {
			end = true;
		}

		var rate = _time / _endTime;

		if(_targets != null) {
			//振幅を算出
			var amp = new Vector2(_shakeH.getAmplitude(rate), _shakeV.getAmplitude(rate));
			// Example: amplitudes of 0.3 and then 0.1 move the camera by +0.3 and then by -0.2, a
			// net offset of 0.1.
			var dAmp = amp - _oldAmp;

			foreach(var camera in _targets) {
				camera.transform.AddLocalPosX(_dir.x * dAmp.x);
				camera.transform.AddLocalPosY(_dir.y * dAmp.y);
			}


			//振幅が最小値に達しているかどうか
			_oldAmp = amp;

			// A squared length below 0.01 means a length under 0.1; for example, (0.06, 0.07)
			// gives 0.0085 and ends the shake.
			if(amp.sqrMagnitude < END_AMP_SUM_LIMIT)
				end = true;
		}

		//エフェクト終了
		if(end) {
			_play = false;
			stop();
		}
	}
}
