using System;
using UnityEngine;

/**
 * @brief exランカークラスクラスのモデル読み込みのユーティリティ
 */
public static class ExRankerModelUtils {

	/**
	 * @param exRanker マスタデータ
	 * @param onLoaded 読み込み完了時のコールバック
	 */
	 public static void loadModel(MasterExRanker exRanker, Action<ExRankerModel> onLoaded = null) {
		
		var model = new ExRankerModel(exRanker);
		// The same model instance is handed to onLoaded once its data has loaded. This method
		// itself returns nothing.
		model.load(() => {
			if( onLoaded != null ) {
				onLoaded( model );
			}
		} );
	}

	/**
	 * @param exRankerId 読み込みたいモデルのID
	 * @param onLoaded 読み込み完了時のコールバック
	 */
	public static void loadModel( uint exRankerId, Action<ExRankerModel> onLoaded = null ) {
		var exRankerData = DataManager.getInstance().masterExRanker.get(exRankerId);
		loadModel( exRankerData, onLoaded );
	}

	/**
	 * addLoadModelTasksに登録するタスク群をリストに登録します。
	 *
	 * @param dst addLoadModelTasksを登録するリスト
	 * @param exRanker マスタデータ
	 * @param onLoaded 読み込み完了時のコールバック
	 */
	public static void addLoadModelTasks(ITaskHolder dst, MasterExRanker exRanker, Action<ExRankerModel> onLoaded = null) {
		// isEnd and model are captured by the task's closures and shared across its init, update
		// and end steps.
		bool isEnd = false;
		ExRankerModel model = null;
		dst.add(new ITask[] {
			new Task(
				init: () => {
					loadModel(
						exRanker,
						(ExRankerModel resModel) => {
							model = resModel;
							// model is assigned before isEnd, so taskEnd always sees the loaded
							// model.
							isEnd = true;
						}
					);
				},
				update: () => {
					// The task keeps reporting RUNNING until the load callback fires. If loading
					// never completes, the task never ends.
					return isEnd ? TaskSystem.RESULT.SUCCESS : TaskSystem.RESULT.RUNNING;
				},
				end: () => {
					if (onLoaded != null) {
						onLoaded(model);
					}
				}
			),
		});
	}

	/**
	 * addLoadModelTasksに登録するタスク群をリストに登録します。
	 *
	 * @param dst addLoadModelTasksを登録するリスト
	 * @param exRankerId 読み込みたいモデルのID
	 * @param onLoaded 読み込み完了時のコールバック
	 */
	public static void addLoadModelTasks(ITaskHolder dst, uint exRankerId, Action<ExRankerModel> onLoaded = null) {
		var exRankerData = DataManager.getInstance().masterExRanker.get(exRankerId);
		addLoadModelTasks( dst, exRankerData, onLoaded );
	}
}
