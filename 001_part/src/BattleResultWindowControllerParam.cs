public class BattleResultWindowControllerParam : AbstractPrefabParam {}
