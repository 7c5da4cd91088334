/*
 * Builds the create-character request from a fully filled AbstractCharacter: name, gender, class,
 * face parts, colors and accessory ids. character must be set before the request is built.
 */
using UnityEngine;
using System;

public class NetworkApiCharacterAdd : AbstractNetworkGameApi {

	private AbstractCharacter _character;

	public override string connectPath {
		get { return "app/api/character/add"; }
	}

	public AbstractCharacter character {
		get { return _character; }
		set { _character = value; }
	}
	
	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();
		Sys.assert(_character != null, "character is null.");
		request.setUrlParam("name", _character.name);
		// The name is sent raw and also as Base64 of its UTF-8 bytes, so "Ab" gives name64 "QWI=".
		request.setUrlParam("name64", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes( _character.name )));
		request.setUrlParam("gender", (uint)_character.avatar.gender);
		request.setUrlParam("class_id", _character.avatar.classInfo.type);
		request.setUrlParam("class_grade", (uint)_character.avatar.classInfo.grade);
		request.setUrlParam("mouth", _character.avatar.mouth.id);
		request.setUrlParam("face", _character.avatar.face.id);
		request.setUrlParam("hair", _character.avatar.hair.id);
		request.setUrlParam("eye", _character.avatar.eye.id);
		request.setUrlParam("personality", _character.avatar.personality.id);
		request.setUrlParam("skin_color", _character.avatar.skinColorId);
		request.setUrlParam("hair_color", _character.avatar.hairColorId);
		request.setUrlParam("eye_color", _character.avatar.eyeColorId);

		string accessories = string.Empty;
		// Joins the accessory ids with commas and trims the single trailing comma; no accessories
		// sends an empty string.
		foreach( MasterAvatarAccessory accessory in _character.avatar.accessories ) {
			accessories += accessory.id + ",";
		}
		if( accessories.Length > 0 ) {
			accessories = accessories.Substring( 0, accessories.Length - 1 );
		}
		request.setUrlParam( "accessories", accessories );
		return request;
	}
}
