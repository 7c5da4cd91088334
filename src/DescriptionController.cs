/*
 * Shows a description panel. dispDescription sets the text and opens the panel only if it is
 * hidden. undispDescription plays the closing tween but leaves the object active. setParam
 * positions the panel and anchors its frame's sides to the UI root.
 */
using UnityEngine;

public class DescriptionController : AbstractPrefab, IBattleCockpitPrefab, IGameMainCockpitPrefab {
	[SerializeField]
	private TweenersPlayer _payer;
	[SerializeField]
	private GameObject _descObject;
	[SerializeField]
	private UISprite _spriteFrame;
	[SerializeField]
	private UILabel _descLabel;

	private bool _isHide = true;

	public bool isHide {
		get { return _isHide; }
	}

	public string desc {
		get { return _descLabel.text; }
	}

	public GameMainCockpit.Button[] gameMainCockpitButtons {
		get { return null; }
	}

	public BattleCockpit.Button[] battleCockpitButtons {
		get { return null; }
	}

	public void dispDescription(string desc) {
		// Without a label the call does nothing.
		if (_descLabel == null) {
			return;
		}
		setDescription(desc);

		// If the panel is already visible, only the text changes and the open tween is not
		// replayed.
		if (!_isHide) {
			return;
		}

		_isHide = false;
		setActive(true);
		if (_payer != null) {
			_payer.playStartTweenerList();
		}
	}

	public void undispDescription() {
		// Without a tween player the panel cannot be hidden and _isHide stays false.
		if (_payer == null) {
			return;
		}

		if (_isHide) {
			return;
		}

		_isHide = true;
		_payer.playEndTweenerList();
	}

	public void setDescription(string desc) {
		_descLabel.text = desc;
	}

	public bool isEndFrameIn() {
		return _payer.isStartTweenerListEnded();
	}

	public bool isEndFrameOut() {
		return _payer.isEndTweenerListEnded();
	}

	public override void setParam(AbstractPrefabParam prefabParam) {
		var param = prefabParam as DescriptionControllerParam;
		if (param == null) {
			return;
		}
		transform.localPosition = param.localPosition;
		if (_spriteFrame != null && param.uiRoot != null) {
			UIRoot root = param.uiRoot;
			_spriteFrame.rightAnchor.target = root.transform;
			_spriteFrame.rightAnchor.relative = 0.0f;
			_spriteFrame.leftAnchor.target = root.transform;
			_spriteFrame.leftAnchor.relative = 0.0f;
			// Clearing the cached flag makes the frame resolve its new anchor targets again.
			_spriteFrame.mAnchorsCached = false;
		}
	}

	private void Start() {
		Sys.assert(_descObject != null, "Desc Object is none.");
		Sys.assert(_descLabel != null, "descLabel is null.");
		// The panel starts empty and inactive, which matches _isHide starting true.
		setDescription(string.Empty);
		setActive(false);
	}

	private void setActive(bool active) {
		_descObject.SetActive(active);
	}
}
