using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// Carries no data; it only marks this prefab's parameter type.
/// </summary>
public class FoundTreasureWindowParam : AbstractPrefabParam {}
