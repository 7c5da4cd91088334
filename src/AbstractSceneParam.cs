/*
 * Base for scene parameters, tagging each with a TYPE fixed at construction.
 */
using UnityEngine;

public abstract class AbstractSceneParam {
  public enum TYPE{
    CAMPAIGN_INFO = 0,
    CHECK_MASTER_MEDAL = 1,
  }
  private TYPE _type;
  public TYPE type{
    get{ return _type;}
  }

  protected AbstractSceneParam(TYPE type){
    _type = type;
  }
}
