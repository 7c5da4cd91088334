/*
 * Keeps a table from tag to button in a singleton so that buttons can be found by tag. Each tag
 * maps to at most one button, and callers get a free tag through getUniqueTag before adding.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// UIボタンタグのマネージャ.
/// </summary>
public class UIButtonTagManager : SingletonBaseWithGameObject<UIButtonTagManager>
{
	//=========================================================================
	// メンバ変数
	//=========================================================================
	private Hashtable _buttons = new Hashtable();

	//=========================================================================
	// 公開処理
	//=========================================================================
	/// <summary>
	/// ボタンの存在を確認
	/// </summary>
	public bool isExistButton(string tag)
	{
		return isContainsTag(tag);
	}

	/// <summary>
	/// ボタンを取得.
	/// </summary>
	public UIButtonCustom getButton(string tag)
	{
		if (isContainsTag(tag) == false)
		{
			// 指定キーがない.
			return null;
		}

		// The cast yields null if the stored value is not a UIButtonCustom.
		return _buttons[tag] as UIButtonCustom;
	}

	/// <summary>
	/// ユニークなタグを取得.
	/// </summary>
	public string getUniqueTag(string tag)
	{
		// Suffixes count from 0 on the original tag. For example, with "a" and "a0" taken, "a1" is
		// returned.
		string orgTag = tag;
		uint num = 0;

		while (true)
		{
			if (isContainsTag(tag) == false)
			{
				// なかった.
				return tag;
			}

			// あったので、変える.
			tag = orgTag + num;
			num++;
		}
	}

	/// <summary>
	/// ボタンを追加.
	/// </summary>
	public void addButton(string tag, UIButtonCustom button)
	{
		// A duplicate tag is ignored rather than replacing the first button, since Hashtable.Add
		// throws on an existing key.
		if (isContainsTag(tag))
		{
			// あった.
			return;
		}

		_buttons.Add(tag, button);
	}

	/// <summary>
	/// ボタンを削除.
	/// </summary>
	public void removeButton(string tag)
	{
		// Removing an absent tag does nothing, so a caller may remove before it has ever added.
		if (isContainsTag(tag) == false)
		{
			// なかった.
			return;
		}

		_buttons.Remove(tag);
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// タグが含まれているかどうか.
	/// </summary>
	private bool isContainsTag(string tag)
	{
		return _buttons.ContainsKey(tag);
	}
}
