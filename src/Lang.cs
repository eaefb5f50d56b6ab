using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Translates the game's texts into the system language from Resources/Lang/&lt;language&gt;; a text
/// with no translation stays as it is.
/// </summary>
public class Lang
{
	private static Lang s_instance;
	public static Lang instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new Lang();
			}
			return s_instance;
		}
	}

	Dictionary<string, object> table;

	private Lang()
	{
		TextAsset asset = Resources.Load<TextAsset>("Lang/" + Application.systemLanguage);
		if (asset != null)
		{
			table = MiniJSON.Json.Deserialize(asset.text) as Dictionary<string, object>;
		}
	}

	public string q(string text)
	{
		object translated;
		if (table != null && table.TryGetValue(text, out translated))
		{
			return (string)translated;
		}
		return text;
	}
}
