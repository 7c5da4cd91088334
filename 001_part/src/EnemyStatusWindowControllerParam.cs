public class EnemyStatusWindowControllerParam : AbstractPrefabParam {}
