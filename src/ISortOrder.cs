/*
 * Sort order choice typed by category enum EC and order enum EO, with a display name for each.
 */
using System;

public interface ISortOrder<EC, EO> :IOrderChoices
	where EC : struct, IComparable, IFormattable, IConvertible
	where EO : struct, IComparable, IFormattable, IConvertible
{
	EC category { get; }
	EO order { get; }
	string categoryName { get; }
	string orderName { get; }
}
