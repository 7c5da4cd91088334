/*
 * Empty parameter type with nothing beyond its base class.
 */
using UnityEngine;


public class NoticeUITopObjectParam : AbstractPrefabParam
{
}
