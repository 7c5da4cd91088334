/*
 * Sends replies for a list of targets, each made of a character code and a card id.
 */
using System.Collections.Generic;

public class NetworkApiDungeonCreateReplys : AbstractNetworkApiDungeon{
	
	public const string DELIMITER = ",";

    private List<ReplyTarget> _targets = new List<ReplyTarget>();

	public override string connectPath{
		get{ return "app/api/dungeon/create_replys"; }
	}

    public List<ReplyTarget> targets
    {
        get { return _targets; }
        set { _targets = value; }
    }
	
	protected override NetworkRequest createRequest(){
		NetworkRequest request = base.createRequest();
		
		Sys.assert( 0 < _targets.Count, "targets is empty." );

		string replys = string.Empty;

        // Flattens the targets into one comma list of code and card id in turn, so two targets
        // give "codeA,5,codeB,9". targets must not be empty.
        _targets.ForEach((target) =>
        {
            replys += target.character.characterCode + DELIMITER;
            replys += target.card.m.cardId + DELIMITER;
        });

        request.setUrlParam("replys", replys.Substring(0, replys.Length - DELIMITER.Length));
		
		return request; 
	}
}
