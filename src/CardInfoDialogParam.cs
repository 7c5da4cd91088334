/// <summary>
/// Carries the card for the card info dialog and an optional class grade. The grade stays null when
/// the caller leaves it out.
/// </summary>
public class CardInfoDialogParam : AbstractDialogParam
{
	private Card _card;

	private MasterClass.GRADE? _grade;

	public Card card
	{
		get
		{
			return _card;
		}
	}

	public MasterClass.GRADE? grade
	{
		get
		{
			return _grade;
		}
	}

	public CardInfoDialogParam(Card card, MasterClass.GRADE? grade = default(MasterClass.GRADE?))
	{
		_card = card;
		_grade = grade;
	}
}
