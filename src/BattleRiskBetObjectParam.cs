public class BattleRiskBetObjectParam : AbstractPrefabParam {}
