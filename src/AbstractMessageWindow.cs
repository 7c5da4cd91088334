/*
 * Base for story-style message windows whose animations run as tasks in a TaskQueue that is
 * executed each Update. Start queues the frame-in animation and shows the first message. A tap
 * through onClick is ignored while any task is queued or while turnEnabled is false; otherwise
 * turnMessage asks the subclass for the next message or, when messageCount is zero or less, queues
 * frame-out. setMessageWindow applies one message: BGM volume scaled from the level saved in
 * onStart, voice, name, text and an asynchronously loaded face texture. The frame-out exit stops
 * the voice, releases the texture and calls onEnd, which restores the saved BGM volume.
 */
using UnityEngine;

/**
 * 汎用メッセージウィンドウ基底.
 */

public abstract class AbstractMessageWindow : AbstractOverlay
{
	#region 定義
	/// テクスチャ名分割キーワード.
	private const char SPLIT_KEYWORD = '_';

	/// テクスチャID桁.
	private const int IMAGE_ID_DIGIT = 1;
	#endregion

	#region 必須フィールド
	/// メッセージテキスト.
	[SerializeField]
	private UILabel _labelContent;
	/// <summary>
	/// A value of zero or less makes turnMessage close the window instead of advancing.
	/// </summary>
	protected abstract int messageCount{ get; }

	/// 顔画像.
	[SerializeField]
	private UITexture _faceImage;
	/// <summary>
	/// Size and position templates for the face image, chosen by the number after the first '_' in
	/// the image name, minus one.
	/// </summary>
	[SerializeField]
	private UIWidget[] _imageSizes;

	/// 名前表示オブジェクト.
	[SerializeField]
	private GameObject _nameObj;

	/// 名前テキスト.
	[SerializeField]
	private UILabel _name;
	#endregion

	#region 任意フィールド
	/// メッセージ送りタップ可能なオブジェクト.
	[SerializeField]
	private GameObject _screenMask = null;
	#endregion

	#region Anim
	/// 全体アニメ.
	[SerializeField]
	private TweenersPlayer _multipleTweenPlayer = null;

	/// アニメ.
	[SerializeField]
	private TweenersPlayer _faceImageAnim = null;
	#endregion

	#region リソースハンドル
	/// 顔画像のハンドル.
	private IHandle _hdl;

	/// 音声のハンドル.
	private IHandle _vhdl;
	#endregion

	#region Action定義
	/**
	 * メッセージ送り.
	 */
	protected abstract void updateMessageWindow();
	#endregion

	#region Action定義
	/**
	 * メッセージ送り可能を生成時から使うかどうかの判定.
	 */
	protected abstract bool turnEnabled{ get; }
	#endregion

	#region プロパティ
	/// タスクキュー.
	private TaskQueue _taskQ = new TaskQueue();
	/// <summary>
	/// Subclasses can queue their own tasks here, which also blocks taps until they drain.
	/// </summary>
	protected TaskQueue taskQ{ get { return _taskQ; } }
	#endregion

	#region プロパティ
	/// BGM用初期音量
	private float _defaultVolumeBGM = 1.0f;
	#endregion

	#region コールバック関数群
	/**
	 * ウィンドウが出現時の処理.
	 */
	public override void onStart(System.Action<AbstractOverlay> endCallback = null)
	{
		// 継承元の処理を呼ぶ.
		base.onStart(endCallback);

		// 初期音量を保存
		_defaultVolumeBGM = SoundManager.getInstance().volumeBGM;

		// SE再生
		SoundManager.getInstance().playSE(SoundDef.SE_COMMON.STORY_MESSAGE_WINDOW);
	} // onStart()

	/**
	 * メッセージを送る.
	 */
	public void onClick()
	{
		// タスク実行中なら、処理しない.
		if (!_taskQ.isEmpty)
		{
			// Taps during an animation or any other queued task are dropped rather than buffered.
			return;
		}

		// メッセージウィンドウ切り替えするかどうか.
		// 特定のタイミングで無視した時は、普通に進めるようにするため.
		if(!turnEnabled)
		{
			return;
		}

		// 次のメッセージへ.
		turnMessage();
	}

	/**
	 * メッセージウィンドウを表示するアニメーション.
	 */
	public virtual void frameIn()
	{
		// executeFrameIn keeps returning CONTINUE until the start tweens end, and exitFrameIn
		// notifies onOpened.
		_taskQ.add(new Task(initFrameIn, executeFrameIn, exitFrameIn));
	}

