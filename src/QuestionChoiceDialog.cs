/*
 * Shows a question's title and content, with one button per choice. A decide click builds a
 * two-button confirmation and queues it on a task queue that Update runs every frame. Its OK
 * button calls the param's vote callback with the question uid and the selected choice number,
 * then closes this dialog. setQuestionChoiceIndex has to run before onClickButton, because the
 * click reads the stored number. onEnd shuts the queue down after the base cleanup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestionChoiceDialog : AbstractDialog<QuestionChoiceDialogParam> 
{
    //!	クエスチョンタイトルラベルオブジェクト.
    [SerializeField]
    private UILabel _labelTitle;

    //! クエスチョンコンテンツラベルオブジェクト.
    [SerializeField]
	private UILabel _labelContent;

    //! 決定したか
    private bool _touched;

    //! 投票先のNO
    private uint _questionChoiceNo;

    //! ボタンリスト.
    [SerializeField]
	private List<QuestionChoiceDialogButton> _buttons = new List<QuestionChoiceDialogButton>();

    //!	タスクキュー.
    private TaskQueue _taskQ = new TaskQueue();

    public bool touched {
        get { return _touched; }
    }

    //! 投票確認
    public void onClickButton()
    {
        UIInteractionUtils.clickDecideButtonProc(
            () => { 
                if (_touched) { return false; }

                // While a confirmation is still in the queue, a second click returns false and
                // queues nothing, so only one confirmation can be pending at a time.
                if (!_taskQ.isEmpty) { return false; }

                var player = SingletonBase<DataManager>.getInstance().player.getMine();
                var chara = player.getCurrentPlayerCharacter();
                var heroDungeon = SingletonBase<DataManager>.getInstance().dungeon.get(chara.dungeon.dungeonId).heroDungeon;
                var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

                var dialogParam = new CommonDialogDoubleButtonParam();

                dialogParam.titleLabel = UIFormat.replaceCount(masterLocale.get(LocaleDef.HERO.小見出し_つかまりし人を助けるか_2_の2).msg, heroDungeon.displayNo);

                var questionName = param.question.m.title;
                // The name falls back to the question's master title and is replaced by the
                // choice's own text only when question.choices has the stored number as a key.
                if (param.question.choices.ContainsKey(_questionChoiceNo))
                {
                    questionName = param.question.choices[_questionChoiceNo].getChoiceText();
                }

                // The locale text has <<questionname>> and <<questioncontent>> placeholders. The
                // content placeholder is filled from question.choices, indexed directly by the
                // stored number.
                dialogParam.contentLabel = masterLocale.get(LocaleDef.HERO.テキスト_つかまりし人を助けるか_2_の3).msg
                    .Replace("<<questionname>>", questionName)
                    .Replace("<<questioncontent>>", param.question.choices[_questionChoiceNo].getChoiceContentText());
                
                dialogParam.rightButton.label = MasterLocaleDriverExtension.get(masterLocale, LocaleDef.COMMON.OK).msg;
                // Only the OK button gets a callback here. It reports the vote first and then
                // closes this dialog. Cancel is given only a label.
                dialogParam.rightButton.callback = () => {
                    param.onVoteCB(param.question.uid, _questionChoiceNo);
                    close();
                };
                dialogParam.leftButton.label = MasterLocaleDriverExtension.get(masterLocale, LocaleDef.COMMON.CANCEL).msg;

                // The confirmation runs as a queued task. Update drives it, and the isEmpty check
                // above rejects clicks while it is queued.
                _taskQ.add(new GameMainWaitDialogTask(dialogParam));
                return true;
            }
        );
    }

    /// <summary>
    /// The value stored here is used as a key into question.choices and passed to onVoteCB, not
    /// used as a list position.
    /// </summary>
    public void setQuestionChoiceIndex(uint questionChoiceIndex)
    {
        _questionChoiceNo = questionChoiceIndex;
    }

    //!	ダイアログ初期化.
    protected override IEnumerator initDialog()
    {
        Sys.assert(_labelTitle != null, "Title Label is null.");
        Sys.assert(_labelContent != null, "Content Label is null.");

        Sys.assert(param != null, "Param is null.");

        // Equal counts let the loop below pair _buttons[i] with the i-th entry of param.choices in
        // list order. For example, three choices fill buttons 0, 1 and 2.
        Sys.assert(_buttons.Count == param.choices.Count, "It is not match count buttons and masters.");

        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

        var player = SingletonBase<DataManager>.getInstance().player.getMine();
        var chara = player.getCurrentPlayerCharacter();
        var heroDungeon = SingletonBase<DataManager>.getInstance().dungeon.get(chara.dungeon.dungeonId).heroDungeon;

        _labelTitle.text = UIFormat.replaceCount(masterLocale.get(LocaleDef.HERO.小見出し_つかまりし人を助けるか_2_の2).msg, heroDungeon.displayNo);
        // The title puts the hero dungeon's display number into the locale heading through
        // replaceCount. The content comes straight from the question master.
        _labelContent.text = param.question.m.content;

        int i = 0;
        foreach (var choice in param.choices)
        {
            _buttons[i++].setChoiceInfo(choice);
        }

        yield break;
    }

    private void Update()
    {
        // Runs the queued confirmation task every frame. Without this, a queued dialog would never
        // advance.
        _taskQ.execute();
    }

    protected override void onEnd()
    {
        base.onEnd();
        _taskQ.end();
    }
}

public class QuestionChoiceDialogParam : AbstractDialogParam
{
    private Question _question;
    public Question question {
        get { return _question; }
        set { _question = value; }
    }

    /// <summary>
    /// Called from the confirmation's OK button with the question uid, then the selected choice
    /// number.
    /// </summary>
    private System.Action<uint, uint> _onVoteCB;
    public System.Action<uint, uint> onVoteCB
    {
        get { return _onVoteCB; }
        set { _onVoteCB = value; }
    }

    /// <summary>
    /// The order of this list sets which button shows which choice.
    /// </summary>
    private List<QuestionChoice> _choices = new List<QuestionChoice>();
    public List<QuestionChoice> choices
    {
        get { return _choices; }
        set { _choices = value; }
    }

    private Dictionary<uint, uint> _voteValues = new Dictionary<uint, uint>();
    public Dictionary<uint, uint> voteValue
    {
        get { return _voteValues; }
        set { _voteValues = value; }
    }
}
