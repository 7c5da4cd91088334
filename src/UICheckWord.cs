/*
 * Decides whether a search word must be rejected, and returns true to reject it. A word is refused
 * when it is empty after trimming, when any single character prints with zero width, when it holds
 * NGUI color markup, or when any variant of it matches an entry from the master check-word data.
 * The variants are the original, its lower- and upper-case forms, a form with small kana enlarged,
 * and a romaji-to-hiragana form with and without enlargement. They are built with the two tables
 * filled in the static constructor. Each entry's settings string selects contains, prefix, suffix
 * or whole-word matching, all ignoring case, width, kana type, diacritics and symbols.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 検索ワードチェック
/// </summary>
public static class UICheckWord
{
	/// <summary>
	/// ローマ字からひらがなのHashtable
	/// </summary>
	private static readonly Hashtable ROMAN_TO_KANA;

	/// <summary>
	/// 小文字から大文字の変換テーブル
	/// </summary>
	private static readonly Hashtable KANA_LOWER_TO_UPPER;

	/// <summary>
	/// Fills both tables once, before first use. Hashtable.Add throws on a duplicate key, so each
	/// spelling may appear only once. ROMAN_TO_KANA keys become the alternatives of the regex built
	/// by createRegex and are matched against lower-cased text, so they must be lower-case Latin
	/// letters. Several spellings, such as si and shi or tu and tsu, map to the same kana.
	/// </summary>
	static UICheckWord()
	{
		ROMAN_TO_KANA = new Hashtable();
		ROMAN_TO_KANA.Add("a", "あ");
		ROMAN_TO_KANA.Add("i", "い");
		ROMAN_TO_KANA.Add("u", "う");
		ROMAN_TO_KANA.Add("e", "え");
		ROMAN_TO_KANA.Add("o", "お");

		ROMAN_TO_KANA.Add("ka", "か");
		ROMAN_TO_KANA.Add("ki", "き");
		ROMAN_TO_KANA.Add("ku", "く");
		ROMAN_TO_KANA.Add("ke", "け");
		ROMAN_TO_KANA.Add("ko", "こ");

		ROMAN_TO_KANA.Add("sa", "さ");
		ROMAN_TO_KANA.Add("si", "し");
		ROMAN_TO_KANA.Add("su", "す");
		ROMAN_TO_KANA.Add("se", "せ");
		ROMAN_TO_KANA.Add("so", "そ");
		ROMAN_TO_KANA.Add("shi", "し");

		ROMAN_TO_KANA.Add("ta", "た");
		ROMAN_TO_KANA.Add("ti", "ち");
		ROMAN_TO_KANA.Add("tu", "つ");
		ROMAN_TO_KANA.Add("te", "て");
		ROMAN_TO_KANA.Add("to", "と");
		ROMAN_TO_KANA.Add("chi", "ち");
		ROMAN_TO_KANA.Add("tsu", "つ");
		
		ROMAN_TO_KANA.Add("na", "な");
		ROMAN_TO_KANA.Add("ni", "に");
		ROMAN_TO_KANA.Add("nu", "ぬ");
		ROMAN_TO_KANA.Add("ne", "ね");
		ROMAN_TO_KANA.Add("no", "の");
		
		ROMAN_TO_KANA.Add("ha", "は");
		ROMAN_TO_KANA.Add("hi", "ひ");
		ROMAN_TO_KANA.Add("hu", "ふ");
		ROMAN_TO_KANA.Add("he", "へ");
		ROMAN_TO_KANA.Add("ho", "ほ");
		ROMAN_TO_KANA.Add("fu", "ふ");

		ROMAN_TO_KANA.Add("ma", "ま");
		ROMAN_TO_KANA.Add("mi", "み");
		ROMAN_TO_KANA.Add("mu", "む");
		ROMAN_TO_KANA.Add("me", "め");
		ROMAN_TO_KANA.Add("mo", "も");
		
		ROMAN_TO_KANA.Add("ya", "や");
		ROMAN_TO_KANA.Add("yi", "い");
		ROMAN_TO_KANA.Add("yu", "ゆ");
		ROMAN_TO_KANA.Add("ye", "いぇ");
		ROMAN_TO_KANA.Add("yo", "よ");
		
		ROMAN_TO_KANA.Add("ra", "ら");
		ROMAN_TO_KANA.Add("ri", "り");
		ROMAN_TO_KANA.Add("ru", "る");
		ROMAN_TO_KANA.Add("re", "れ");
		ROMAN_TO_KANA.Add("ro", "ろ");
		
		ROMAN_TO_KANA.Add("wa", "わ");
		ROMAN_TO_KANA.Add("wyi", "ゐ");
		ROMAN_TO_KANA.Add("wu", "う");
		ROMAN_TO_KANA.Add("wye", "ゑ");
		ROMAN_TO_KANA.Add("wo", "を");

		// Double n is the table's spelling for ん; a single n before a consonant is handled by the
		// extra pattern appended in createRegex.
		ROMAN_TO_KANA.Add("nn", "ん");

		ROMAN_TO_KANA.Add("ga", "が");
		ROMAN_TO_KANA.Add("gi", "ぎ");
		ROMAN_TO_KANA.Add("gu", "ぐ");
		ROMAN_TO_KANA.Add("ge", "げ");
		ROMAN_TO_KANA.Add("go", "ご");
		
		ROMAN_TO_KANA.Add("za", "ざ");
		ROMAN_TO_KANA.Add("zi", "じ");
		ROMAN_TO_KANA.Add("zu", "ず");
		ROMAN_TO_KANA.Add("ze", "ぜ");
		ROMAN_TO_KANA.Add("zo", "ぞ");
		ROMAN_TO_KANA.Add("ji", "じ");
		
		ROMAN_TO_KANA.Add("da", "だ");
		ROMAN_TO_KANA.Add("di", "ぢ");
		ROMAN_TO_KANA.Add("du", "づ");
		ROMAN_TO_KANA.Add("de", "で");
		ROMAN_TO_KANA.Add("do", "ど");
		
		ROMAN_TO_KANA.Add("ba", "ば");
		ROMAN_TO_KANA.Add("bi", "び");
		ROMAN_TO_KANA.Add("bu", "ぶ");
		ROMAN_TO_KANA.Add("be", "べ");
		ROMAN_TO_KANA.Add("bo", "ぼ");
		
		ROMAN_TO_KANA.Add("pa", "ぱ");
		ROMAN_TO_KANA.Add("pi", "ぴ");
		ROMAN_TO_KANA.Add("pu", "ぷ");
		ROMAN_TO_KANA.Add("pe", "ぺ");
		ROMAN_TO_KANA.Add("po", "ぽ");
		
		ROMAN_TO_KANA.Add("kya", "きゃ");
		ROMAN_TO_KANA.Add("kyu", "きゅ");
		ROMAN_TO_KANA.Add("kyo", "きょ");
		
		ROMAN_TO_KANA.Add("sya", "しゃ");
		ROMAN_TO_KANA.Add("syu", "しゅ");
		ROMAN_TO_KANA.Add("syo", "しょ");
		ROMAN_TO_KANA.Add("sha", "しゃ");
		ROMAN_TO_KANA.Add("shu", "しゅ");
		ROMAN_TO_KANA.Add("sho", "しょ");
		
		ROMAN_TO_KANA.Add("tya", "ちゃ");
		ROMAN_TO_KANA.Add("tyi", "ちぃ");
		ROMAN_TO_KANA.Add("tyu", "ちゅ");
		ROMAN_TO_KANA.Add("tye", "ちぇ");
		ROMAN_TO_KANA.Add("tyo", "ちょ");
		ROMAN_TO_KANA.Add("cha", "ちゃ");
		ROMAN_TO_KANA.Add("chu", "ちゅ");
		ROMAN_TO_KANA.Add("che", "ちぇ");
		ROMAN_TO_KANA.Add("cho", "ちょ");
		
		ROMAN_TO_KANA.Add("nya", "にゃ");
		ROMAN_TO_KANA.Add("nyi", "にぃ");
		ROMAN_TO_KANA.Add("nyu", "にゅ");
		ROMAN_TO_KANA.Add("nye", "にぇ");
		ROMAN_TO_KANA.Add("nyo", "にょ");
		
		ROMAN_TO_KANA.Add("hya", "ひゃ");
		ROMAN_TO_KANA.Add("hyi", "ひぃ");
		ROMAN_TO_KANA.Add("hyu", "ひゅ");
		ROMAN_TO_KANA.Add("hye", "ひぇ");
		ROMAN_TO_KANA.Add("hyo", "ひょ");
		
		ROMAN_TO_KANA.Add("mya", "みゃ");
		ROMAN_TO_KANA.Add("myi", "みぃ");
		ROMAN_TO_KANA.Add("myu", "みゅ");
		ROMAN_TO_KANA.Add("mye", "みぇ");
		ROMAN_TO_KANA.Add("myo", "みょ");
		
		ROMAN_TO_KANA.Add("rya", "りゃ");
		ROMAN_TO_KANA.Add("ryi", "りぃ");
		ROMAN_TO_KANA.Add("ryu", "りゅ");
		ROMAN_TO_KANA.Add("rye", "りぇ");
		ROMAN_TO_KANA.Add("ryo", "りょ");
		
		ROMAN_TO_KANA.Add("gya", "ぎゃ");
		ROMAN_TO_KANA.Add("gyi", "ぎぃ");
		ROMAN_TO_KANA.Add("gyu", "ぎゅ");
		ROMAN_TO_KANA.Add("gye", "ぎぇ");
		ROMAN_TO_KANA.Add("gyo", "ぎょ");
		
		ROMAN_TO_KANA.Add("zya", "じゃ");
		ROMAN_TO_KANA.Add("zyi", "じぃ");
		ROMAN_TO_KANA.Add("zyu", "じゅ");
		ROMAN_TO_KANA.Add("zye", "じぇ");
		ROMAN_TO_KANA.Add("zyo", "じょ");
		
		ROMAN_TO_KANA.Add("ja", "じゃ");
		ROMAN_TO_KANA.Add("ju", "じゅ");
		ROMAN_TO_KANA.Add("je", "じぇ");
		ROMAN_TO_KANA.Add("jo", "じょ");
		ROMAN_TO_KANA.Add("jya", "じゃ");
		ROMAN_TO_KANA.Add("jyi", "じぃ");
		ROMAN_TO_KANA.Add("jyu", "じゅ");
		ROMAN_TO_KANA.Add("jye", "じぇ");
		ROMAN_TO_KANA.Add("jyo", "じょ");
		
		ROMAN_TO_KANA.Add("dya", "ぢゃ");
		ROMAN_TO_KANA.Add("dyi", "ぢぃ");
		ROMAN_TO_KANA.Add("dyu", "ぢゅ");
		ROMAN_TO_KANA.Add("dye", "ぢぇ");
		ROMAN_TO_KANA.Add("dyo", "ぢょ");
		
		ROMAN_TO_KANA.Add("bya", "びゃ");
		ROMAN_TO_KANA.Add("byi", "びぃ");
		ROMAN_TO_KANA.Add("byu", "びゅ");
		ROMAN_TO_KANA.Add("bye", "びぇ");
		ROMAN_TO_KANA.Add("byo", "びょ");
		
		ROMAN_TO_KANA.Add("pya", "ぴゃ");
		ROMAN_TO_KANA.Add("pyi", "ぴぃ");
		ROMAN_TO_KANA.Add("pyu", "ぴゅ");
		ROMAN_TO_KANA.Add("pye", "ぴぇ");
		ROMAN_TO_KANA.Add("pyo", "ぴょ");
		
		ROMAN_TO_KANA.Add("fa", "ふぁ");
		ROMAN_TO_KANA.Add("fi", "ふぃ");
		ROMAN_TO_KANA.Add("fe", "ふぇ");
		ROMAN_TO_KANA.Add("fo", "ふぉ");
		ROMAN_TO_KANA.Add("fya", "ふゃ");
		ROMAN_TO_KANA.Add("fyu", "ふゅ");
		ROMAN_TO_KANA.Add("fyo", "ふょ");
		
		// The x- and l-prefixed spellings produce small kana, which lowerToUpperKana later
		// enlarges when the last romaji variant is built.
		ROMAN_TO_KANA.Add("xa", "ぁ");
		ROMAN_TO_KANA.Add("xi", "ぃ");
		ROMAN_TO_KANA.Add("xu", "ぅ");
		ROMAN_TO_KANA.Add("xe", "ぇ");
		ROMAN_TO_KANA.Add("xo", "ぉ");
		ROMAN_TO_KANA.Add("la", "ぁ");
		ROMAN_TO_KANA.Add("li", "ぃ");
		ROMAN_TO_KANA.Add("lu", "ぅ");
		ROMAN_TO_KANA.Add("le", "ぇ");
		ROMAN_TO_KANA.Add("lo", "ぉ");
		ROMAN_TO_KANA.Add("xya", "ゃ");
		ROMAN_TO_KANA.Add("xyu", "ゅ");
		ROMAN_TO_KANA.Add("xyo", "ょ");
		ROMAN_TO_KANA.Add("lya", "ゃ");
		ROMAN_TO_KANA.Add("lyu", "ゅ");
		ROMAN_TO_KANA.Add("lyo", "ょ");
		ROMAN_TO_KANA.Add("xtu", "っ");
		ROMAN_TO_KANA.Add("xtsu", "っ");
		
		ROMAN_TO_KANA.Add("wi", "うぃ");
		ROMAN_TO_KANA.Add("we", "うぇ");
		ROMAN_TO_KANA.Add("va", "ヴぁ");
		ROMAN_TO_KANA.Add("vi", "ヴぃ");
		ROMAN_TO_KANA.Add("vu", "ヴ");
		ROMAN_TO_KANA.Add("ve", "ヴぇ");
		ROMAN_TO_KANA.Add("vo", "ヴぉ");

		// Maps small hiragana, small full-width katakana and small half-width katakana to
		// full-size hiragana, so every small form folds into one plain hiragana spelling.
		KANA_LOWER_TO_UPPER = new Hashtable();
		KANA_LOWER_TO_UPPER.Add("ぁ", "あ");
		KANA_LOWER_TO_UPPER.Add("ぃ", "い");
		KANA_LOWER_TO_UPPER.Add("ぅ", "う");
		KANA_LOWER_TO_UPPER.Add("ぇ", "え");
		KANA_LOWER_TO_UPPER.Add("ぉ", "お");
		KANA_LOWER_TO_UPPER.Add("っ", "つ");
		KANA_LOWER_TO_UPPER.Add("ゃ", "や");
		KANA_LOWER_TO_UPPER.Add("ゅ", "ゆ");
		KANA_LOWER_TO_UPPER.Add("ょ", "よ");

		KANA_LOWER_TO_UPPER.Add("ァ", "あ");
		KANA_LOWER_TO_UPPER.Add("ィ", "い");
		KANA_LOWER_TO_UPPER.Add("ゥ", "う");
		KANA_LOWER_TO_UPPER.Add("ェ", "え");
		KANA_LOWER_TO_UPPER.Add("ォ", "お");
		KANA_LOWER_TO_UPPER.Add("ッ", "つ");
		KANA_LOWER_TO_UPPER.Add("ャ", "や");
		KANA_LOWER_TO_UPPER.Add("ュ", "ゆ");
		KANA_LOWER_TO_UPPER.Add("ョ", "よ");

		KANA_LOWER_TO_UPPER.Add("ｧ", "あ");
		KANA_LOWER_TO_UPPER.Add("ｨ", "い");
		KANA_LOWER_TO_UPPER.Add("ｩ", "う");
		KANA_LOWER_TO_UPPER.Add("ｪ", "え");
		KANA_LOWER_TO_UPPER.Add("ｫ", "お");
		KANA_LOWER_TO_UPPER.Add("ｯ", "つ");
		KANA_LOWER_TO_UPPER.Add("ｬ", "や");
		KANA_LOWER_TO_UPPER.Add("ｭ", "ゆ");
		KANA_LOWER_TO_UPPER.Add("ｮ", "よ");
	}
	
	/// <summary>
	/// 入力された文字列をチェック
	/// </summary>
	public static bool checkWord(string word)
	{
		// Trim throws on a null word, so callers must pass a string; an empty or all-whitespace
		// word counts as rejected.
		word = word.Trim();

		if (word.Length <= 0)
		{
			return true;
		}

		//１文字づつ表現可能かを分析
		string string_1word = string.Empty;
		// Each character is measured alone with NGUIText, and a printed width of zero or less
		// rejects the whole word.
		for (int i = 0; i < word.Length; i++)
		{
			string_1word = string.Empty + word[i];

			Vector2 textSize = !string.IsNullOrEmpty(string_1word) 
				? NGUIText.CalculatePrintedSize(string_1word) 
				: Vector2.one;

			//1文字でも表現不可能な場合は入力不可
			if (textSize.x <= 0)
			{
				return true;
			}
		}
		
		// Words carrying color markup are rejected before any master lookup.
		if (checkColorCode(word))
		{
			return true;
		}
		
		// Candidate spellings are collected without duplicates, so a word already in lower case
		// does not add a second identical entry.
		Dictionary<uint, MasterCheckWord> entrys  = SingletonBase<DataManager>.getInstance().masterCheckWord.getAll();
		List<string> checkList = new List<string>();
		
		checkList.Add(word);
		
		string workStr = word.ToLower();
		if (!checkList.Contains(workStr))
		{
			checkList.Add(workStr);
		}

		workStr = word.ToUpper();
		if (!checkList.Contains(workStr))
		{
			checkList.Add(workStr);
		}
		
		// Example: キャ becomes キや here, because only the small ャ is in KANA_LOWER_TO_UPPER; kana
		// type is ignored in the later comparisons.
		workStr = lowerToUpperKana(word);
		if (!checkList.Contains(workStr))
		{
			checkList.Add(workStr);
		}
		
		// Full-width Latin letters and digits are dropped, and the rest is read as romaji. For
		// example, kyou becomes きょう, while non-romaji characters pass through unchanged.
		workStr = romanToHirakana(word);
		if (!checkList.Contains(workStr))
		{
			checkList.Add(workStr);
		}
		
		// ローマ字だけの場合を考慮し最後に大文字変換処理
		workStr = lowerToUpperKana(workStr);
		// Enlarges the small kana produced by the romaji conversion, so kyou also yields きよう. For
		// a word without romaji, this usually equals an earlier variant and is skipped.
		if (!checkList.Contains(workStr))
		{
			checkList.Add(workStr);
		}

		// 大小文字無視で文字列チェックを行う
		CompareInfo culture = CultureInfo.CurrentCulture.CompareInfo;
		
		// Entries are tried in dictionary order, and the first match of any variant rejects the
		// word. With an empty master table, every word that passed the earlier checks is accepted.
		foreach(KeyValuePair<uint, MasterCheckWord> entry in entrys)
		{
			// 前後に*の付いているかいないか
			string settings = entry.Value.settings;

			// A settings value with * at both ends, including a lone *, lets the entry's list text
			// appear anywhere: IndexOf searches for list inside each variant.
			if (settings.StartsWith("*") && settings.EndsWith("*"))
			{
				// 前後いずれか部分一致
				foreach(string checkWord in checkList)
				{
					// 大小文字、カタカナひらがな無視
					int index = culture.IndexOf(checkWord, entry.Value.list, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreSymbols | CompareOptions.IgnoreWidth | CompareOptions.IgnoreKanaType);
				
					if (0 <= index)
					{
						return true;
					}
				}
			}
			else if (settings.EndsWith("*"))
			{
				// 後ろ部分一致
				foreach(string checkWord in checkList)
				{
					// 先頭部分で一致
					bool isbom = culture.IsPrefix(checkWord, entry.Value.list, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreSymbols | CompareOptions.IgnoreWidth | CompareOptions.IgnoreKanaType);
					
					// For settings ending in *, the variant must begin with the list text; for
					// example, list abc rejects abcdef.
					if (isbom)
					{
						return true;
					}
				}
			}
			else if (settings.StartsWith("*"))
			{
				// 前部分一致
				foreach(string checkWord in checkList)
				{
					// 終端部分で一致
					bool isbom = culture.IsSuffix(checkWord, entry.Value.list, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreSymbols | CompareOptions.IgnoreWidth | CompareOptions.IgnoreKanaType);
					
					// For settings starting with *, the variant must end with the list text; for
					// example, list abc rejects xyzabc.
					if (isbom)
					{
						return true;
					}
				}
			}
			else
			{
				// 完全に一致
				foreach(string checkWord in checkList)
				{
					// 大小文字、カタカナひらがな無視
					int isbom = string.Compare(checkWord, entry.Value.list, CultureInfo.InvariantCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreSymbols | CompareOptions.IgnoreWidth | CompareOptions.IgnoreKanaType);
					
					// 一致するか
					if (isbom == 0)
					{
						// Without any *, the whole variant must equal the list text. This branch
						// compares with the invariant culture, while the other branches use the
						// current culture.
						return true;
					}
				}
			}
		}
		
		// Reached only when no variant matched any entry, so the word is accepted.
		return false;
	}
	
	/// <summary>
	/// 小文字を大文字に変換
	/// </summary>
	private static string lowerToUpperKana(string regStr)
	{
		// Replace runs once per table key in Hashtable order. Each key is a single character that
		// never appears as a value, so the order does not change the result.
		string workStr = regStr;

		// 置換テーブルにある小文字を大文字に置き換えます
		foreach(string key in KANA_LOWER_TO_UPPER.Keys)
		{
			workStr = workStr.Replace(key, (string)KANA_LOWER_TO_UPPER[key]);
		}

		return workStr;
	}

	/// <summary>
	/// ローマ字文字列からかなに変換
	/// </summary>
	/// <param name="regStr">ローマ字文字列</param>
	/// <returns>かな文字列</returns>
	private static string romanToHirakana(string regStr)
	{
		int i = 0;
		int len = 0;

		// 小文字に変換
		regStr = regStr.ToLower();

		// 全角文字削除
		Regex regexKanaReg = new Regex("[０-９Ａ-Ｚａ-ｚ：－\u3000]+");
		// After lower-casing, full-width digits and letters, the full-width colon and dash, and
		// the ideographic space are removed, so only half-width romaji can be matched.
		regStr = regexKanaReg.Replace(regStr, string.Empty);
		
		// 正規表現文字列を作成
		string regexStr = createRegex();

		// 変換後の文字列を格納
		string kanaStr = string.Empty;

		// 上記テーブルで正規表現を使って文字列を分解してつなぎ直します
		for (i = 0, len = regStr.Length; i < len; i++)
		{
			// 文字列を切り出す
			string str = regStr.Substring(i);

			// 作成した正規表現で先頭からチェックする
			Match match = Regex.Match(str, regexStr);

			// The pattern is anchored with ^, so any match starts at position i; the text is
			// consumed left to right, one syllable per step.
			if (match.Success)
			{
				// 'n'が単独で有る場合はひらがなの'ん'に変換
				if (match.Captures[0].Value.Equals("n"))
				{
					// Reached for an n followed by something other than a vowel, y plus a vowel,
					// or the end. For example, kanji gives か, ん, じ.
					kanaStr += "ん";
				}
				// 同じ文字の子音が続く場合は、促音に変換
				else if (Regex.IsMatch(match.Captures[0].Value, "^([^n])\\1$"))
				{
					// A doubled consonant such as kk writes っ. The i-- cancels one step of the
					// advance below, so the second consonant starts the next syllable: kka gives
					// っか.
					kanaStr += "っ";

					// 次に格納する文字を正しいものにしておく
					i--;
				}
				else
				{
					// The Hashtable lookup returns the kana stored for the matched key, which is
					// appended as text.
					kanaStr += ROMAN_TO_KANA[match.Captures[0].Value];
				}
				
				// Moves i to the last character consumed; the loop's i++ then steps past the
				// match.
				i += match.Captures[0].Value.Length - 1;;
			}
			else
			{
				// Characters that no pattern covers, such as kanji, digits or an n at the very
				// end, are copied unchanged.
				kanaStr += regStr[i];
			}
		}

		return kanaStr;
	}
	
	/// <summary>
	/// 正規表現文字列の生成
	/// </summary>
	/// <returns>作られた文字列</returns>
	private static string createRegex()
	{
		// The pattern tries every ROMAN_TO_KANA key as an alternative at the start of the string,
		// before the extra clauses.
		string regexStr = "^(?:";
		
		// テーブルのキーでループします
		foreach (string key in ROMAN_TO_KANA.Keys)
		{
			regexStr += key + "|";
		}
		
		// memo:ローマ字からかな文字を作る構造上の処理
		// 上記のテーブルにあるもの以外は、全てにマッチしないようにしておきます
		regexStr += "(?:n(?![aiueo]|y[aiueo]|$))|([^aiueon])\\1)";
		// The appended clauses also match a lone n that is not followed by a vowel, y plus a
		// vowel, or the end. They also match any doubled character other than a vowel or n. The
		// whole pattern is rebuilt on every conversion.
		return regexStr;
	}

	/// <summary>
	/// 入力された文字列にカラーコードが含まれていないか確認をする
	/// </summary>
	/// <param name="regStr">検索するキーワード</param>
	/// <returns>カラーコードが含まれているかどうか</returns>
	private static bool checkColorCode(string regStr)
	{
		// カラーコードをハッシュ値指定しているか
		Regex findKeysObj = new Regex("\\[[a-fA-F0-9]{6}\\]");
		// Matches NGUI's color tag form, a six-digit hex code in brackets such as [ff0000].
		bool hashResult = findKeysObj.IsMatch(regStr);
		
		// 終端タグが入っているか
		bool endResult = regStr.IndexOf("[-]") >= 0;

		// The closing tag [-] on its own is also enough to reject the word.
		return hashResult || endResult;
	}
}
