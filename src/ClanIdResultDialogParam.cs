/*
 * Holds the character that ClanIdResultDialog shows and the action it runs after Decide. Both are
 * fixed at construction and are read-only.
 */
using System;
using UnityEngine;

public class ClanIdResultDialogParam : AbstractDialogParam
{
    //使用キャラ
    private AbstractCharacter _character;
    public AbstractCharacter character { get { return _character; } }

    //決定ボタンを押した時のイベント
    private Action _decide;
    public Action decide { get { return _decide; } }

    public ClanIdResultDialogParam(AbstractCharacter character, Action decide)
    {
        _character = character;
        _decide = decide;
    }
}
