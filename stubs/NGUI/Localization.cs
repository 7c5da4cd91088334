// Replaces NGUI's Localization: the component that holds the language texts and the language in
// use.
using UnityEngine;

public class Localization : MonoBehaviour
{
	/// <summary>
	/// The active Localization in the scene, if any.
	/// </summary>
	public static Localization instance;

	/// <summary>
	/// One text asset per language, named after the language.
	/// </summary>
	public TextAsset[] languages;

	string mLanguage;

	/// <summary>
	/// The language in use: the first language until another one of the list is chosen.
	/// </summary>
	public string currentLanguage
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage) && languages != null)
			{
				foreach (TextAsset asset in languages)
				{
					if (asset != null) return asset.name;
				}
			}
			return mLanguage;
		}
		set
		{
			if (languages == null) return;
			foreach (TextAsset asset in languages)
			{
				if (asset != null && asset.name == value)
				{
					mLanguage = value;
					return;
				}
			}
		}
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}
}
