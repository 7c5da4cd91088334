using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メッセージデータのマスター.
/// </summary>
public class MasterTutorialMessagePack : IMasterData
{
	/// <summary>
	/// 不正値.
	/// </summary>
	public const uint INVALID_TUTORIAL_MESSAGE_ID = 0;
	
	/// <summary>
	/// 不正値.
	/// </summary>
	public const uint INVALID_TUTORIAL_MESSAGE_PAGE_ID = 0;
	
	/// <summary>
	/// 不正値.
	/// </summary>
	public const uint INVALID_TUTORIAL_MESSAGE_SUB_ID = 0;

	/// <summary>
	/// チュートリアルメッセージID
	/// </summary>
	private uint _messageId = 0;

	/// <summary>
	/// チュートリアルメッセージID
	/// </summary>
	public uint messageId
	{
		get
		{
			return _messageId;
		}
	}

	/// <summary>
	/// メッセージデータのハッシュテーブル
	/// </summary>
	private Hashtable _messages = new Hashtable();

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public MasterTutorialMessagePack(uint messageId)
	{
		_messageId = messageId;
	}

	/// <summary>
	/// 生成.
	/// </summary>
	/// <param name="header">Header.</param>
	/// <param name="data">Data.</param>
	public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// Each row is keyed by its pageId column, parsed with uint.Parse, so an empty or
		// non-numeric cell throws. A new Message gets this pack's id and that page number.
		_messages.Update<uint>("pageId", key=>uint.Parse(key), (h, r, k)=>new Message(_messageId, k), header, data);
	}

	/// <summary>
	/// メッセージ一覧を返します.
	/// </summary>
	/// <returns>The messages.</returns>
	public List<Message> getMessages()
	{
		// A new list is built on every call, so callers can change it without touching the stored
		// table.
		List<Message> retList = new List<Message>();
		// Hashtable enumeration order does not follow the keys, so pages are not guaranteed to
		// come back in pageNo order. Callers that need page order must sort by pageNo.
		foreach(Message msg in _messages.Values)
		{
			retList.Add(msg);
		}
		return retList;
	}
	/***
	 * 付加表示をする場合のタイプ
	 */
	public enum ADD_DISP
	{
		/***
		 * 付加表示なし
		 */
		NONE,

		/***
		 * チュートリアル終了処理の表示（スキップ可能）(旧：エンド表示)
		 */
		END,

		/***
		 * 宝箱テーブルから付加を取得し、表示する
		 */
		TREASURE,

		/***
		 * 画像表示
		 */
		IMAGE,

		/***
		 * 矢印表示
		 */
		ARROW
	}
	/**
	 * チュートリアル通知情報のインターフェース
	 */
	public interface IMessageNotification
	{

		/**
		 * チュートリアルID
		 */
		uint messageId { get; }

		/**
		 * ランカーID
		 */
		uint exRankerId { get; }

		/**
		 * モーションパターン
		 */
		string motion { get; }

		/********
		 * サブID
		 */
		int subId { get; }

		/**
		 * 通知の有効/無効
		 */
		bool notificationEnabled { get; }
	}

	/**
	 * 付加表示の種類を提供するインターフェース
	 */
	public interface IDispControll
	{

		/***
		 * 付加表示の有無
		 */
		bool addDispEnabled { get; }

		/***
		 * 付加表示のタイプを返します
		 */
		ADD_DISP addDisp { get; }

		/***
		 * 付加情報となるコンテンツ(宝箱、画像)のタイプ
		 */
		string contentType { get; }

		/***
		 * 付加情報となるコンテンツ(宝箱、画像)のID
		 */
		uint contentId { get; }
	}

	/***
	 * チュートリアルメッセージ
	 */
	public class Message : IMessageNotification, IDispControll , IMasterData
	{
		/***
		 * システムメッセージID
		 */
		private uint _messageId = 0;

		/***
		 * ページ番号
		 */
		private uint _pageNo = 0;

		/***
		 * ランカーID
		 */
		private uint _exRankerId = 0;

		/***
		 * 画像パターン
		 */
		private uint _imagePattern = 0;

		/***
		 * メッセージ
		 */
		private string _message = string.Empty;

		/***
		 * 效果音リソース
		 */
		private string _se = string.Empty;

		/***
		 * 名前を表示するかしないか
		 */
		private bool _dispName = true;

		/***
		 * BGVの音量レート
		 */
		private float _volumeRateBGM = 1.0f;

		/***
		 * モーションパターン文字列	
		 */
		private string _motion = string.Empty;

		/***
		 * サブID
		 */
		private int _subId = 0;

		/***
		 * 付加表示のタイプ
		 */
		private ADD_DISP _addDisp = ADD_DISP.NONE;

		/***
		 * コンテンツタイプ
		 */
		private string _contentType = string.Empty;

		/***
		 * コンテンツID
		 */
		private uint _contentId = 0;

		/***
		 * 通知を行うかどうか
		 */
		private bool _notificationEnabled = false;

		/***
		 * フキダシ表示中の画像切替を行うかどうか
		 */
		private bool _animFaceImage = false;

		/**
		 * システムメッセージID
		 */
		public uint messageId
		{
			get
			{
				return _messageId;
			}
		}

		/// <summary>
		/// ページ番号
		/// </summary>
		public uint pageNo
		{
			get{
				return _pageNo;
			}
		}
		
		/// <summary>
		/// メッセージ
		/// </summary>
		public string message
		{
			get{
				return _message;
			}
		}
		
		/// <summary>
		/// ランカーID
		/// </summary>
		public uint exRankerId
		{
			get{
				return _exRankerId;
			}
		}
		
		/// <summary>
		/// 顔グラフィック名.
		/// </summary>
		public string image
		{
			get{
				// With no ranker (id 0) there is no face image and the result is empty. Otherwise
				// the name comes from the ranker id and the image pattern.
				return _exRankerId != 0 ? ExRankerUtils.getImagePatternName(exRankerId, _imagePattern) : string.Empty;
			}
		}
		
		/// <summary>
		/// 效果音リソース
		/// </summary>
		public string se
		{
			get{
				return _se;
			}
		}
		
		/// <summary>
		/// 名前を表示するかしないか
		/// </summary>
		public bool dispName
		{
			get{
				return _dispName;
			}
		}
		
		/// <summary>
		/// リズムゲームの音量に対するBGVの音量レート
		/// </summary>
		public float volumeRateBGM
		{
			get
			{
				return _volumeRateBGM;
			}
		}
		
		/// <summary>
		/// モーションパターン
		/// </summary>
		public string motion
		{
			get{
				return _motion;
			}
		}
		
		/// <summary>
		/// サブID
		/// </summary>
		public int subId
		{
			get{
				return _subId;
			}
		}

		/// <summary>
		/// 付加表示の有無
		/// </summary>
		public bool addDispEnabled
		{
			get{
				// Derived from addDisp, so a NONE value, or an empty addDisp cell, reports no
				// extra display.
				return _addDisp != ADD_DISP.NONE;
			}
		}

		/// <summary>
		/// 付加表示のタイプ
		/// </summary>
		public ADD_DISP addDisp
		{
			get
			{
				return _addDisp;
			}
		}

		/// <summary>
		/// コンテンツタイプを返します.
		/// </summary>
		public string contentType
		{
			get
			{
				return _contentType;
			}
		}

		/// <summary>
		/// コンテンツIDを返します.
		/// </summary>
		public uint contentId
		{
			get
			{
				return _contentId;
			}
		}

		/// <summary>
		/// 通知の有効/無効
		/// </summary>
		public bool notificationEnabled
		{
			get{
				return _notificationEnabled;
			}
		}

		/// <summary>
		/// フキダシ表示中の画像切替を行うかどうか
		/// </summary>
		public bool animFaceImage
		{
			get{
				return _animFaceImage;
			}
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public Message(uint messageId, uint pageNo)
		{
			_messageId = messageId;
			_pageNo = pageNo;
		}

		/// <summary>
		/// CSVよりインスタンスを生成.
		/// </summary>
		public void deserializeMaster(CSVObj.Row header, CSVObj.Row data)
		{
			// Each field keeps its initialiser default unless its column's callback runs. For
			// example, dispName stays true and volumeRateBGM stays 1.0.
			HeaderCSVObj.find(header, data, "message", v=>{
				this._message = v;
			});
			HeaderCSVObj.find(header, data, "exRankerId", v=>{
				// Only addDisp and contentId skip empty cells. Every other numeric or bool column
				// is parsed as is and throws on empty text.
				this._exRankerId = uint.Parse(v);
			});
			HeaderCSVObj.find(header, data, "imagePattern", v=>{
				this._imagePattern = uint.Parse(v);
			});
			HeaderCSVObj.find(header, data, "se", v=>{
				this._se = v;
			});
			HeaderCSVObj.find(header, data, "dispName", v=>{
				// bool.Parse accepts only "true" or "false" in any letter case. "1" and "0" throw.
				this._dispName = bool.Parse(v);
			});
			HeaderCSVObj.find(header, data, "volumeRateBGM", v=>{
				// float.Parse uses the invariant culture, so the decimal separator in the cell
				// is a dot.
				this._volumeRateBGM = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
			});
			HeaderCSVObj.find(header, data, "motion", v=>{
				this._motion = v;
			});
			HeaderCSVObj.find(header, data, "subId", v=>{
				this._subId = int.Parse(v);
			});
			HeaderCSVObj.find(header, data, "addDisp", v=>{
				// An empty cell leaves the type at NONE.
				if(string.IsNullOrEmpty(v))
				{
					return;
				}
				this._addDisp = EnumExtension.Parse<ADD_DISP>(v);
			});
			HeaderCSVObj.find(header, data, "contentType", v=>{
				this._contentType = v;
			});
			HeaderCSVObj.find(header, data, "contentId", v=>{
				// An empty cell leaves the id at 0.
				if(string.IsNullOrEmpty(v))
				{
					return;
				}
				this._contentId = uint.Parse(v);
			});
			HeaderCSVObj.find(header, data, "notificationEnabled", v=>{
				this._notificationEnabled = Boolean.Parse(v);
			});
			HeaderCSVObj.find(header, data, "animFaceImage", v=>{
				this._animFaceImage = Boolean.Parse(v);
			});
		}
	}
}
