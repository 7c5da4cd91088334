/*
 * Builds display text for the UI: countdowns measured against TimeManager's current time, fixed
 * date layouts, and message templates whose <<name>> placeholders are filled in by string
 * replacement. The countdown methods share formatFromSecond, which rounds up to whole minutes and
 * prints an hour field three characters wide. DUNGEON_REMAINING_HOUR_DIGIT_MAX ties that width to
 * the point past which the dungeon countdown stops showing a number. The template methods do not
 * depend on each other. Those that go through the private replace helper, or have their own null
 * check, turn a null template into an empty string; the rest call string.Replace on it directly,
 * so their template must not be null.
 */
using UnityEngine;
using System;
using System.Text;

public static class UIFormat {

	/// <summary>
	/// Width of the hour field in formatFromSecond; it also sets the dungeon countdown cutoff
	/// below.
	/// </summary>
	private static readonly int DUNGEON_REMAINING_HOUR_DIGIT_MAX = 3;
	/// <summary>
	/// 10^3 = 1000 hours, the first hour count that needs more than three digits.
	/// </summary>
	private static readonly int DUNGEON_REMAINING_HOUR_MAX = (int)Math.Pow(10, DUNGEON_REMAINING_HOUR_DIGIT_MAX);

	/// <summary>
	/// Returns the remaining time as hours:minutes, or an unpadded 0:00 once closeTime has passed,
	/// or --:-- when 1000 or more hours remain.
	/// </summary>
	public static string formatDungeonRemainingTime(DateTime closeTime)
	{
		var now = TimeManager.getInstance().now();
		if(now >= closeTime){
			return "0:00";
		}

		var remainingTimeSpan = closeTime - now;
		if(remainingTimeSpan.TotalHours >= DUNGEON_REMAINING_HOUR_MAX){
			return "--:--";
		}

		return formatFromSecond((float)remainingTimeSpan.TotalSeconds);
	}
	
	/// <summary>
	/// Same countdown with no cap, so a span of 1000 hours or more prints more than three hour
	/// digits.
	/// </summary>
	public static string formatRemainingTime(DateTime time)
	{
		var now = TimeManager.getInstance().now();
		if(now >= time){
			return "0:00";
		}
	
		return formatFromSecond((float)(time - now).TotalSeconds);
	}
	
	/// <summary>
	/// Shows only one coarse unit, followed by the caller's label for it: whole 30-day months, else
	/// whole days, else hours and minutes. Example: 45 days gives 1 and month; 5 days gives 5 and
	/// day; 2 h 7 min 50 s gives 2, hour, 7 and minute, with the minutes truncated and not padded.
	/// </summary>
	public static string formatRemainingTime(DateTime time, string month, string day, string hour, string minute)
	{
		var now = TimeManager.getInstance().now();
		if(now >= time){
			// An expired time still shows zero hours and zero minutes, with both labels.
			return "0" + hour + "0" + minute;
		}
		var remainingTimeSpan = time - now;
		// A month is counted as 30 days, whatever the real calendar length.
		int monthSpan = remainingTimeSpan.Days / 30;
		if(monthSpan > 0){
			return monthSpan + month;
		}
		int daySpan = remainingTimeSpan.Days;
		if(daySpan > 0){
			return daySpan + day;
		}
		int hourSpan = remainingTimeSpan.Hours;
		int minuteSpan = remainingTimeSpan.Minutes;
		return hourSpan + hour + minuteSpan + minute;
	}

	/// <summary>
	/// Converts minutes to seconds, so a fraction of a minute rounds up in formatFromSecond.
	/// </summary>
	public static string formatFromMinute(float time){
		return formatFromSecond(time*60);
	}

