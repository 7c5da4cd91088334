/*
 * Exposes the assigned jukebox object's collider and asserts at Start that one is set.
 */
using UnityEngine;

public class RankersUnionBaseModel : AbstractPrefab
{
	[SerializeField] private GameObject _jukeBox;

	public Collider jukeBox { get{ return _jukeBox.collider; } }
	
	public override void setParam(AbstractPrefabParam prefabParam){}
	
	//Start
	void Start()
	{
		//ジュークボックスの存在のチェック
		Sys.assert(_jukeBox != null, "jukeBox is null.");
	}
}