	/**
	 * メッセージウィンドウを非表示にするアニメーション.
	 */
	public virtual void frameOut()
	{
		_taskQ.add(new Task(initFrameOut, executeFrameOut, exitFrameOut));
	}
	#endregion

	#region 個別実装はオーバーライド不要のメンバ関数群
	/**
	 * メッセージ送り.
	 */
	public void turnMessage()
	{
		// The remaining message count decides between advancing and closing.
		if (messageCount > 0)
		{
			// SE再生.
			SoundManager.getInstance().playSE(SoundDef.SE_COMMON.STORY_MESSAGE_TURN);

			// メッセージ送り.
			updateMessageWindow();
		}
		else
		{
			// SE再生.
			SoundManager.getInstance().playSE(SoundDef.SE_COMMON.NONE);

			// クローズか失敗表示(2014/3/3時点 クローズのみ)
			frameOut();
		}
	}

	/**
	 *	メッセージ送りのタップを有効に設定.
	 */
	public void setTurnEnabled(bool turnEnabled)
	{
		// The parameter shadows the turnEnabled property; only the mask object's active state
		// changes here.
		_screenMask.gameObject.SetActive(turnEnabled);
	}
	#endregion

	#region 基底を継承するクラスでオーバーライド推奨メンバ関数群
	/**
	 * ウィンドウクローズ.
	 */
	public override void end()
	{
		// Closing goes through the frame-out animation rather than ending at once.
		frameOut();
	} // end()

	/**
	 * オーバーレイが終了するときのコールバックだからvoid.
	 */
	protected override void onEnd()
	{
		// 初期音量に戻す
		SoundManager.getInstance().setBGMVol(_defaultVolumeBGM);

		// 継承元の処理を呼ぶ.
		base.onEnd();

		// When reached from exitFrameOut the image is already unloaded, so this call only clears
		// the texture again because _hdl is null.
		unloadImage();
	} // onEnd()

	/**
	 * コンポーネントの初期化.
	 */
	protected virtual void Start()
	{
		Sys.assert(_labelContent != null, "Label Content is null.");
		Sys.assert(_faceImage != null, "faceImage Face is null.");
		Sys.assert(_nameObj != null, "nameObj is null.");
		Sys.assert(_name != null, "name is null.");
		// メッセージウィンドウのアニメーション開始.
		frameIn();
		// 最初の文章表示.
		turnMessage();
	}
	/**
	 * タスクキューの実行.
	 */
	protected virtual void Update()
	{
		// Drives every queued task, including frame-in and frame-out.
		_taskQ.execute();
	}
	#endregion

	#region その他のメンバ関数群
	/**
	 * メッセージデータをセット.
	 */
	protected void setMessageWindow(IMessageParam param)
	{
		// 初期音量調整
		SoundManager.getInstance().setBGMVol(_defaultVolumeBGM * param.volumeRateBGM);
		
		// An empty voice name leaves any voice that is already playing untouched.
		if(!string.IsNullOrEmpty(param.voice))
		{
			stopVoice();
			_vhdl = SoundManager.getInstance().playVoiceByName(param.voice);
		}
		
		// 名前反映.
		_nameObj.SetActive(!string.IsNullOrEmpty(param.name));
		// The name object is hidden for a null or empty name, but the label text is still
		// assigned.
		_name.text = param.name;

		// 本文セット.
		_labelContent.text = param.contentString;

		// 顔画像設定.
		loadImage(param.faceSpriteName, param.animFaceImage);
	} // setMessageWindow()

	/**
	 * ダイアログの初期化終了.
	 */
	protected virtual void onOpened()
	{
	}
	#endregion

