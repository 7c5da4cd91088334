/*
 * Controller over order-choice cells: init with one or many cells, select a choice, exec, and a
 * settable exec callback.
 */
using System;
using System.Collections.Generic;

public interface IOrderChoicesController
{
	Action execCallBack { set; }
	void init( List<IOrderChoicesCell> cells );
	void init( IOrderChoicesCell cell );
	void select( IOrderChoices orderChoices );
	void exec();
}
