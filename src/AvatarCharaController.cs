/*
 * Shows the selected player character as a 3D model that drags can turn. addAvatarSetTasks queues
 * a task that destroys the current model, keeping its yaw, then loads the new character's avatar
 * and animation and attaches them, inactive, under a parent. The poll step shows the model once
 * loaded, and the end step adopts it as _avatar and reapplies the saved yaw or resets the
 * rotation. The isEnd flag shared by these closures lets a load that finishes after the task ended
 * discard its resources.
 */
using static TaskSystem;
using UnityEngine;

public class AvatarCharaController : MonoBehaviour {
    const string ANIM_NAME = "p_anim_chara_make";

    /// <summary>
    /// The resource kinds loaded, instantiated, destroyed and unloaded together for every model.
    /// </summary>
    private static readonly CharacterModel.RESOURCE[] RESOURCES = {
        CharacterModel.RESOURCE.AVATAR,
        CharacterModel.RESOURCE.ANIM
    };

    [SerializeField]
    private GameObject _avatarParent = null;
    [SerializeField]
    private UIWidget _renderingArea = null;

    private CharacterModel _avatar = null;
    private PlayerCharacter _chara = null;
    /// <summary>
    /// Yaw in degrees captured from the outgoing model, reapplied to the next one unless a reset is
    /// requested.
    /// </summary>
    private float _rotate = 0f;
    /// <summary>
    /// Degrees of yaw per unit of horizontal drag: with 0.3, a drag of 100 units turns the model 30
    /// degrees.
    /// </summary>
    public float ROTATE_SPEED = 0.3f;

    /// <summary>
    /// Fits the far 3D camera's viewport to the UI widget so the model renders inside that area.
    /// </summary>
    public void setCameraRect() {
        Camera camera = SingletonBaseWithGameObject<CameraManager>.getInstance().getCamera(CameraManager.LAYER.FAR_3D);
        CameraUtils.setViewportFromUIWidget(_renderingArea, camera);
    }

    public bool addAvatarSetTasks(Tasks tasks, PlayerCharacter playerCharacter, bool isResetRotate = false) {
        bool onLoaded = false;
        bool isEnd = false;
        CharacterModel charaAvatar = null;
        // Stored before the task runs, so the start step reads whichever character the latest call
        // supplied.
        _chara = playerCharacter;

        tasks.Add(new Task(delegate() {
            // 現在のアバターを破棄
            if (_avatar != null) {
                if (_avatar.avatar != null) {
                    _rotate = _avatar.avatar.transform.eulerAngles.y;
                }
                _avatar.destroy(RESOURCES);
                _avatar.unload(RESOURCES);
                _avatar = null;
            }

            if (_chara != null) {
                // アバターを生成
                charaAvatar = new CharacterModel(
                    _chara.name,
                    _chara.avatar,
                    new CharacterModel.AdditionalResourceInfo(ANIM_NAME, "w_gun_01", "p_circle_shadow")
                );
                charaAvatar.load(RESOURCES, delegate() {
                    if (isEnd) { // タスクが中断されているなら破棄する
                        charaAvatar.unload(RESOURCES);
                        charaAvatar = null;
                        return;
                    }

                    charaAvatar.instantiate(RESOURCES);
                    charaAvatar.anim.runtimeAnimatorController = charaAvatar.getInstance(CharacterModel.RESOURCE.ANIM) as UnityEngine.RuntimeAnimatorController;
                    // Attaching needs both a model root and a parent; the model is added inactive
                    // and only made visible by the poll step.
                    if (charaAvatar.root != null && _avatarParent != null) {
                        charaAvatar.root.transform.parent = _avatarParent.transform;
                        charaAvatar.avatar.SetLayerRecursively(Layer.ALL_3D);
                        charaAvatar.root.SetActive(false);
                        onLoaded = true;
                    } else {
                        charaAvatar.destroy(RESOURCES);
                        charaAvatar.unload(RESOURCES);
                        charaAvatar = null;
                    }
                });
            }
        }, delegate() {
            // The task keeps polling until the load callback sets onLoaded, which never happens
            // when attaching fails; with no character it ends at once.
            if (!onLoaded) {
                if (playerCharacter == null) {
                    return RESULT.SUCCESS;
                }
                return RESULT.CONTINUE;
            }
            charaAvatar.root.SetActive(true);
            return RESULT.SUCCESS;
        }, delegate() {
            // Set first so a load callback arriving after the task has ended unloads its model
            // instead of instantiating it.
            isEnd = true;
            // Only a fully loaded model replaces _avatar; since the old one was already destroyed
            // in the start step, _avatar stays null when loading failed or there was no character.
            if (charaAvatar != null && onLoaded) {
                _avatar = charaAvatar;
            }
            if(_avatar != null) {
                if (isResetRotate) {
                    resetRotate();
                }
                else {
                    // Rotate turns the new model by the saved yaw on top of its starting
                    // orientation.
                    _avatar.avatar.transform.Rotate(0f, _rotate, 0f);
                }
            }
            // After the swap, the resource manager is asked to release resources marked for
            // deletion.
            var resMng = SingletonBaseWithGameObject<ResourceManager>.getInstance();
            if (resMng != null) {
                resMng.unloadDelResources(false);
            }
        }));
        return true;
    }

    public void setRotate(Vector3 offset) {
        // A drag of x units turns the model by -x * ROTATE_SPEED degrees about its vertical axis;
        // nothing happens while no model is loaded.
        float horizonalMove = offset.x * ROTATE_SPEED;
        if(_avatar != null) {
            if (_avatar.avatar == null) {
                return;
            }
            _avatar.avatar.transform.Rotate(0f, -horizonalMove, 0f);
        }
    }

    public void resetRotate() {
        if (_avatar == null) {
            return;
        }
        if(_avatar.avatar != null) {
            // Clearing the local rotation returns the model to its initial facing.
            _avatar.avatar.transform.localRotation = Quaternion.identity;
        }
    }


    void Start() {
        Sys.assert(_avatarParent != null, "AvatarParent is null.");
    }
}
