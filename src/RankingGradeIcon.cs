/*
 * Switches a grade icon between its simple and normal display objects and sets the draw depth of
 * all its sprites. Start checks the references and applies the serialized type.
 */
using UnityEngine;

public class RankingGradeIcon : MonoBehaviour
{
	public enum DISP_TYPE
	{
		SIMPLE,
		NORMAL
	}
	
	[SerializeField]
	private DISP_TYPE		_dispType;
	[SerializeField]
	private GameObject		_simple;
	[SerializeField]
	private GameObject		_normal;
	
	[SerializeField]
	private UISprite[]		_iconSpriteList;
	
	public DISP_TYPE dispType
	{
		get{return _dispType;}
	}
	
	/// <summary>
	/// Afterwards exactly one of the two objects is active, matching the chosen type.
	/// </summary>
	public void setType(DISP_TYPE type)
	{
		_dispType = type;
		_simple.SetActive(_dispType == DISP_TYPE.SIMPLE);
		_normal.SetActive(_dispType == DISP_TYPE.NORMAL);
	}
	
	/// <summary>
	/// Every sprite in the list gets the same depth.
	/// </summary>
	public void setDepth(int depth)
	{
		foreach(UISprite iconSprite in _iconSpriteList)
		{
			iconSprite.depth = depth;
		}
	}
	
	private void Start()
	{
		Sys.assert(_simple != null, "simple is null.");
		Sys.assert(_normal != null, "normal is null.");
		Sys.assert(_iconSpriteList != null, "icon sprite list is null.");
		setType(_dispType);
	}
}
