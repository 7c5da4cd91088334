/*
 * Bottom-left overlay of the staff roll with three speed buttons. Each click handler passes the
 * StaffRollUI setSpeed call with its rate, plus a callback that sets which buttons are enabled, to
 * UIInteractionUtils.clickIconButtonProc. The UI reference comes from init, and setParam shows or
 * hides the object from a StaffRollUIBottomLeftObjectParam, whose single flag is defined at the
 * end of the file.
 */
using UnityEngine;

/** <summary>スタッフロール左下UI.</summary> */
public class StaffRollUIBottomLeftObject : AbstractStaffRollUIObject
{
	//******************************************************************
	// Member
	//******************************************************************
	/** x1ボタン. */
	[SerializeField] private UIButtonCustom _speedx1Button = null;
	/** x2ボタン. */
	[SerializeField] private UIButtonCustom _speedx2Button = null;
	/** x3ボタン. */
	[SerializeField] private UIButtonCustom _speedx3Button = null;

	//------------------------------------------------------------------
	/** UIクラス. */
	private StaffRollUI _ui = null;

	//------------------------------------------------------------------
	/** <summary>倍率.</summary> */
	[SerializeField] private float _rate1x = 1.0f;
	/** <summary>倍率.</summary> */
	[SerializeField] private float _rate2x = 2.0f;
	/** <summary>倍率.</summary> */
	[SerializeField] private float _rate3x = 3.0f;

	//******************************************************************
	// Public Method
	//******************************************************************
	/** <summary>初期化.</summary> */
	public void init(StaffRollUI ui)
	{
		// Must be called before any speed button is clicked, since every handler dereferences _ui.
		_ui = ui;
	}
	
	//******************************************************************
	// public Method(UGUIから呼び出される物)
	//******************************************************************
	/** <summary>x1ボタン選択.</summary> */
	public void onClickSpeedx1()
	{
		// The first delegate returns setSpeed's result and the second sets the button states;
		// clickIconButtonProc decides how the two are combined.
		UIInteractionUtils.clickIconButtonProc(
				() => {
					// Passes the serialized rate, 1.0 by default; the x2 and x3 rates default to
					// 2.0 and 3.0.
					return _ui.setSpeed(_rate1x);
				},
				() => {
					_speedx1Button.isEnabled = false;
					_speedx2Button.isEnabled = true;
					_speedx3Button.isEnabled = false;
				});
	}
	
	/** <summary>x2ボタン選択.</summary> */
	public void onClickSpeedx2()
	{
		UIInteractionUtils.clickIconButtonProc(
				() => {
					return _ui.setSpeed(_rate2x);
				},
				() => {
					_speedx1Button.isEnabled = false;
					_speedx2Button.isEnabled = false;
					_speedx3Button.isEnabled = true;
				});
	}
	
	/** <summary>x3ボタン選択.</summary> */
	public void onClickSpeedx3()
	{
		UIInteractionUtils.clickIconButtonProc(
				() => {
					return _ui.setSpeed(_rate3x);
				},
				() => {
					_speedx1Button.isEnabled = true;
					_speedx2Button.isEnabled = false;
					_speedx3Button.isEnabled = false;
				});
	}

	//******************************************************************
	// IStaffRollUIObject.AbstractStaffRollUIObject
	//******************************************************************
	/** パラメータの設定. */
	public override void setParam(AbstractPrefabParam prefabParam)
	{
		// Any other parameter type, or null, leaves the object's active state unchanged.
		StaffRollUIBottomLeftObjectParam param = prefabParam as StaffRollUIBottomLeftObjectParam;
		if(param == null)
		{
			return;
		}

		// Sets the whole GameObject active or inactive from the flag, which defaults to false.
		gameObject.SetActive(param.isDispButton);
	}

	//******************************************************************
	// Protected/Private Method
	//******************************************************************
	/** <summary> Use this for initialization.</summary> */
	override protected void Start()
	{
		// Keeps the base check that the tween player is assigned.
		base.Start();

		Sys.assert(_speedx1Button != null, "speedx1Button is null.");
		Sys.assert(_speedx2Button != null, "speedx2Button is null.");
		Sys.assert(_speedx3Button != null, "speedx3Button is null.");
	}
}

//******************************************************************
// AbstractPrefabParam
//******************************************************************
/** パラメータ. */
public class StaffRollUIBottomLeftObjectParam : AbstractPrefabParam
{
	//******************************************************************
	// Member
	//******************************************************************
	[SerializeField] private bool _isDispButton = false;
	
	//******************************************************************
	// Property
	//******************************************************************
	public bool isDispButton { get { return _isDispButton; } }
}
