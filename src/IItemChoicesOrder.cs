/// <summary>
/// Order choice that carries an item of reference type T.
/// </summary>
public interface IItemChoicesOrder<T> : IOrderChoices where T : class
{
	T item { get; }
}