	/// <summary>
	/// Rounds up to the next whole minute by taking the ceiling of the seconds and adding 59 before
	/// the integer divisions. Example: 61 s becomes 120, giving 0 h 2 min, shown as "  0:02"; 60 s
	/// becomes 119, giving 1 min; 3600 s becomes 3659, giving 1 h and 60 % 60 = 0 min. The hour is
	/// right-aligned to at least three characters and the minutes are zero-padded to two.
	/// </summary>
	public static string formatFromSecond(float time){
		int TIME = UnityEngine.Mathf.CeilToInt(time) + 59;
		int min = UnityEngine.Mathf.FloorToInt((TIME/60f))%60;
		int hour = UnityEngine.Mathf.FloorToInt((TIME/3600f));
		string fmt = "{0," + DUNGEON_REMAINING_HOUR_DIGIT_MAX + "}:{1:D2}";
		return string.Format( fmt , hour , min);
	}

	/// <summary>
	/// Month and day are zero-padded, e.g. 03/07.
	/// </summary>
	public static string formatMonthDay(DateTime time)
	{
		return string.Format("{0:D2}/{1:D2}", time.Month, time.Day);
	}

	public static string formatYearMonthDayTime(DateTime time)
	{
		// The year has four digits; month, day and hour are space-padded to two; the minute is
		// zero-padded; each value is followed by its unit character.
		return string.Format("{0:D4}年{1,2}月{2,2}日{3,2}時{4:D2}分", time.Year, time.Month, time.Day, time.Hour, time.Minute);
	}

	public static string replaceCharacterName(string str, string characterName)
	{
		return replace(str, "<<charaname>>", characterName);
	}
	
	public static string replaceItemName(string str, string itemName)
	{
		return replace(str, "<<itemName>>", itemName);
	}
	
	public static string replaceDescs(string str, string descs)
	{
		return replace(str, "<<descs>>", descs);
	}

	public static string replaceCurrency(string str, string currency) 
	{
		return replace(str, "<<currency>>", currency);
	}

	/// <summary>
	/// The replacements run in order on the growing result, so if the currency text contains
	/// &lt;&lt;count&gt;&gt; or &lt;&lt;itemName&gt;&gt;, that gets replaced as well.
	/// </summary>
	public static string replaceShopBuyConfirm(string str, string currency, uint count, string itemName)
	{
		return replaceCurrency(str, currency).Replace("<<count>>", count.ToString()).Replace("<<itemName>>", itemName);
	}

	public static string replaceNotEnoughCount(string str, uint haveCount, uint necessaryCount)
	{
		return str.Replace("<<havecount>>", haveCount.ToString()).Replace("<<necessarycount>>", necessaryCount.ToString());
	}
	
	public static string replaceUseItemConfirm(
		string str,
		string itemName,
		string itemDesc,
		uint beforeCount = 0,
		uint afterCount = 0,
		uint beforeHp = 0,
		uint afterHp = 0,
		uint beforeLuck = 0,
		uint afterLuck = 0)
	{
		// Number of items used, e.g. 5 before and 3 after gives 2. afterCount must not be greater
		// than beforeCount, or this uint subtraction wraps to a huge value in the default
		// unchecked context.
		var useCount = beforeCount - afterCount ;
		return str.Replace("<<itemName>>", itemName)
				  .Replace("<<itemDesc>>", itemDesc)
				  .Replace("<<useCount>>", useCount.ToString())
				  .Replace("<<beforeCount>>", beforeCount.ToString())
				  .Replace("<<afterCount>>", afterCount.ToString())
				  .Replace("<<beforeHP>>", beforeHp.ToString())
				  .Replace("<<afterHP>>", afterHp.ToString())
				  .Replace("<<beforeLUCK>>", beforeLuck.ToString())
				  .Replace("<<afterLUCK>>", afterLuck.ToString());
	}

	public static string replaceRankingHeldPeriod(string str, DateTime startTime, DateTime endTime)
	{
		// Month, day and hour are not padded, but minutes get two digits, so 9:05 rather than 9:5.
		return str.Replace("<<startmonth>>", startTime.Month.ToString())
				  .Replace("<<startday>>", startTime.Day.ToString())
				  .Replace("<<starthour>>", startTime.Hour.ToString())
				  .Replace("<<startminute>>", string.Format("{0:D2}", startTime.Minute))
				  .Replace("<<endmonth>>", endTime.Month.ToString())
				  .Replace("<<endday>>", endTime.Day.ToString())
				  .Replace("<<endhour>>", endTime.Hour.ToString())
				  .Replace("<<endminute>>", string.Format("{0:D2}", endTime.Minute));
	}

