/*
 * A scroll-view cell for one reload slot that shows a possessed card, a formation card, or, when
 * neither is set, the number of turns left to wait. ReloadCardData carries these values, and
 * updateView picks which of the three the cell shows. init must attach the CardObject before any
 * data is shown, because setCardInfo draws through it. Clicks are forwarded to the predicate given
 * to init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CockpitReloadCard : AbstractScrollObject<CockpitReloadCard.ReloadCardData>
{
	#region ReloadCardData class

	public class ReloadCardData
	{
		#region variables

		private PossessionCard _possessionCard;
		private int _reloadWait;
		private MasterClass.GRADE? _grade;
		private FormationCard _formationCard;
		private bool _isUsable = true;
		private List<string> _noEffectStrings = new List<string>();

		#endregion

		#region functions

		/// <summary>
		/// A null noEffectStrings becomes an empty list, so updateView can read Count without a
		/// check.
		/// </summary>
		public ReloadCardData(int reloadWait, PossessionCard possessionCard = null, MasterClass.GRADE? grade = null, FormationCard formationCard = null, bool isUseable = true, List<string> noEffectStrings = null)
		{
			_possessionCard = possessionCard;
			_reloadWait = reloadWait;
			_grade = grade;
			_formationCard = formationCard;
			_isUsable = isUseable;
			_noEffectStrings = noEffectStrings ?? new List<string>();
		}

		#endregion

		#region properties
		public PossessionCard possessionCard { get { return _possessionCard; } }
		public int reloadWait { get { return _reloadWait; } }
		public MasterClass.GRADE? grade { get { return _grade; } }
		public FormationCard formationCard { get { return _formationCard; } }
		public bool isUsable { get { return _isUsable; } }
		public List<string> noEffectStrings { get { return _noEffectStrings; } }

		#endregion
	}
	#endregion

	#region variables

	[SerializeField]
	private float _sclaleRate;
	[SerializeField]
	private UILabel _reloadTurn;
	[SerializeField]
	private GameObject _cardParent;

	private CardObject _cardObj;
	Predicate<CockpitReloadCard> _clickCallback;

	private int _reloadWait;

	[SerializeField]
	protected Color _canUseColor = Color.white;
	[SerializeField]
	protected Color _cantUseColor = Color.red;

	#endregion

	#region properties

	public int reloadWait { get { return _reloadWait; } }

	/// <summary>
	/// Returns null without data; a possessed card's data takes priority over the formation card.
	/// </summary>
	public Card cardData
	{
		get
		{
			if (data == null)
				return null;

			if (data.possessionCard != null)
				return data.possessionCard.data;

			return data.formationCard;
		}
	}
	#endregion

	#region functions
	/// <summary>
	/// Reparents the card object under _cardParent at its local origin with the configured scale.
	/// </summary>
	public void init(Predicate<CockpitReloadCard> onClick, CardObject cardObj)
	{
		Vector3 scale = _sclaleRate > 0f ? new Vector3(_sclaleRate, _sclaleRate, _sclaleRate) : Vector3.one;

		_clickCallback = onClick;
		_cardObj = cardObj;
		_cardObj.transform.parent = _cardParent.transform;
		_cardObj.transform.localScale = scale;
		_cardObj.transform.localPosition = Vector3.zero;
	}

	public void setCardActive(bool active)
	{
		_cardParent.SetActive(active);
	}

	public void onClick()
	{
		Sys.assert(_clickCallback != null, "Click Call Back is none.");

		// The predicate's result goes to clickIconButtonProc together with a success sound and a
		// fail sound.
		UIInteractionUtils.clickIconButtonProc(
			() => { return _clickCallback(this); },
			successSE: SoundDef.SE_COMMON.UI_CLICK_ICON,
			failSE: SoundDef.SE_COMMON.CANT_ICON_SELECT
		);
	}

	public void setCardInfo(PossessionCard card, MasterClass.GRADE? grade, bool isUsable, string noEffectString)
	{
		_cardObj.updateCardInfo(card, grade);
		// An unusable card is tinted with _cantUseColor and locked; usable cards get _canUseColor
		// and are unlocked.
		_cardObj.setCardColor(!isUsable ? _cantUseColor : _canUseColor);
		_cardObj.setLock(!isUsable);
		_cardObj.setNoEffectString(noEffectString);
	}

	/// <summary>
	/// Formation cards are always drawn as usable, unlocked and without a no-effect text.
	/// </summary>
	public void setCardInfo(FormationCard formationData)
	{
		_cardObj.updateCardInfo(formationData);
		_cardObj.setCardColor(_canUseColor);
		_cardObj.setLock(false);
		_cardObj.setNoEffectString(string.Empty);
	}

	/// <summary>
	/// Does nothing when the card parent or its collider is missing.
	/// </summary>
	public void setboxColliderEnable(bool enebled)
	{
		if (_cardParent == null)
			return;

		if (_cardParent.collider == null)
			return;

		_cardParent.collider.enabled = enebled;
	}

	#endregion

	#region Monobehaviour
	protected override void Start()
	{
		base.Start();

		Sys.assert(_reloadTurn != null, "reloadTurn is null.");
		Sys.assert(_cardParent != null, "cardParent is null.");
	}

	#endregion


	#region Protected Function

	/// <summary>
	/// reloadWait is copied in all three branches, and the turn label is shown only when there is
	/// no card.
	/// </summary>
	protected override void updateView()
	{
		if (data.possessionCard != null)
		{
			setCardActive(true);
			_reloadTurn.gameObject.SetActive(false);
			// Only the first no-effect string is shown; an empty list shows an empty string.
			setCardInfo(data.possessionCard, data.grade, data.isUsable, data.noEffectStrings.Count > 0 ? data.noEffectStrings[0] : string.Empty);
			_reloadWait = data.reloadWait;
		}
		else if (data.formationCard != null)
		{
			setCardActive(true);
			_reloadTurn.gameObject.SetActive(false);
			setCardInfo(data.formationCard);
			_reloadWait = data.reloadWait;
		}
		else
		{
			setCardActive(false);
			_reloadWait = data.reloadWait;

			_reloadTurn.gameObject.SetActive(true);
			_reloadTurn.text = data.reloadWait.ToString();
		}
	}

	#endregion
}