	#region Action定義
	/**
	 *	アニメーション関数群.
	 */
	private void initFrameIn()
	{
		// Without a player nothing animates, and executeFrameIn reports success on its first
		// check.
		if (_multipleTweenPlayer != null)
		{
			_multipleTweenPlayer.playStartTweenerList();
		}
	} // initFrameIn()
	private TaskSystem.RESULT executeFrameIn()
	{
		// 完了しているか
		if (_multipleTweenPlayer == null || _multipleTweenPlayer.isStartTweenerListEnded())
		{
			return TaskSystem.RESULT.SUCCESS;
		}

		return TaskSystem.RESULT.CONTINUE;
	} // executeFrameIn()
	/**
	 * ダイアログの初期化完了時.
	 */
	private void exitFrameIn()
	{
		// 継承クラスに通知.
		onOpened();
	} // exitFrameIn()
	private void initFrameOut()
	{
		if (_multipleTweenPlayer != null)
		{
			_multipleTweenPlayer.playEndTweenerList();
		}
	} // initFrameOut()
	private TaskSystem.RESULT executeFrameOut()
	{
		// 完了しているか
		if (_multipleTweenPlayer == null || _multipleTweenPlayer.isEndTweenerListEnded())
		{
			return TaskSystem.RESULT.SUCCESS;
		}

		return TaskSystem.RESULT.CONTINUE;
	} // executeFrameOut()
	/**
	 * ダイアログの終了時.
	 */
	private void exitFrameOut()
	{
		// 音声停止.
		stopVoice();

		// 画像を解放.
		unloadImage();

		// 継承クラスに通知.
		onEnd();
	} // exitFrameOut()
	#endregion

	#region 画像操作
	/**
	 *  画像ファイルを解放する.
	 */
	private void unloadImage()
	{
		// 読み込んであるファイルが無ければ、処理しない.
		// 表示していなかったら、上で抜けていそうだが、
		// ダイアログを非表示に一旦してから物によって再度表示するタイプだとnullになるので
		// その場合困るので、resouceのロードされてるかどうかにする.

		_faceImage.mainTexture = null;

		// Nulling the handle keeps a later unloadImage from releasing it twice.
		if (_hdl != null)
		{
			SingletonBaseWithGameObject<ResourceManager>.getInstance().unload(_hdl);
			_hdl = null;
		}
	}

	/**
	 *  画像ファイルをロードしてセットする.
	 */
	private void loadImage(string imageName, bool isAnim)
	{
		// 読み込まないで空でセットする場合.
		if (string.IsNullOrEmpty(imageName))
		{
			// A null or empty name clears the face image and releases any loaded texture.
			unloadImage();
			return;
		}

		// 表示がすでに同じ画像だったら、読み込みしない.
		if (_faceImage.mainTexture != null && _faceImage.mainTexture.name == imageName)
		{
			// セットされてる画像を使って、アニメをする.
			animFaceImage(isAnim);
			// The same texture name skips reloading but still replays the face animation when
			// asked.
			return;
		}

		// Example: "face_2" parses 2 and becomes template index 1; "face" or a non-numeric second
		// part leaves 0 for the first template; "face_0" gives -1 and keeps the current size.
		int cellId = 0;
		string[] wordList = imageName.Split(SPLIT_KEYWORD);
		if(1 < wordList.Length && int.TryParse(wordList[1], out cellId))
		{
			--cellId;
		}

		// The previous texture is released before the handle is overwritten by the new load.
		unloadImage();

		// An index outside the templates keeps the face image's current size and position.
		if(0 <= cellId && cellId < _imageSizes.Length)
		{
			UIWidget widgetScale = _imageSizes[cellId];
			_faceImage.width = widgetScale.width;
			_faceImage.height = widgetScale.height;
			_faceImage.transform.localPosition = widgetScale.transform.localPosition;
		}

		// リソースの読みこみ
		_hdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture>(
			PathDef.TYPE.STORY_BG,
			imageName,
			(tex) =>
			{
				// Guards against the image component having been destroyed before the load
				// completes.
				if (_faceImage == null)
				{
					return;
				}

				_faceImage.mainTexture = tex;
				// 最後にアニメーションをする.
				animFaceImage(isAnim);
			}
		);
	}
	#endregion

	#region 音声操作
	/**
	 * 音声を停止する.
	 */
	private void stopVoice()
	{
		// Clearing the handle after stopping makes repeated calls harmless.
		if(_vhdl == null)
		{
			return;
		}

		SoundManager.getInstance().stop(_vhdl);	// 音声停止
		_vhdl = null;
	}

	/**
	 * 画像のアニメをする.
	 */
	private void animFaceImage(bool isAnim)
	{
		// アニメが不要.
		if (!isAnim)
		{
			return;
		}

		// 登録がない場合.
		if (_faceImageAnim == null)
		{
			// The face animation player is optional, so a missing one just skips the animation.
			return;
		}

		// 登録されているアニメを再生.
		_faceImageAnim.playStartTweenerList();
	}
	#endregion
}
