/// <summary>
/// Rival icon backed by a pushing-ranking rival unit. The unit is stored before base init because
/// that init calls updateDisp, which reads rivalUnit.
/// </summary>
public class RankersUnionBaseUIIconPushRankingRival : AbstractRankersUnionBaseUIIconRival {
    private RankersUnionBaseRankingRivalPushingUnit _charaCtrl;
    protected override IRankersUnionBaseRankingRivalUnit rivalUnit { get { return this._charaCtrl; } }

    public void init(RankersUnionBaseRankingRivalPushingUnit character, UnityEngine.Transform parent, RankersUnionBaseCamera cameraCtrl) {
        this._charaCtrl = character;
        base.init(character.obj, parent, cameraCtrl);
    }
}
