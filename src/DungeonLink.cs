/*
 * Describes one path link between two dungeon points: its type, its start and end point IDs,
 * per-entry positions and rotations, extra crank points and model resource paths.
 * deserializeServerSave fills these fields from a server record only when the record's linkId
 * matches this instance. List-valued fields arrive as '$'-separated strings, which are split and
 * parsed into arrays.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 道リンク情報
/// </summary>
public class DungeonLink : AbstractData, IServerSaveData
{
	public enum TYPE
	{
		NONE = 0,
		GOAL,
	}

	/// <summary>
	/// モデルパラメータ
	/// </summary>
	public class ModelParam
	{
		private string _resPath;
		
		public ModelParam()
		{
		}
		
		/// <summary>
		/// リソースパス
		/// </summary>
		public string resPath
		{
			get { return _resPath; }
			set { _resPath = value; }
		}
	}

	/// <summary>
	/// The constructor's assert rejects this value.
	/// </summary>
	public const uint INVALID_LINK_ID = 0;

	private uint _linkId;
	private TYPE _type = TYPE.NONE;
	private Vector3[] _pos;
	private float[] _rot;
	private Vector3[] _crankPosList;
	private ModelParam[] _modelParam;
	private uint _fromPointId;
	private uint _toPointId;

	public DungeonLink( uint linkId )
	{
		Sys.assert( linkId != INVALID_LINK_ID, "link id is invalid." );
		
		_linkId = linkId;
	}

	/// <summary>
	/// リンクID
	/// </summary>
	public uint linkId
	{
		get { return _linkId; }
	}

	/// <summary>
	/// タイプ
	/// </summary>
	public TYPE type
	{
		get { return _type; }
	}

	/// <summary>
	/// 座標リスト
	/// </summary>
	public Vector3[] pos
	{
		get { return _pos; }
	}
	
	/// <summary>
	/// 回転リスト
	/// </summary>
	public float[] rot
	{
		get { return _rot; }
	}

	/// <summary>
	/// 追加座標リスト
	/// </summary>
	public Vector3[] crankPosList
	{
		get { return _crankPosList; }
	}

	public ModelParam[] modelParam
	{
		get { return _modelParam; }
	}

	/// <summary>
	/// 始点ポイントIDを取得する
	/// </summary>
	public uint fromPointId
	{
		get { return _fromPointId; }
	}

	/// <summary>
	/// 終点ポイントIDを取得する
	/// </summary>
	public uint toPointId
	{
		get { return _toPointId; }
	}

	/// <summary>
	/// True only for TYPE.GOAL; linkType is cast from int without a check, so an unknown value
	/// reads as not a goal.
	/// </summary>
	public bool isGoal
	{
		get { return ( _type == TYPE.GOAL ); }
	}

	/// <summary>
	///   用意されたシリアライズデータからLinkを取得する
	/// </summary>
	/// <param name="data"></param>
	public void deserializeServerSave( Dictionary<string, object> data )
	{
		// LinkIDを取得する。
		uint linkId = DataParser.parse<uint>( data, "linkId" );

		// A record for another link is ignored and leaves every field as it was.
		if( _linkId != linkId )
		{
			return;
		}

		// タイプ
		DataParser.parse<int>( data, "linkType", delegate( int v )
		{
			_type = ( TYPE )v;
		} );
		
		// リソースパス
		DataParser.parse<string>( data, "resourcePath", delegate( string v )
		{
			// One ModelParam per '$'-separated segment, so "a$b" yields two entries, while an
			// empty string yields one entry with an empty path.
			string[] resPaths = v.Split( '$' );
			_modelParam = new ModelParam[resPaths.Length];
			for( int i = 0 ; i < resPaths.Length ; i++ )
			{
				_modelParam[i] = new ModelParam();
				_modelParam[i].resPath = resPaths[i];

			}
		} );

		// 座標
		string[] xs = null;
		string[] ys = null;
		string[] zs = null;
		DataParser.parse<string>( data, "posX", delegate( string v )
		{
			xs = v.Split( '$' );
		} );
		DataParser.parse<string>( data, "posY", delegate( string v )
		{
			ys = v.Split( '$' );
		} );
		DataParser.parse<string>( data, "posZ", delegate( string v )
		{
			zs = v.Split( '$' );
		} );
		// Positions are rebuilt only when all three axis strings arrived. The count comes from
		// posX, so posY and posZ need at least as many entries or indexing throws
		// IndexOutOfRangeException.
		if( xs != null && ys != null && zs != null )
		{
			_pos = new Vector3[xs.Length];
			for( int i = 0 ; i < xs.Length ; i++ )
			{
				// float.Parse uses the invariant culture, so the decimal separator is a dot whatever the
				// device locale.
				_pos[i].x = float.Parse( xs[i], System.Globalization.CultureInfo.InvariantCulture );
				_pos[i].y = float.Parse( ys[i], System.Globalization.CultureInfo.InvariantCulture );
				_pos[i].z = float.Parse( zs[i], System.Globalization.CultureInfo.InvariantCulture );
			}
		}
		
		// 回転
		DataParser.parse<string>( data, "rot", delegate( string v )
		{
			string[] rots = v.Split( '$' );
			_rot = new float[rots.Length];
			for( int i = 0 ; i < rots.Length ; i++ )
			{
				// Rotations must be integer text: each is parsed as int and widened to float, so
				// "90$180" becomes 90f and 180f, while "90.5" throws FormatException.
				_rot[i] = int.Parse( rots[i] );
			}
		} );

		// 始点ポイントID
		DataParser.parse<uint>( data, "point1", delegate( uint v )
		{
			_fromPointId = v;
		} );
		
		// 終点ポイントID
		DataParser.parse<uint>( data, "point2", delegate( uint v )
		{
			_toPointId = v;
		} );

		// 追加座標
		string[] crankXs = null;
		string[] crankYs = null;
		string[] crankZs = null;
		DataParser.parse<string>( data, "crankXList", delegate( string v )
		{
			crankXs = v.Split( '$' );
		} );
		DataParser.parse<string>( data, "crankYList", delegate( string v )
		{
			crankYs = v.Split( '$' );
		} );
		DataParser.parse<string>( data, "crankZList", delegate( string v )
		{
			crankZs = v.Split( '$' );
		} );

		List<Vector3> crankPosList = new List<Vector3>();
		// Skipped if any crank list is absent, because the arrays stay null. An empty string still
		// splits into one empty entry.
		if( crankXs != null && crankYs != null && crankZs != null && crankXs.Length > 0 && crankYs.Length > 0 && crankZs.Length > 0 )
		{
			// The loop is bounded by the X list, so the Y and Z lists need at least as many
			// entries. Crank coordinates are parsed as integers, unlike posX/Y/Z.
			for( int i = 0 ; i < crankXs.Length ; i++ )
			{
				if( string.IsNullOrEmpty( crankXs[i] ) ) continue;
				if( string.IsNullOrEmpty( crankYs[i] ) ) continue;
				if( string.IsNullOrEmpty( crankZs[i] ) ) continue;

				Vector3 pos = new Vector3();
				pos.x = int.Parse( crankXs[i] );
				pos.y = int.Parse( crankYs[i] );
				pos.z = int.Parse( crankZs[i] );

				crankPosList.Add( pos );
			}
		}

		// With no usable crank entry, _crankPosList keeps its previous value, which is null for a
		// fresh link, rather than becoming an empty array.
		if( crankPosList.Count > 0 )
		{
			_crankPosList = crankPosList.ToArray();
		}
	}
}
