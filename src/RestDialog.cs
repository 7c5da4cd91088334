/*
 * A two-button dialog that previews resting. It shows current HP against hpMax, and current luck
 * against 0. Each after-value is colored green when it rises and red when it falls, using the
 * serialized colors.
 */
using System.Collections;
using UnityEngine;

public class RestDialog : CommonDialogDoubleButton
{
    [SerializeField]
    private UILabel _currentHp;

    [SerializeField]
    private UILabel _restHp;

    [SerializeField]
    private UILabel _currentLuck;

    [SerializeField]
    private UILabel _restLuck;

    [SerializeField]
    private Color _posiColor = Color.green;

    [SerializeField]
    private Color _negaColor = Color.red;

    protected override IEnumerator initDialog()
    {
        // The base setup runs as its own coroutine and is not waited for.
        StartCoroutine(base.initDialog());

        Sys.assert(_currentHp != null, "currentHp is null.");
        Sys.assert(_restHp != null, "restHp is null.");
        Sys.assert(_currentLuck != null, "currentLuck is null.");
        Sys.assert(_restLuck != null, "restLuck is null.");

        // The cast through object fails if the dialog was opened with a param of another type.
        RestDialogParam param = (RestDialogParam)(object)this.param;
        PlayerCharacter character = param.playerChara;

        _currentHp.text = character.hp.ToString();
        // Example: hp 30 and hpMax 50 give a diff of 20, so the after value uses the positive
        // color. Equal values leave the label color as it was.
        int diffHp = (int)(character.hpMax - character.hp);
        if (diffHp > 0)
        {
            _restHp.color = _posiColor;
        }
        else if (diffHp < 0)
        {
            _restHp.color = _negaColor;
        }
        _restHp.text = character.hpMax.ToString();

        _currentLuck.text = character.luck.ToString();
        // Resting sets luck to 0, so a luck of 3 gives a diff of -3 and the negative color.
        int diffLuck = 0 - (int)character.luck;
        if (diffLuck > 0)
        {
            _restLuck.color = _posiColor;
        }
        else if (diffLuck < 0)
        {
            _restLuck.color = _negaColor;
        }
        _restLuck.text = "0";
        yield break;
    }
}