	public static string replaceCount(string str, uint count)
	{
		return str.Replace("<<count>>", count.ToString());
	}

	public static string replaceCountMax(string str, uint countMax)
	{
		return str.Replace("<<countMax>>", countMax.ToString());
	}

	public static string replaceDeckCopyMsg(string str, string srcCharaName, string srcDeckName, string dstCharaName, string dstDeckName)
	{
		return str.Replace("<<srcCharaName>>", srcCharaName ).Replace("<<srcDeckName>>", srcDeckName)
				  .Replace("<<dstCharaName>>", dstCharaName ).Replace("<<dstDeckName>>", dstDeckName);
	}

	public static string replaceQuestionResultMsg(string str, string count1, string count2, string charaName, string questionName, string effectName)
	{
		return str.Replace("<<count1>>", count1)
				  .Replace("<<count2>>",count2)
				  .Replace("<<charaname>>",charaName)
				  .Replace("<<questiontitle>>",questionName)
				  .Replace("<<effectname>>",effectName);
	}
	
	public static string replaceLevelUpMsg(string str, string prevLevel, string level, string prevMaxHp, string hpMaxBase)
	{
		return str.Replace("<<prevLevel>>", prevLevel)
				  .Replace("<<level>>",level)
				  .Replace("<<prevMaxHp>>",prevMaxHp)
				  .Replace("<<hpMaxBase>>",hpMaxBase);
	}
	
	public static string replaceFragmentNotGetMsg(string str, string fragmentName)
	{
		return str.Replace("<<fragmentName>>", fragmentName);
	}

	public static string replaceFragmentGetMsg(string str, string sourceName, string fragmentName, string preCount, string afterCount, uint getCount)
	{
		return str.Replace("<<sourceName>>", sourceName).Replace("<<fragmentName>>",fragmentName).Replace("<<preCount>>",preCount).Replace("<<afterCount>>",afterCount).Replace("<<getCount>>",getCount.ToString());
	}

	public static string replaceFragmentCompMsg(string str, string fragmentName, string allFragCount, string itemName, 
		string preItemCount, string afterItemCount, uint preItemFragCount, uint afterItemFragCount, uint getCount){
		// StringBuilder.Replace changes the buffer in place and returns the same builder, so the
		// whole chain works on one copy of str.
		StringBuilder sbuilder = new StringBuilder(str);
		sbuilder = sbuilder.Replace("<<fragmentName>>", fragmentName)
				 .Replace("<<itemName>>", itemName)
				 .Replace("<<allFragCount>>", allFragCount)
				 .Replace("<<preItemCount>>", preItemCount)
				 .Replace("<<afterItemCount>>", afterItemCount)
				 .Replace("<<preItemFragCount>>", preItemFragCount.ToString())
				 .Replace("<<afterItemFragCount>>",afterItemFragCount.ToString())
				 .Replace("<<getCount>>",getCount.ToString());
		return sbuilder.ToString();
	}

	/// <summary>
	/// Wraps value in [RRGGBB]…[-] colour markup. Each channel, expected in 0..1, is scaled by 255
	/// and truncated: r = 0.5 gives 127, written 7F. Alpha is ignored.
	/// </summary>
	public static string replaceColorChart(Color baseColor, string value)
	{
		return "[" + ((int)(baseColor.r * 255)).ToString("X2")
			+ ((int)(baseColor.g * 255)).ToString("X2")
			+ ((int)(baseColor.b * 255)).ToString("X2")
			+ "]" + value + "[-]";
	}

	public static string replaceDungeonStartCutInUnderMsg(string str ,string dungeonName ,uint floorId)
	{
		return str.Replace("<<dungeonName>>",dungeonName).Replace("<<floor>>",floorId.ToString());
	}
	
	public static string replaceEventName(string str, string eventName)
	{
		return str.Replace("<<eventName>>",eventName);
	}

