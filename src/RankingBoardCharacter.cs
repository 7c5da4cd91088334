/*
 * Holds one ranking's board entry, meaning the character and its ranking, and loads a model for it
 * on demand with avatar and animation resources. When loading completes, a capsule collider is
 * attached to the avatar and the callback receives the model root. Callers can later either
 * destroy only the model instances or destroy and unload them. loadModel reports through the
 * callback straight away when a model already exists or there is no character; in the no-character
 * case the callback gets a null transform.
 */
using System;
using UnityEngine;

/**
 * ランキングボードで使うキャラクター情報。
 */
public class RankingBoardCharacter {
  private const float COLLIDER_RADIUS = 30.0f;
  private const float COLLIDER_HEIGHT = 160.0f;

  private static readonly CharacterModel.RESOURCE[] RESOURCES = {
    CharacterModel.RESOURCE.AVATAR,
    CharacterModel.RESOURCE.ANIM,
  };
  // 表示アバター調整用のコライダのオフセット
  private static readonly Vector3 COLLIDER_OFFSET = new Vector3(0.0f, 80.0f, 0.0f);

  private AbstractCharacter _character;
  private MasterRanking _ranking;
  private CharacterModel _model;
  private Collider _collider;

  // キャラクター情報の取得.
  public AbstractCharacter character { get { return _character; } }

  // ランキング情報の取得.
  public MasterRanking ranking { get { return _ranking; } }

  // キャラクターモデルの取得.
  public CharacterModel model { get { return _model; } }

  // キャラクターのコライダの取得.
  public Collider collider { get { return _collider; } }

  /**
   * コンストラクタ
   */
  public RankingBoardCharacter(AbstractCharacter character, MasterRanking ranking) {
    _character = character;
    _ranking = ranking; 
  }

  /**
   * モデルを読み込む
   */
  public void loadModel(Action<RankingBoardCharacter, Transform> onLoaded) {
    // A model with a live root is reused, and the callback fires synchronously with that root.
    if (_model != null && _model.root != null) {
      onLoaded(this, _model.root.transform);
      return;
    }

    if(_character == null){
      onLoaded(this, null);
      return;
    }

    // The shown avatar is derived from the character's avatar at grade 7 of this ranking.
    AbstractCharacter.Avatar avatar = MasterAvatarDriver.createAvatarByRankingGrade(_character.avatar, _ranking.rankingId, RankingGrade.GRADE_7);

    _model = CharacterModelUtils.createCharacterModel(
      _character.name, 
      avatar, 
      RESOURCES,
      model=> {
        // Runs after the model finishes loading. The collider lives on the avatar object so taps
        // can hit-test it, and it is lifted by COLLIDER_OFFSET to cover the body.
        CapsuleCollider collider = _model.avatar.AddComponent<CapsuleCollider>();
        collider.center = COLLIDER_OFFSET;
        collider.radius = COLLIDER_RADIUS;
        collider.height = COLLIDER_HEIGHT;
        _collider = collider;

        if (onLoaded != null) {
          onLoaded(this, _model.root.transform);
        }
      }
    );
  }

  /**
   * ロード済みのモデルをアンロードする
   */
  public void unloadModel() {
    if (_model == null || _model.root == null) {
      return;
    }
    _model.destroy(RESOURCES);
    _model.unload(RESOURCES);
    _model = null;
    _collider = null;
  }

  /**
   * ロード済みのモデルの破棄（アセットはアンロードしない）.
   * ロード中毎にモデルを破棄したい場合に利用する.
   */
  public void destroyModel() {
    if (_model == null || _model.root == null) {
      return;
    }
    _model.destroy(RESOURCES);
    _model = null;
    _collider = null;
  }
}
