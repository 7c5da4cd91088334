/*
 * After base initialisation, init replaces the character array with five RealPlayerCharacter
 * instances numbered 0 through 4.
 */
using UnityEngine;

public class RealPlayer : AbstractPlayer {
	public RealPlayer(uint playerId) : base(playerId) {}
	public override void init() {
		base.init();

		this._characters = new RealPlayerCharacter[5];
		for (uint i = 0; i < 5; i++) {
			this._characters[i] = new RealPlayerCharacter(i);
		}
	}
}
