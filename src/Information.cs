using System;
using System.Collections.Generic;

/// <summary>
/// A notice or journal entry; only the read flag changes after setDetail.
/// </summary>
public class Information {


	/// <summary>
	/// 無効な情報ID.
	/// </summary>
	private static readonly uint INVALID_INFORMATION_ID = 0;


	/// <summary>
	/// 日誌の種別.
	/// </summary>
	public enum TYPE {
		MISSION,	// ミッション達成
		RESCUE,		// 牢獄救済
		COOP,		// 協力騎士
		REPLY		// お問い合わせの返信
	}

	/// <summary>
	/// The information identifier.
	/// </summary>
	private uint _informationId;
	/// <summary>
	/// Gets the information identifier.
	/// </summary>
	/// <value>The information identifier.</value>
	public uint informationId {
		get { return _informationId;}
	}

	/// <summary>
	/// The type.
	/// </summary>
	private TYPE _type;
	/// <summary>
	/// Gets the type.
	/// </summary>
	/// <value>The type.</value>
	public TYPE type {
		get { return _type; }
	}

	/// <summary>
	/// The is read.
	/// </summary>
	private bool _isRead 	= false;
	/// <summary>
	/// Gets a value indicating whether this <see cref="Information"/> is read.
	/// </summary>
	/// <value><c>true</c> if is read; otherwise, <c>false</c>.</value>
	public bool isRead {
		get { return _isRead; }
	}

	/// <summary>
	/// The date time.
	/// </summary>
	private string _dateTime = String.Empty;
	/// <summary>
	/// Gets the date time.
	/// </summary>
	/// <value>The date time.</value>
	public string dateTime {
		get { return _dateTime; }
	}


	/// <summary>
	/// The title.
	/// </summary>
	private string _title = String.Empty;
	/// <summary>
	/// Gets the title.
	/// </summary>
	/// <value>The title.</value>
	public string title {
		get { return _title; }
	}


	/// <summary>
	/// The content.
	/// </summary>
	private string _content	= String.Empty;
	/// <summary>
	/// Gets the content.
	/// </summary>
	/// <value>The content.</value>
	public string content {
		get { return _content; }
	}


	/// <summary>
	/// The target characters.
	/// </summary>
	private List<AbstractCharacter> _targetCharacters = new List<AbstractCharacter>();

	/// <summary>
	/// Gets the target characters.
	/// </summary>
	/// <value>The target characters.</value>
	public List<AbstractCharacter> targetCharacters {
		get { return _targetCharacters;}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="Information"/> class.
	/// </summary>
	/// <param name="informationId">Information identifier.</param>
	/// <param name="type">Type.</param>
	public Information(uint informationId, TYPE type){

		// Zero is the reserved invalid id, so every entry must carry a nonzero id.
		Sys.assert (informationId != INVALID_INFORMATION_ID, "Information Id is invalid.");

		this._informationId = informationId;
		this._type = type;
	}

	/// <summary>
	/// Sets the detail.
	/// </summary>
	/// <param name="dateTime">Date time.</param>
	/// <param name="title">Title.</param>
	/// <param name="content">Content.</param>
	/// <param name="targetCharacters">Target characters.</param>
	public void setDetail(string dateTime, string title, string content, List<AbstractCharacter> targetCharacters = null) {
		
		this._dateTime = dateTime;
		this._title = title;
		this._content = content;
		// A null argument replaces the initial empty list, so targetCharacters can be null after
		// this call.
		this._targetCharacters = targetCharacters;
	}

	/// <summary>
	/// Sets the detail.
	/// </summary>
	/// <param name="dateTime">Date time.</param>
	/// <param name="content">Content.</param>
	/// <param name="targetCharacters">Target characters.</param>
	public void setDetail(string dateTime, string content, List<AbstractCharacter> targetCharacters = null) {
		
		// With no separate title, the content also serves as the title.
		this.setDetail (dateTime, content, content, targetCharacters);
	}

	/// <summary>
	/// Read this instance.
	/// </summary>
	public void read() {
		this._isRead = true;
	}
}
