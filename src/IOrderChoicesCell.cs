/*
 * Order-choice cell: init takes click and is-selected callbacks, and the selected flag is
 * write-only.
 */
using System;

public interface IOrderChoicesCell
{
	bool selected { set; }
	IOrderChoices orderChoices { get; }
	void init( Action<IOrderChoices> onClick, Func<IOrderChoices, bool> isSelected );
}
