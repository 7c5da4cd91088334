/*
 * Order choice tied to a category string and an EnumBit32 over enum E.
 */
using System;

public interface ICategorySelectOrder<E> : IOrderChoices where E : struct, IComparable, IFormattable, IConvertible
{
	string category { get; }
	EnumBit32<E> bits { get; }
}
