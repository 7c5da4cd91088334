/*
 * Holds one row of a word-check master: an id, a group number, a letter count and two raw text
 * fields, list and settings. The constructor sets the id, then deserializeMaster fills the other
 * fields from a CSV row; the id is replaced whenever the row supplies an "id" cell.
 */
using UnityEngine;

/**
 * ガード系マスターデータ(CheckWord)
 */
public class MasterCheckWord : AbstractData, IMasterData
{

	/**
	 * ガードID
	 */
	private uint _id = 0;
	public uint id
	{
		get { return _id; }
	}

	/**
	 * 格納リスト
	 */
	private string _list = string.Empty;
	public string list
	{
		get { return _list; }
	}

	/**
	 * 設定
	 */
	private string _settings = string.Empty;
	public string settings
	{
		get { return _settings; }
	}

	/**
	* グループNo
	*/
	private uint _groupNo = 0;
	public uint groupNo
	{
		get { return _groupNo; }
	}

	/**
	* 文字数制限
	*/
	private uint _letters = 0;
	public uint letters
	{
		get { return _letters; }
	}

	/**
	 * コンストラクタ
	 */
	public MasterCheckWord(uint id)
	{
		_id = id;
	}

	/***************************************************************************************************************
	 * デシリアライズ
	 ***************************************************************************************************************/
	public void deserializeMaster(CSVObj.Row header,CSVObj.Row data)
	{
		Sys.assert(header != null, "header is null.");
		Sys.assert(data != null, "data is null.");

		// Numeric cells go through uint.Parse, so a blank, negative or non-numeric cell throws
		// rather than leaving the field at 0.
		HeaderCSVObj.find(header, data, "id", (id)=>{
			_id = uint.Parse(id);
		});
		HeaderCSVObj.find(header, data, "groupNo", (groupNo)=>{
			_groupNo = uint.Parse(groupNo);
		});
		HeaderCSVObj.find(header, data, "list", (list)=>{
			_list = list;
		});
		HeaderCSVObj.find(header, data, "letters", (letters)=>{
			_letters = uint.Parse(letters);
		});
		// The column read here is "setting", while the field and property are named settings.
		HeaderCSVObj.find(header, data, "setting", (settings)=>{
			_settings = settings;
		});
	}
}
