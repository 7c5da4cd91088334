/*
 * Creates a CharacterModel, starts loading the given resources, and in the load callback
 * instantiates them, assigns the loaded animator controller and sets the Gender_male parameter
 * before passing the model to onEnd. The model is returned at once, so callers should wait for
 * onEnd before touching its animator.
 */
using System;
using UnityEngine;

/**
 * @brief キャラクターの基本モデル読み込みのユーティリティ
 */
public static class CharacterModelUtils {

	/**
	 * @param charaName 各アセット名のPrefixに付く想定の名称
	 * @param avatarInfo 置換する子供のメッシュ名
	 * @param onEnd 非同期読み込みの完了時に呼ばれるコールバック
	 * @param addResInfo キャラクターモデル部分のアセット名が規則性を持たない場合に指定
	 * @param avatarClone avatarInfoのクローンを作成するかのフラグ
	 */
	public static CharacterModel createCharacterModel( string charaName, AbstractCharacter.Avatar avatarInfo, CharacterModel.RESOURCE[] res, System.Action<CharacterModel> onEnd, CharacterModel.AdditionalResourceInfo addResInfo = null, bool avatarClone = false ) {

		// When avatarClone is true, the model receives the result of Clone rather than the
		// caller's object.
		var avatarInfoLocal = avatarClone ? avatarInfo.Clone() as AbstractCharacter.Avatar : avatarInfo;

		var charaModel = new CharacterModel( charaName, avatarInfoLocal, addResInfo );

		charaModel.load( res, () => {

			charaModel.instantiate( res );

			charaModel.anim.runtimeAnimatorController = charaModel.getInstance( CharacterModel.RESOURCE.ANIM ) as RuntimeAnimatorController;
				
			charaModel.anim.SetBool( "Gender_male", avatarInfo.gender == AbstractMasterAvatar.GENDER.MALE );

			if( onEnd != null ) {
				onEnd( charaModel );
			}
		} );

		return charaModel;
	}
}
