/// <summary>
/// Dialog parameter that carries a settable AbstractCharacter.
/// </summary>
public interface ICommonDialogCharacterParam
{
	AbstractCharacter character { set; get; }
}
