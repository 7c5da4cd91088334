/// <summary>
/// Runs a title dialog as a task: init wraps the param's end callback to raise a flag, then has the
/// overlay manager create the dialog, initially not shown. update keeps returning NONE until its
/// own task queue is empty and the dialog has ended, then reports ALL_COMP.
/// </summary>
public class TitleDialogTask : ITask {
	bool _isEndDialog;

	TitleDialogParam _param;

	System.Action<TitleController> _initCallback;

	TitleDialog _dialog;

	TaskQueue _taskQ = new TaskQueue();

	public TitleDialogTask(TitleDialogParam param, TaskQueue taskQ = null, System.Action<TitleController> initCallback = null) {
		_param = param;

		if(taskQ != null) {
			_taskQ.add(taskQ);
		}

		_initCallback = initCallback;
	}

	//-----------------------------------------
	// public
	//-----------------------------------------
	public void init() {
		var onEnd = _param.onEnd;

		// Calls the caller's original onEnd first, then sets the flag that update waits on.
		_param.onEnd = () => {
			if(onEnd != null) {
				onEnd();
			}

			_isEndDialog = true;
		};

		var om = OverlayManager.getInstance();

		om.createTitleDialog(_param, (TitleDialog d) => {
			_dialog = d;

			if(_initCallback != null) {
				_initCallback(_dialog.title);
			}

			// 初期表示は開かないでおく.
			om.dispOverlay(false, null, _dialog);
		});
	}

	public TaskSystem.RESULT update() {
		_taskQ.execute();

		// Queued tasks must drain before the dialog's end counts.
		if(!_taskQ.isEmpty) {
			return TaskSystem.RESULT.NONE;
		}

		if(!_isEndDialog) {
			return TaskSystem.RESULT.NONE;
		}

		_dialog = null;

		return TaskSystem.RESULT.ALL_COMP;
	}

	public void end() {
		if(_dialog != null) {
			_dialog.end();
			_dialog = null;
		}
	}

	// 追加取得用.
	public void addTasks(TaskSystem.Tasks tasks) {
		_taskQ.add(tasks);
	}
}
