/// <summary>
/// Base order choice with a display label and an isChangeSprite flag.
/// </summary>
public interface IOrderChoices
{
	string label { get; }
	bool isChangeSprite { get; }
}
