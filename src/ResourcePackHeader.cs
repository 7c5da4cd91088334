/*
 * Serializable asset holding the list of asset names a pack contains.
 */
using UnityEngine;

[System.Serializable]
public class ResourcePackHeader : ScriptableObject{
  [SerializeField] string[] _names;
  public string[] names{get{return _names;}}

  public void init(string[] packedNames){
    _names = packedNames;
  }
}
