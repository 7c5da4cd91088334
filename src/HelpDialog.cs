using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ヘルプ.
/// Shows the help pages of the help master one at a time: each entry of a page is a cell of its
/// kind (text, image or separator), stacked from the top once all of them have loaded.
/// </summary>
public class HelpDialog : AbstractDialog<HelpDialogParam>
{
	[SerializeField] private UILabel _titleLabel = null;
	[SerializeField] private UIScrollView _scrollView = null;
	[SerializeField] private Transform _cellParent = null;
	/// <summary>One prefab for each MasterHelpItem.TYPE, in its order.</summary>
	[SerializeField] private AbstractHelpDialogCell[] _cellPrefabs = null;

	private List<MasterHelp> _pages = new List<MasterHelp>();
	private int _pageIndex = 0;
	private List<AbstractHelpDialogCell> _cells = new List<AbstractHelpDialogCell>();
	private bool _isLayouted = true;

	protected override IEnumerator initDialog()
	{
		Sys.assert( _scrollView != null, "scrollView is null." );
		Sys.assert( _cellParent != null, "cellParent is null." );
		Sys.assert( _cellPrefabs != null && _cellPrefabs.Length == EnumExtension.Length<MasterHelpItem.TYPE>(), "cellPrefabs is invalid." );

		_pages = new List<MasterHelp>( SingletonBase<DataManager>.getInstance().masterHelp.getAll().Values );
		_pages.Sort( ( a, b ) => { return a.id.CompareTo( b.id ); } );
		showPage( 0 );
		yield break;
	}

	private void Update()
	{
		if( _isLayouted || _cells.Exists( ( cell ) => { return !cell.isLoaded; } ) )
		{
			return;
		}
		// Every cell knows its height once loaded: they are stacked from the top.
		float y = 0f;
		_cells.ForEach( ( cell ) => {
			cell.transform.localPosition = new Vector3( 0f, y, 0f );
			y -= cell.height;
			cell.disp();
		} );
		_scrollView.ResetPosition();
		_isLayouted = true;
	}

	public void onClickNext()
	{
		showPage( _pageIndex + 1 );
	}

	public void onClickPrev()
	{
		showPage( _pageIndex - 1 );
	}

	private void showPage( int index )
	{
		if( index < 0 || index >= _pages.Count || !_isLayouted && _cells.Count > 0 )
		{
			return;
		}
		_pageIndex = index;
		_cells.ForEach( ( cell ) => { Destroy( cell.gameObject ); } );
		_cells.Clear();

		MasterHelp page = _pages[ index ];
		if( _titleLabel != null )
		{
			_titleLabel.text = page.name;
		}
		foreach( MasterHelpItem item in page.items )
		{
			foreach( MasterHelpItem.Item content in item.contents )
			{
				GameObject obj = Instantiate( _cellPrefabs[ (int)content.type ].gameObject ) as GameObject;
				AbstractHelpDialogCell cell = obj.GetComponent<AbstractHelpDialogCell>();
				cell.setParent( _cellParent, _scrollView );
				cell.setData( content );
				_cells.Add( cell );
			}
		}
		_isLayouted = false;
	}
}
