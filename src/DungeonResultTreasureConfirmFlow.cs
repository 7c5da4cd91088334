/*
 * Serialized asset that lists, for each result screen, a title locale string and the treasure
 * types that screen shows.
 */
using UnityEngine;

public class DungeonResultTreasureConfirmFlow : ScriptableObject
{
	[System.Serializable]
	public class Disp
	{
		[SerializeField]
		private Treasure.TYPE[] _dispTreasureTypes;
		[SerializeField]
		private string _resultTitleLocale = string.Empty;

		public string resultTitleLocale { get { return _resultTitleLocale; } }
		public Treasure.TYPE[] dispTreasureTypes { get { return _dispTreasureTypes; } }
	}

	[SerializeField]
	private Disp[] _results;

	public Disp[] results { get { return _results; } }
}
