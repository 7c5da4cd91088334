/*
 * Shows a native web view over a widget's area. initDialog sets the view margins from the widget,
 * then loads inline data, a local file or a URL with an optional POST body. It also sets button
 * visibility and hides the view. The view becomes visible after the open tween for data and URL
 * loads, or once a local file has been read. Local files are read with WWW and polled through a
 * task queue driven by Update. Closing hides the view after the caller's callback, and a load
 * error swaps in a local error page.
 */
using System.Collections;
using UnityEngine;

public class CommonDialogWebView : AbstractDialog<CommonDialogWebViewParam> {
	[SerializeField]
	UIWidget _viewArea;
	[SerializeField]
	WebViewObject _webView;
	[SerializeField]
	GameObject[] _buttons;

	TaskQueue _taskQ = new TaskQueue();

	public void onClickHome() {
		UIInteractionUtils.clickIconButtonProc(
			() => { return false; }
		);
	}

	public void onClickBack() {
		// Back, forward and reload run page script in the web view, and their guard always returns
		// true.
		UIInteractionUtils.clickDecideButtonProc(
			() => { return true; },
			() => { _webView.EvaluateJS("history.back()"); }
		);
	}

	public void onClickForward() {
		UIInteractionUtils.clickDecideButtonProc(
			() => { return true; },
			() => { _webView.EvaluateJS("history.forward()"); }
		);
	}

	public void onClickReload() {
		UIInteractionUtils.clickDecideButtonProc(
			() => { return true; },
			() => { _webView.EvaluateJS("location.reload()"); }
		);
	}

	public string getURL() {
		return _webView.GetURL();
	}

	public void deleteAllCookies() {
		_webView.DeleteAllCookies();
	}

	protected override IEnumerator initDialog() {
		Sys.assert(_viewArea != null, "viewArea is null.");
		Sys.assert(_webView != null, "webView is null.");
		initWebView();

		initButton();

		// The show action was only registered as a tween event, so the view stays hidden until
		// that event or the local load task reveals it.
		_webView.SetVisibility(false);
		yield break;
	}

	void Update() {
		_taskQ.execute();
	}

	protected override bool close(System.Action callback = null){
		return base.close(() => {
			// The caller's callback runs before the view is hidden.
			callCallback(callback);
			_webView.SetVisibility(false);
		});
	}

	void initWebView() {
		_webView.Init(evaluateJS, errorCallback);

		Rect viewArea = getViewSize();
		_webView.SetMargins((int)viewArea.xMin, (int)viewArea.yMin, (int)viewArea.xMax, (int)viewArea.yMax);
		if (param.deleteCookies) {
			_webView.DeleteAllCookies();
		}

		string url = param.url;
		if (param.isData) {
			_webView.loadData(url, param.data, "text/html", "UTF-8");
		} else if (param.isLocal) {
			loadLocal(url);
			// Returns early so no tween event is added; the local load task shows the view itself.
			return;
		} else {
			string postStr = param.postStr;
			_webView.LoadURL(url, postStr);
		}
		player.onStartTweenerFinished.Add(new EventDelegate(() => { _webView.SetVisibility(true); }));
	}

	void initButton() {
		if (_buttons == null) { return; }
		foreach (GameObject obj in _buttons) {
			if (obj == null) { continue; }
			obj.SetActive(param.isEnabledButton);
		}
	}

	Rect getViewSize() {
		Rect margins;
		margins = new Rect();

		int baseHeight = FixedUIRootScale.calcManualHeight();
		// Design width in UI units; the scale is screen pixels per unit. For example, a 2272-pixel
		// screen gives scale 2, and a 936-wide widget at x=0 then gets left and right margins of
		// (1136-936)/2*2 = 200 pixels each.
		int baseWidth = 1136;
		float baseScale = (float)Screen.width / (float)baseWidth;

		Vector3 pos = _viewArea.transform.localPosition;
		float marginSizeHeight = (float)(baseHeight - _viewArea.height) * 0.5f;
		float marginSizeWidth = (float)(baseWidth - _viewArea.width) * 0.5f;
		// A positive x widens the left margin and narrows the right. y is subtracted for the top
		// margin because UI y grows upward while the top margin is measured downward.
		margins.xMin = (marginSizeWidth + pos.x) * baseScale;
		margins.xMax = (marginSizeWidth - pos.x) * baseScale;
		margins.yMin = (marginSizeHeight - pos.y) * baseScale;
		margins.yMax = (marginSizeHeight + pos.y) * baseScale;
		return margins;
	}

	void loadLocal(string url){
		WWW www = new WWW(url);
		_taskQ.add(new Task(
			null,
			() => { return www.isDone ? TaskSystem.RESULT.SUCCEED : TaskSystem.RESULT.YET;},
			() => {
				// On a read error the dialog closes instead of showing anything.
				if (!string.IsNullOrEmpty(www.error)) {
					close();
				} else {
					_webView.loadData(www, "text/html", "UTF-8");
					_webView.SetVisibility(true);
				}
			}
		));
	}

	void evaluateJS(string js) {
	}

	void errorCallback(int errorCode) {
		// Every error code loads the bundled error page as a local file; the code value itself is
		// not used.
		CommonDialogWebViewParam param = new CommonDialogWebViewParam("error.html", true);
		string url = param.url;
		loadLocal(url);
	}
}
