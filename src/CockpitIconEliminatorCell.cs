/*
 * Drives one eliminator cockpit cell: a level label plus an eliminator icon and a seal-effect
 * icon, each shown and hidden through its own TweenersPlayer. Showing an icon reactivates its
 * object and plays its start tween list, hiding plays its end list, and handlers added in Start
 * deactivate the object once that end list finishes. The label visibility flag set by
 * dispIconLabel is applied again on every icon display, and the seal icon's shown state is tracked
 * so that repeated show or hide calls do nothing.
 */
using UnityEngine;

public class CockpitIconEliminatorCell : MonoBehaviour {

	//===========================================================================
	// フィールド
	//===========================================================================
	//=======================================
	// [Unity]フィールド
	//=======================================
	[SerializeField] private TweenersPlayer _eliminatorIconMtp = null;
	[SerializeField] private TweenersPlayer _sealIconMtp = null;
	[SerializeField] private TweenersPlayer _labelTp = null;
	[SerializeField] private UILabel _iconLabel = null;

	//=======================================
	// フィールド
	//=======================================
	private bool _dispedSealIcon = false;
	private bool _dispedIconLabel = false;
	private TaskQueue _taskQ = new TaskQueue();

	//===========================================================================
	// 関数
	//===========================================================================
	/**
	 * 初期化.
	 *  @param	eliminator		エリミネーター
	 *  @param	dispedSealIcon	封印効果アイコンを表示しているか
	 */
	public void init(
		Eliminator	eliminator,
		bool		dispedSealIcon = false)
	{
		MasterLocaleDriver locale = SingletonBase<DataManager>.getInstance().masterLocale;

		// When the cell starts without the seal effect, its icon object is switched off here, so a
		// later dispSealIcon finds it inactive and switches it back on.
		if(!dispedSealIcon)
			_sealIconMtp.gameObject.SetActive(false);

		_dispedSealIcon = dispedSealIcon;
		// The label reads as the localized level prefix followed by the number, e.g. the prefix
		// plus "12" for a level-12 eliminator.
		_iconLabel.text = locale.get(LocaleDef.COMMON.LV).msg + eliminator.level.ToString();
		_labelTp.playWaitTweenerList();
		_taskQ.forceEnd();
	}

	/**
	 * エリミネーターアイコン表示.
	 */
	public void dispEliminatorIcon()
	{
		dispByTp(_eliminatorIconMtp, _dispedIconLabel);
	}

	/**
	 * エリミネーターアイコン非表示.
	 */
	public void undispEliminatorIcon()
	{
		undispByTp(_eliminatorIconMtp);
	}

	/**
	 * 封印効果アイコン表示.
	 */
	public void dispSealIcon()
	{
		// Guarded by the stored flag, so calling this while the seal is already shown neither
		// restarts its tween nor touches the label.
		if(!_dispedSealIcon)
		{
			dispByTp(_sealIconMtp, _dispedIconLabel);
			_dispedSealIcon = true;
		}
	}

	/**
	 * 封印効果アイコン非表示.
	 */
	public void undispSealIcon()
	{
		if(_dispedSealIcon)
		{
			undispByTp(_sealIconMtp);
			// The flag clears at once, although the object stays active until the end tween
			// finishes and the handler from Start turns it off.
			_dispedSealIcon = false;
		}
	}

	/**
	 * ラベルを表示.
	 */
	public void dispIconLabel(bool dispedIconLabel)
	{
		// Stored so that later icon display calls apply the same label visibility, since dispByTp
		// sets it before starting an icon.
		_dispedIconLabel = dispedIconLabel;
		_iconLabel.gameObject.SetActive(dispedIconLabel);
	}

	//=======================================
	// [Unity]イベント関数
	//=======================================
	void Start()
	{
		Sys.assert(_eliminatorIconMtp != null, "Eliminator Icon Mtp is null.");
		Sys.assert(_sealIconMtp != null, "Seal Icon Mtp is null.");
		Sys.assert(_iconLabel != null, "Icon Label is null.");
		Sys.assert(_labelTp != null, "Label Tp is null");

		// Objects are deactivated only when their end tween finishes, so a hidden icon stays
		// active while it fades out.
		_sealIconMtp.onEndTweenerFinished.Add
		(
		  	new EventDelegate(() => { _sealIconMtp.gameObject.SetActive(false); })
		);

		_eliminatorIconMtp.onEndTweenerFinished.Add
		(
		  	new EventDelegate(() => { _eliminatorIconMtp.gameObject.SetActive(false); })
		);
	}

	void Update()
	{
		_taskQ.execute();
	}

	//=======================================
	// 内部関数
	//=======================================
	/**
	 * Player別表示.
	 */
	private void dispByTp(TweenersPlayer tp, bool dispedIconLabel)
	{
		dispIconLabel(dispedIconLabel);
		// Restarts the icon only when its start tween list is not mid-play, so rapid repeated
		// calls do not restart the animation.
		if(tp.isStartTweenerListEnded())
		{
			tp.gameObject.SetActive(true);
			tp.playStartTweenerList();
		}
	}

	/**
	 * Player別非表示.
	 */
	private void undispByTp(TweenersPlayer tp)
	{
		// Skips when an end tween is already running or the object is already inactive, so hiding
		// twice does not replay the fade.
		if(tp.isEndTweenerListEnded() && tp.gameObject.activeSelf)
			tp.playEndTweenerList();
	}

}
