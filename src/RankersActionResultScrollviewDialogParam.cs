/*
 * Collects the cell Data entries for the ranker result dialog. The three addData overloads funnel
 * into the last one, which appends to datas in call order.
 */
using System.Collections.Generic;

public class RankersActionResultScrollviewDialogParam : AbstractDialogParam
{
    private List<RankersActionResultScrollviewDialogCell.Data> _datas = new List<RankersActionResultScrollviewDialogCell.Data>();

    public List<RankersActionResultScrollviewDialogCell.Data> datas { 
        get { return _datas; } 
    }

    public void addData(DungeonPlay.REQUEST request, AbstractCharacter character, Card card)
    {
        // カードデータ作成
        PossessionCard.TYPE cardType = PossessionCard.TYPE.DECK;

        uint cardId = card.m.cardId;
        // Card ids from 399000 to 399999 inclusive are wrapped as CLASS cards, and all others as
        // DECK. For example, 399500 gives CLASS, while 400000 and 398999 give DECK.
        if (cardId >= 399000u && cardId <= 399999u)
        {
            cardType = PossessionCard.TYPE.CLASS;
        }

        addData(request, character, new PossessionCard(card, cardType));
    }

    public void addData(DungeonPlay.REQUEST request, AbstractCharacter character, PossessionCard card)
    {
        addData(new RankersActionResultScrollviewDialogCell.Data(request, character, card));
    }

    public void addData(RankersActionResultScrollviewDialogCell.Data data)
    {
        _datas.Add(data);
    }
}
