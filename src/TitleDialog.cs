/*
 * Dialog that starts its TitleController with the param's idleNext state and calls close(null)
 * once the controller enters FINISH. TitleDialogParam carries that state, which defaults to LOAD,
 * and an isStartUp flag that nothing here reads.
 */
using UnityEngine;
using System.Collections;

public class TitleDialog : AbstractDialog<TitleDialogParam> {

	[SerializeField]
	private TitleController _title;



	public TitleController title {

		get {

			return _title;

		}

	}



	protected override IEnumerator initDialog() 
	{
		_title.init( param.idleNext );
		_title.setEntryCallback( TitleController.STATE.FINISH, this.close );

		yield break;
	}



	private void close() {

		close( null );

	}



}

public class TitleDialogParam : AbstractDialogParam {

	private bool _isStartUp;
	private TitleController.STATE _idleNext = TitleController.STATE.LOAD;



	public TitleDialogParam( bool isStartUp, TitleController.STATE idleNext=TitleController.STATE.LOAD ) :

		base() {

		_isStartUp = isStartUp;
		_idleNext = idleNext;

	}



	public bool isStartUp {

		get {

			return _isStartUp;

		}

	}



	public TitleController.STATE idleNext {

		get {

			return _idleNext;

		}

	}



}
