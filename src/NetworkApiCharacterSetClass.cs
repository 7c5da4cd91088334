/*
 * Builds the class-change request for the set character: it identifies the character by
 * characterCode under the inherited current-character key and sends its class type, grade,
 * pattern, season and accessory ids.
 */
using UnityEngine;

public class NetworkApiCharacterSetClass : AbstractNetworkGameApi {

	private AbstractCharacter _character;

	public override string connectPath {
		get { return "app/api/character/set_class"; }
	}

	public AbstractCharacter character {
		get { return _character; }
		set { _character = value; }
	}

	protected override NetworkRequest createRequest() {
		NetworkRequest request = base.createRequest();
		
		Sys.assert( _character != null, "character is null." );

		request.setUrlParam( CURRENT_CHARACTER_CODE_PARAM_KEY, _character.characterCode );
		request.setUrlParam( "class_id", _character.avatar.classInfo.type );
		request.setUrlParam( "class_grade", (uint)_character.avatar.classInfo.grade );
		request.setUrlParam( "class_pattern", _character.avatar.classInfo.pattern );
		request.setUrlParam( "season", _character.avatar.classSeason );
		string accessories = string.Empty;
		// Same join as in character creation: ids 2 and 9 give "2,9", and no accessories gives an
		// empty string.
		foreach( MasterAvatarAccessory accessory in _character.avatar.accessories) {
			accessories += accessory.id + ",";
		}
		if( accessories.Length > 0 ) {
			accessories = accessories.Substring( 0, accessories.Length - 1 );
		}
		request.setUrlParam( "accessories", accessories );
		return request;
	}
}
