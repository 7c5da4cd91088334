/*
 * Builds a horizontal scrolling strip of request cells for one request type, so the player can
 * pick what the cockpit reports. init picks the cell prefab for the type and sets up the scroll
 * view. It then builds a bit set of requests to hide and passes it to createConditionDisp, which
 * adds one cell for each request whose bit is down. getBits hides every request of another type.
 * For the debuff type, further bits hide requests that do not match the current character's state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
// 悩みアイコン.
/// </summary>
public class CockpitIconRequestScroll : AbstractCockpitIcon
{


	#region define.

	const int CELL_COUNT = 7;			// 一つの表示情報量.
	/// <summary>
	/// Horizontal step sent with each added cell; with 100 the offset passed is (100, 0).
	/// </summary>
	const float CELL_MERGIN = 100f;		// スクロールセルの配置間隔.

	/// <summary>
	/// リクエストタイプ、リクエスト、のハッシュ.
	/// </summary>
	static readonly Hashtable CONDITIONS = new Hashtable() {
		
		{AbstractUnit.DEBUFF.HP, 	DungeonPlay.REQUEST.HP},
		{AbstractUnit.DEBUFF.LUCK, 	DungeonPlay.REQUEST.LUCK},
		{AbstractUnit.DEBUFF.ACT, 	DungeonPlay.REQUEST.ACT},
		{AbstractUnit.DEBUFF.SEAL, 	DungeonPlay.REQUEST.SEAL},
	};

	#endregion

	#region member.
	
	[SerializeField]
	private SavingObjectScrollView _scrollView;
	[SerializeField]
	private GameObject _enemyIconPrefab;
	[SerializeField]
	private GameObject _mapIconPrefab;
	[SerializeField]
	private GameObject _infoIconPrefab;
	[SerializeField]
	private UILabel _labelrequeatType;
	[SerializeField]
	private UIWidget _scrollArea;

	/// <summary>
	/// Read by isSelected to compare the character's current dungeon request against each cell.
	/// </summary>
	private PlayerCharacter _character;
	
	private DungeonPlay.REQUEST_TYPE _requestType;
	private GameMainPlayer _gameMainPlayer;
	#endregion

	/** 初期化.
	 * @param followObj 追従するオブジェクトを指定.
	 * @param requestType リクエストのタイプを指定.
	 */
	public void init( GameObject followObj, GameMainScene scene, DungeonPlay.REQUEST_TYPE requestType, GameMainPlayer gameMainPlayer, string title ) {
		this.init( scene, followObj );

		GameObject iconPrefab = null;
		_requestType = requestType;
		_gameMainPlayer = gameMainPlayer;
		_labelrequeatType.text = title;

		// Cached before any cell is created because createConditionDisp calls isSelected, which
		// reads it.
		_character	= SingletonBase<DataManager>.getInstance().player.getMine().getCurrentPlayerCharacter();

		switch ( _requestType ) {
		case DungeonPlay.REQUEST_TYPE.ENEMY: // マップ上のエネミーアイコン表示.
			iconPrefab = _enemyIconPrefab;
			break;
		case DungeonPlay.REQUEST_TYPE.MAP: // 敵・宝箱の方向表示.
			iconPrefab = _mapIconPrefab;
			break;
		case DungeonPlay.REQUEST_TYPE.DEBUFF: // ステータス異常情報.
			iconPrefab = _infoIconPrefab;
			break;
		}
		// Each cell gets a callback that closes the request windows through _gameMainPlayer, plus
		// addTasks; one row with horizontal movement lays the cells out in a single line.
		_scrollView.init<CockpitIconRequestCell.IconData, CockpitIconRequestCell>(
			iconPrefab, CELL_COUNT, 1, UIScrollView.Movement.Horizontal,
			(cell, i) => {
				cell.init( () => {
						_gameMainPlayer.setRequestWindowsEndAnime( );
					}, addTasks
				);
			},
			true
		);

		switch( _requestType ){
		case DungeonPlay.REQUEST_TYPE.ENEMY:
			// No cells are added for the enemy type; only the start tween below plays.
			break;
		case DungeonPlay.REQUEST_TYPE.MAP:
			createConditionDisp( this.getBits( DungeonPlay.REQUEST_TYPE.MAP ) );
			break;
		case DungeonPlay.REQUEST_TYPE.DEBUFF:
			// Starts with every non-debuff request hidden; the steps below also hide debuff
			// requests that do not apply right now.
			var bits = this.getBits( DungeonPlay.REQUEST_TYPE.DEBUFF );
				
			var currentCharacter		= SingletonBase<DataManager>.getInstance( ).player.getMine( ).getCurrentPlayerCharacter( );
			// The dying request stays visible only while the character is dying.
			if( currentCharacter.isDying( ) == false ) {
				bits.up( DungeonPlay.REQUEST.DYING );
			}
			
			foreach( AbstractUnit.DEBUFF debuff in System.Enum.GetValues( typeof( AbstractUnit.DEBUFF ) ) ) {
				if( debuff == AbstractUnit.DEBUFF.NONE ) {
					continue;
				}

				// Counts the conditions of this category that the character has and that allow a
				// request; at zero, the category's request from CONDITIONS is hidden. For example,
				// a character with no HP-category condition loses the HP cell.
				List<AbstractUnit.CONDITION>	conditionList		= AbstractUnit.getDebuffWithCategory( debuff, AbstractUnit.UNIT_TYPE.CHARACTER );
				
				int debuffConditionCount = 0;

				foreach( AbstractUnit.CONDITION condition in conditionList ) {

					if( currentCharacter.isCondition( condition ) == false ) {
						continue;
					}

					if( AbstractUnit.isRequestEnabled(condition) == false ) {
						continue;
					}

					debuffConditionCount++;
				}

				if( debuffConditionCount == 0 ) {
					bits.up( (DungeonPlay.REQUEST)(int)CONDITIONS[debuff] );
				}
			}

			// The attribute request is shown only while a temporary debuff attribute tolerance is
			// active.
			if( currentCharacter.isTmpDebuffAttrTolerance( ) == false ) {
				bits.up( DungeonPlay.REQUEST.ATTR );
			}

			createConditionDisp( bits );

			break;
		}
			
		player.playStartTweenerList( );
	}

	/**
	 *  セルが選択されているかどうか.
	 */
	public bool isSelected( DungeonPlay.REQUEST request ) {
		// With no request chosen yet, every cell counts as selected; otherwise only the cell
		// matching the current request does.
		if( _character.dungeon.request == DungeonPlay.REQUEST.NONE ) {
			return true;
		} else {
			return _character.dungeon.request == request;
		}
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();

		// Ends the icon once the object it follows has been destroyed.
		if( followObj == null ) {
			this.end();
		}
	}

	/** 指定されたビットにそった情報を生成.
	 * @param	bits		リクエストタイプ.
	 */
	private void createConditionDisp( EnumBit32<DungeonPlay.REQUEST> bits ) {

		foreach( DungeonPlay.REQUEST condition in EnumExtension.Values<DungeonPlay.REQUEST> ( ) ) {

			// A raised bit means hidden, so only requests whose bit is down get a cell, in enum
			// order.
			if ( bits.isUp( condition ) ) {
				continue;
			}

			CockpitIconRequestCell.IconData iconData = new CockpitIconRequestCell.IconData( condition, this.isSelected( condition ) );
			_scrollView.addData( iconData, new Vector2( CELL_MERGIN, 0f ) );
		}

		// The view is sized to _scrollArea only after all cells are added, then repositioned and
		// reset to its start.
		_scrollView.changeSize( new Vector2( _scrollArea.width, _scrollArea.height ) );
		_scrollView.reposition( ); // アイテムを中央に持ってくる.
		_scrollView.resetPosition( );
	}
	private EnumBit32<DungeonPlay.REQUEST> getBits( DungeonPlay.REQUEST_TYPE hideType ) {
		
		EnumBit32<DungeonPlay.REQUEST> bits = new EnumBit32<DungeonPlay.REQUEST>( );
		
		foreach( DungeonPlay.REQUEST request in EnumExtension.Values<DungeonPlay.REQUEST> ( ) ) {

			// Every request needs an entry in REQUEST_TYPES, or this assert fires.
			Sys.assert( DungeonPlay.REQUEST_TYPES.ContainsKey( request ), "unknown request "+request );

			// Requests of the given type keep their bit down; for MAP, every ENEMY and DEBUFF
			// request is raised and so hidden.
			if( (DungeonPlay.REQUEST_TYPE)(int)DungeonPlay.REQUEST_TYPES[request] == hideType ) {
				continue;
			}
			bits.up( request );
		}

		return bits;
	}
}
