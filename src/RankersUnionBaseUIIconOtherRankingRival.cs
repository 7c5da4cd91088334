/// <summary>
/// Rival icon backed by an other-ranking rival unit. The unit is stored before base init because
/// that init calls updateDisp, which reads rivalUnit.
/// </summary>
public class RankersUnionBaseUIIconOtherRankingRival : AbstractRankersUnionBaseUIIconRival {
    private RankersUnionBaseRankingRivalOtherUnit _charaCtrl;
    protected override IRankersUnionBaseRankingRivalUnit rivalUnit { get { return this._charaCtrl; } }

    public void init(RankersUnionBaseRankingRivalOtherUnit character, UnityEngine.Transform parent, RankersUnionBaseCamera cameraCtrl) {
        this._charaCtrl = character;
        base.init(character.obj, parent, cameraCtrl);
    }
}
