/*
 * Drives the support character shown in a cut-in, as a battle controller with no unit behind it.
 * startSupportCut swaps a new model in under the scene's support root. The init, update and
 * destroy methods only pass through to the base class, and the status-condition hooks report
 * nothing to do.
 */
using UnityEngine;


public class BattleSupport : AbstractBattleOneModelUnitController
{
	/// <summary>
	/// Name of the model last shown. startSupportCut compares against it, so asking for the same
	/// model twice keeps the one already built.
	/// </summary>
	private string _currentSupportCharaName = string.Empty;


#pragma warning disable 169
	/// <summary>
	/// Candidate child names handed to createModel along with the new model; the four entries
	/// differ only in case and plural.
	/// </summary>
	private static readonly string[] SHADOW_POINT_OBJECT_NAMES =
	{
		"hip",
		"hips",
		"Hip",
		"Hips",
	};

#pragma warning restore 169


	// ここからプロパティ ------------------------------


	public override AbstractUnit unit
	{ 
		get
		{
			// No AbstractUnit stands behind the support character, so callers of unit get null.
			return null;
		}
	}


	// ここまでプロパティ ------------------------------


	// ここからメソッド /////////////////////////////////////////////////////////////////////


	// 初期化
	public override void init( BattleScene scene )
	{
		base.init( scene );
	}


	// 更新
	public override void update()
	{
		base.update();
	}


	// 破棄
	public override void destroy()
	{
		base.destroy();
	}


	// サポートキャラカットイン開始
	public void startSupportCut( GameObject supportCharaModel, float scale )
	{
		if( supportCharaModel == null )
		{
			return;
		}

		// Matching is by GameObject name only, so a different object that shares the name is
		// skipped as well.
		if( supportCharaModel.name == _currentSupportCharaName )
		{
			return;	// 変わらなかったので何もしない
		}

		// The old model is torn down before the stored name is replaced, so rebuilding only
		// happens when the model changes.
		destroyModel();

		if( supportCharaModel == null )
		{
			return;	// 新しいのもなかった
		}

		Sys.assert( supportCharaModel != null, "support chara model is null." );

		_currentSupportCharaName = supportCharaModel.name;
		
		// サポートキャラの親オブジェクトを作る
		GameObject baseModelObj = new GameObject();
		baseModelObj.transform.name = "SupportChara";
		// The parent sits under the support root with identity local position, rotation and scale,
		// so the model's own offsets are relative to that root. createModel then gets the scale on
		// all three axes: a scale of 1.5 gives (1.5, 1.5, 1.5), with zero position and rotation.
		baseModelObj.transform.parent = scene.supportObjRoot.transform;
		baseModelObj.transform.localPosition = Vector3.zero;
		baseModelObj.transform.localEulerAngles = Vector3.zero;
		baseModelObj.transform.localScale = Vector3.one;

		// サポートキャラを作る(シャドウとかつけるため)
		createModel( supportCharaModel, baseModelObj.transform, SHADOW_POINT_OBJECT_NAMES,
			Vector3.zero, Vector3.zero, Vector3.one * scale, Vector3.one );

		// レイヤーをカットインに
		GameObjectExtension.SetLayerRecursively(baseModelObj, 13);
	}


	// 継続型の状態異常による痛覚点灯処理
	protected override uint getTryHealFaintDamageRate()
	{
		// A rate of zero is reported for the support character.
		return 0;
	}


	// 状態異常タスクを追加
	protected override bool addConditionTasks( TaskSystem.Tasks tasks )
	{
		// Returns false because no condition tasks are added for the support character; the cure
		// hook below does the same.
		return false;
	}


	// 状態異常回復タスクを追加
	protected override bool addCureConditionTasks( TaskSystem.Tasks tasks )
	{
		return false;
	}


	// ここまでメソッド ///////////////////////////////////////////////////////////////////// 
}
