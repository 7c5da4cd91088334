/*
 * Registers this object's button in the shared tag manager under a tag the manager makes unique,
 * and removes it again on destroy. Values appended later re-register the button under the longer
 * tag.
 */
using UnityEngine;

/// <summary>
/// タグ付きのUIボタン.
/// </summary>
[RequireComponent(typeof(UIButtonCustom))]
public class UIButtonTag : MonoBehaviour
{
	/// <summary>
	/// ボタン.
	/// </summary>
	[SerializeField]
	private UIButtonCustom _button = null;

	/// <summary>
	/// ボタンのタグ.
	/// </summary>
	[SerializeField]
	private string _tag = string.Empty;

	/// <summary>
	/// 自動的にボタンに登録するかどうか.
	/// </summary>
	[SerializeField]
	private bool _autoRegist = true;

	//-------------------------------------------------------------------------
	/// <summary>
	/// 拡張値を追加.
	/// </summary>
	public void addExtendValue(uint value)
	{
		// Numbers are appended as decimal text, so 12 becomes "12".
		addExtendValue(value.ToString());
	}

	/// <summary>
	/// 拡張値を追加.
	/// </summary>
	public void addExtendValue(string value)
	{
		// The entry under the old tag is removed before the tag changes, or it would stay under a
		// key this component no longer holds. The button is registered again even when _autoRegist
		// is false.
		removeButtonFromManager();

		// The value is appended to the tag already made unique. For example, if "btn" was taken it
		// became "btn0", and appending 5 gives "btn05".
		_tag = _tag + value;

		addButtonToManager();
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// 生成ハンドラ.
	/// </summary>
	private void Awake()
	{
		setButton();

		if (_autoRegist)
		{
			addButtonToManager();
		}
	}

	/// <summary>
	/// 破棄時のハンドラ.
	/// </summary>
	private void OnDestroy()
	{
		removeButtonFromManager();
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// ボタンの設定.
	/// </summary>
	private void setButton()
	{
		if (_button != null)
		{// 有効.
			return;
		}

		_button = GetComponent<UIButtonCustom>();
	}

	/// <summary>
	/// ボタンマネージャにこのボタンを追加.
	/// </summary>
	private void addButtonToManager()
	{
		UIButtonTagManager manager = SingletonBaseWithGameObject<UIButtonTagManager>.getInstance();

		// タグが被っており、階層関係にないものは重複してしまうので、タグを変換.
		_tag = manager.getUniqueTag(_tag);

		manager.addButton(_tag, _button);
	}

	/// <summary>
	/// ボタンマネージャからこのボタンを削除.
	/// </summary>
	private void removeButtonFromManager()
	{
		UIButtonTagManager manager = SingletonBaseWithGameObject<UIButtonTagManager>.getInstance();
		if (manager == null)
		{
			// 生成済みが破棄されていた.
			return;
		}

		manager.removeButton(_tag);
	}
}
