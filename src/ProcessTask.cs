/*
 * Wraps a delegate as a Task. Each update passes the task's own progress and failed fields by
 * reference, so the delegate reports progress and returns the TaskSystem result in one call; init
 * and end do nothing.
 */
using UnityEngine;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


public class ProcessTask : Task
{	
	public ProcessTask( string processName, Update taskUpdate ) : base( null, null, null )
	{
		_name = processName;
		_update = taskUpdate;
	}


	//----------------------------
	// public.
	//----------------------------
	public const float PROGRESS_MAX = 1.0f;

	public string name { get { return _name; } }
	public float progress { get { return _progress; } }
	public bool failed { get { return _failed; } }


	public override void init()
	{
	}


	public override TaskSystem.RESULT update()
	{
		return _update( ref _progress, ref _failed );
	}


	public override void end()
	{
	}


	/// <summary>
	/// Whatever the delegate writes to taskProgress and failed is what progress and failed return
	/// afterward.
	/// </summary>
	public delegate TaskSystem.RESULT Update( ref float taskProgress, ref bool failed );

	string _name = "";
	float _progress = 0.0f;
	bool _failed = false;
	Update _update = null;
}
