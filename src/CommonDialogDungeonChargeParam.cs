/*
 * Carries the player character and its dungeon state for CommonDialogDungeonCharge. Both are set
 * once by the constructor.
 */
using UnityEngine;

public class CommonDialogDungeonChargeParam : CommonDialogThreeButtonParam
{
    public PlayerCharacter character { get { return _character; } }
    private PlayerCharacter _character;
    public CharacterDungeon characterDungeon { get { return _characterDungeon; } }
    private CharacterDungeon _characterDungeon;

    public CommonDialogDungeonChargeParam(PlayerCharacter character, CharacterDungeon characterDungeon)
    {
        _character = character;
        _characterDungeon = characterDungeon;
    }
}
