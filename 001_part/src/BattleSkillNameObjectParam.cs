public class BattleSkillNameObjectParam : AbstractPrefabParam {}