	public static string replaceGetAssistCardMsg(string str, int count, uint luckMaxUp)
	{
		return str.Replace("<<count>>",count.ToString()).Replace("<<luckMaxUp>>",luckMaxUp.ToString());
	}

	public static string replaceGiftReceivedMsg(string str ,string symbolMul ,string giftName, string category, uint count)
	{
		// A count of zero removes the placeholder; otherwise symbolMul comes before the number.
		var display = count > 0 ? symbolMul + count : string.Empty;
		return str.Replace("<<category>>", category).Replace("<<giftName>>",giftName).Replace("<<count>>",display);
	}
	
	public static string replaceTreasureBoxLostNotOpenMsg(string str ,string levelName)
	{
		return str.Replace("<<levelName>>" ,levelName);
	}

	public static string replaceDiffRank(string str, string mineCharaName, string rivalCharaName, string rank, string grade)
	{
		return str.Replace("<<mineCharaName>>", mineCharaName)
				  .Replace("<<rivalCharaName>>", rivalCharaName)
				  .Replace("<<rank>>", rank)
				  .Replace("<<grade>>", grade);
	}

	public static string replaceDungeonClearBonus(string str, string dungeonName , float rate)
	{
		// float.ToString uses the current culture, so the decimal separator can differ between
		// locales.
		return str.Replace("<<dungeonName>>" , dungeonName).Replace("<<rate>>" , rate.ToString());
	}

	public static string replaceRemainingTime(string str, string remainingTime)
	{
		return str.Replace("<<remainingTime>>" ,remainingTime);
	}

	public static string replaceSeason(string str, uint season)
	{
		return str.Replace("<<season>>", season.ToString());
	}

	public static string replaceGiftReceivedDisp(string str, string name, uint count = 0)
	{
		// A count of 0, the default, blanks the placeholder.
		var display = count > 0 ? count.ToString() : string.Empty;
		return str.Replace("<<name>>", name).Replace("<<count>>",display);
	}

	public static string replaceLockType(string str, string lockType)
	{
		return str.Replace("<<lockType>>", lockType);
	}

	public static string replaceFloor(string str, uint floor){
		if(str == null){
			return string.Empty;
		}
		return str.Replace("<<floor>>", floor.ToString());
	}
	
	public static string replaceChangeDeckName(string str, string prevDeckName, string curDeckName) {
		if (str == null) {
			return string.Empty;
		}
		return str.Replace("<<prevDeckName>>", prevDeckName).Replace("<<curDeckName>>", curDeckName);
	}

	public static string replaceParam(string str, string param){
		if(str == null){
			return string.Empty;
		}
		return str.Replace("<<p>>", param);
	}

	public static string replaceParam2(string str, string param){
		if(str == null){
			return string.Empty;
		}
		return str.Replace("<<p2>>", param);
	}

	public static string replaceTime(string str, string time){
		if(str == null){
			return string.Empty;
		}
		return str.Replace("<<time>>", time);
	}
	
	public static string replaceTurn(string str, string turn){
		if(str == null){
			return string.Empty;
		}
		return str.Replace("<<turn>>", turn);
	}
	
	public static string replaceGoodjobInfo(string str, string name, string desc, string rarity) {
		if(str == null){
			return string.Empty;
		}
		return str.Replace("<<name>>", name).Replace("<<desc>>", desc).Replace("<<rarity>>",rarity);
	}
	
	public static string replaceTime(string str, int hours, int minutes, int seconds){
		if(str == null){
			return string.Empty;
		}
		// The values are not padded, e.g. 5 minutes prints 5, not 05.
		return str.Replace("<<hour>>", hours.ToString()).Replace("<<min>>", minutes.ToString()).Replace("<<second>>", seconds.ToString());
	}

	public static string replaceDeckName(string str, string deckName)
	{
		return replace(str, "<<deckName>>", deckName);
	}

	/// <summary>
	/// Used by several replaceX methods. A null template becomes an empty string instead of
	/// throwing, and every occurrence of key is replaced.
	/// </summary>
	private static string replace(string str, string key, string rep)
	{
		if(str == null){
			return string.Empty;
		}
		return str.Replace(key, rep);
	}
}
