/*
 * Text input dialog for a serial code. It prefills the input with the default label and applies
 * the character and line limits from its parameters. Decide passes the text to param.setText only
 * when the input is not empty. It also holds a task queue that others fill through addTask and
 * that Update ticks.
 */
using System.Collections;
using UnityEngine;

public class SerialCodeInputDialog : AbstractDialog<InputDialogParam>
{
	[SerializeField] private UIInput _input = null;
    private TaskQueue _taskQ = new TaskQueue();

    public void addTask(ITask task)
    {
    	_taskQ.add(task);
    }

    public void onClickDecide()
    {
    	UIInteractionUtils.clickDecideButtonProc(
    	() =>
    	{
    		// Empty input fails the decide, which plays the failure path, and setText is skipped.
    		return !string.IsNullOrEmpty(_input.value);
    	},
    	() =>
    	{
    		param.setText(_input.value);
    	});
    }

    protected override IEnumerator initDialog()
    {
    	Sys.assert(_input != null, "input is null.");

    	_input.defaultText = param.defaultLabel;
        _input.value = param.defaultLabel;
        _input.characterLimit = param.characterLimit;
        _input.label.maxLineCount = param.maxLineCount;

        yield break;
    }

    private void Update()
    {
    	_taskQ.execute();
    }
}
