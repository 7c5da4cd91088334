/*
 * Loads four question-related master CSV tables into keyed Hashtables and answers lookups against
 * them. updateFromMaster expects the CSVs in the order that getResPaths lists their paths. It
 * checks each CSV by name, then rebuilds the question, ranking-text, reward and coop-card tables
 * one after another, yielding between them. The getters read those tables afterwards, and all but
 * getReward assert that the key exists before casting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MasterQuestionDriver:AbstractDriver, IMasterDriver {
	protected Hashtable _questions = new Hashtable();
	protected Hashtable _rankingText = new Hashtable();
	protected Hashtable _rewards = new Hashtable();
	protected Hashtable _coopCards = new Hashtable();

	public MasterQuestionDriver():base(DRIVER_TYPE.MASTER){
		
	}
	/// <summary>
	/// Only question records are returned; ranking texts, rewards and coop cards are left out.
	/// </summary>
	public override List<AbstractData> getDatas(){
		List<AbstractData> ret = new List<AbstractData> ();
		foreach (MasterQuestion data in _questions.Values) {
			ret.Add(data);
		}
		return ret;
	}

	/// <summary>
	/// Each Update call gets the key column name, a parser that turns that column's text into a
	/// uint key, and a factory that builds the record from that key. The factories here ignore
	/// their header and row arguments.
	/// </summary>
	public IEnumerator updateFromMaster(HeaderCSVObj[] csvs){
		// The CSV count must match the four resource paths, and positions 0 to 3 must follow their
		// order.
		Sys.assert (csvs.Length == getResPaths(null).Length,"There is not question csv or it isnt mission csv.");

		HeaderCSVObj questionCsv = csvs [0];
		HeaderCSVObj rankingTextCsv = csvs [1];
		HeaderCSVObj rewardCsv = csvs [2];
		HeaderCSVObj coopCardCsv = csvs [3];

		Sys.assert (questionCsv.name.Equals ("MasterQuestion"),"csvs index 0 is not master question.");
		Sys.assert (rankingTextCsv.name.Equals ("MasterQuestionChoiceRankingText"),"csvs index 0 is not master question choice ranking text.");
		Sys.assert (rewardCsv.name.Equals ("MasterQuestionReward"),"csvs index 0 is not master question reward.");
		Sys.assert (coopCardCsv.name.Equals ("MasterQuestionCoopCard"),"csvs index 0 is not master question coop card.");

		_questions.Update<uint>("questionId",
			(key)=>{
				return uint.Parse (key);
			},
			(h,r,key)=>{
				MasterQuestion masterQuestion = new MasterQuestion (key);
				return masterQuestion;
			},
			questionCsv
		);
		// Each yield hands control back to whoever steps this enumerator, so the four tables are
		// built over separate steps.
		yield return null;

		_rankingText.Update<uint> ("rankingId",
			(key) => {
				return uint.Parse (key);
			},
			(h, r, key) => {
				MasterQuestionChoiceRankingText rankingText = new MasterQuestionChoiceRankingText (key);
				return rankingText;
			},
			rankingTextCsv
        );
		yield return null;

		// Rewards are keyed by their hitRatio threshold rather than by a separate id.
		_rewards.Update<uint>("hitRatio", 
			(key)=>{
				return uint.Parse(key);
			}, 
			(h, r, key)=>{
				MasterQuestionReward reward = new MasterQuestionReward(key);
				return reward;
			}, 
			rewardCsv
	    );
		yield return null;

		_coopCards.Update<uint> ("coopCardId",
			(key)=>{
				return uint.Parse(key);
			},
			(h, r, key)=>{
				MasterQuestionCoopCard coopCard = new MasterQuestionCoopCard(key);
				return coopCard;
			},
			coopCardCsv
		);
    }
	public string[] getResPaths(string[] keys){
		return new string[4]{ "Question/MasterQuestion", "Question/MasterQuestionChoiceRankingText", "Question/MasterQuestionReward", "Question/MasterQuestionCoopCard" };
	}

	public MasterQuestion get(uint questionId){
		Sys.assert (_questions.ContainsKey (questionId),"unknown questionId. "+questionId);
		return (MasterQuestion) _questions [questionId];
	}
	public Dictionary<uint, MasterQuestion> getAll() {
		return _questions.ToDictionary<uint, MasterQuestion> ();
    }
	public string getQuestionChoiceRankingText(uint rankingId){
		Sys.assert (_rankingText.ContainsKey (rankingId), "unknown rankingId. " + rankingId);
		MasterQuestionChoiceRankingText rankingText = (MasterQuestionChoiceRankingText) _rankingText [rankingId];
		return rankingText.text;
    }
	public string getQuestionChoiceRankingContent(uint rankingId){
		Sys.assert (_rankingText.ContainsKey (rankingId), "unknown rankingId. " + rankingId);
		MasterQuestionChoiceRankingText rankingText = (MasterQuestionChoiceRankingText) _rankingText [rankingId];
		return rankingText.content;
    }
	/// <summary>
	/// Returns the reward with the highest hitRatio threshold not above the given one. It returns
	/// null when every threshold is higher or no rewards are loaded. For thresholds 0, 50 and 80
	/// and hitRatio 60, the ascending sort visits 0 and then 50, both of which qualify, while 80
	/// does not, so the 50 reward is returned.
	/// </summary>
	public MasterQuestionReward getReward(uint hitRatio){
		MasterQuestionReward reward = null;

		MasterQuestionReward[] dist = new MasterQuestionReward[_rewards.Count];
		_rewards.Values.CopyTo (dist, 0);
		Array.Sort (dist, (a, b) => (int)(a.hitRatio - b.hitRatio));

		foreach (MasterQuestionReward it in dist) {
			if (it.hitRatio <= hitRatio) {
				reward = it;
			}
		}
		return reward;
    }
	public string getCoopCardDispStr(uint coopCardId){
		Sys.assert (_coopCards.ContainsKey (coopCardId), "unknown coopCardId. " + coopCardId);
		MasterQuestionCoopCard coopCard = (MasterQuestionCoopCard) _coopCards [coopCardId];
		return coopCard.dispStr;
	}
	public string getCoopCardContentStr(uint coopCardId){
		Sys.assert (_coopCards.ContainsKey (coopCardId), "unknown coopCardId. " + coopCardId);
		MasterQuestionCoopCard coopCard = (MasterQuestionCoopCard) _coopCards [coopCardId];
		return coopCard.dispContentStr;
	}
}
