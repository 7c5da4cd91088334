/*
 * Shows one scrollable banner and turns a click on it into queued tasks. Each BannerData wraps a
 * banner record and, from its type, picks an action object that fills a task list: open a web
 * view, fetch content and then open a web view, move to a scene, or do nothing. On click the cell
 * asks its data for tasks and passes them to the delegate given to init, and that delegate decides
 * whether they run. The image loads asynchronously through the resource manager, and the cell
 * keeps the handle so that the next image change or view reset can release it.
 */
using UnityEngine;

/// <summary>
/// バナーのセル.
/// </summary>
public class ScrollBannerCell : AbstractScrollObject<ScrollBannerCell.BannerData>
{
	//=========================================================================
	// データ
	//=========================================================================
	/// <summary>
	/// バナーのデータ.
	/// </summary>
	public class BannerData
	{
		private AbstractBannerAction _act = null;
		private AbstractBanner _data = null;

		public AbstractBanner data
		{
			get
			{
				return _data;
			}
		}

		public BannerData(AbstractBanner data)
		{
			_data = data;
			// The action is chosen once here from the banner type. An unknown type leaves it null;
			// addTasks asserts on that and then adds no tasks.
			_act = createAct(_data.type);
		}

		public void addTasks(TaskSystem.Tasks tasks)
		{
			Sys.assert(_act != null, "act is null.");
			if (_act == null)
			{
				return;
			}
			_act.addTasks(tasks, _data);
		}

		/// <summary>
		/// バナーアクションの生成.
		/// </summary>
		private AbstractBannerAction createAct(AbstractBanner.TYPE type)
		{
			// Each known type maps to a new action instance, and any other value falls through to
			// the null return below.
			switch (type)
			{
				case AbstractBanner.TYPE.OPEN_WEB_VIEW:
					return new BannerActionOpenWebView();

				case AbstractBanner.TYPE.GET_AND_OPEN_WEB_VIEW:
					return new BannerActionGetAndOpenWebView();

				case AbstractBanner.TYPE.MOVE_SCENE_GACHA:
					return new BannerActionMoveSceneGacha();

				case AbstractBanner.TYPE.MOVE_SCENE_UNION_BASE:
					return new BannerActionMoveSceneUnionBase();

				case AbstractBanner.TYPE.NONE:
					return new BannerActionNone();

				default:
					// ない.
					break;
			}

			return null;
		}
	}

	//=========================================================================
	// アクション
	//=========================================================================
	/// <summary>
	/// バナーアクションの抽象クラス.
	/// </summary>
	private abstract class AbstractBannerAction
	{
		public abstract void addTasks(TaskSystem.Tasks tasks, AbstractBanner data);
	}

	/// <summary>
	/// バナーアクション： URLを開く.
	/// </summary>
	private class BannerActionOpenUrl : AbstractBannerAction
	{
		public override void addTasks(TaskSystem.Tasks tasks, AbstractBanner data)
		{
			tasks.Add(new Task(delegate () {
				Application.OpenURL(data.option);
				return;
			}));
		}
	}

	/// <summary>
	/// バナーアクション： Webビューを開く.
	/// </summary>
	private class BannerActionOpenWebView : AbstractBannerAction
	{
		public override void addTasks(TaskSystem.Tasks tasks, AbstractBanner data)
		{
			// A plain web view opens the URL held in option and passes no inline content.
			addWebViewTasks(tasks, data.option, string.Empty);
		}

		protected void addWebViewTasks(TaskSystem.Tasks tasks, string url, string data)
		{
			CommonDialogWebViewParam param = new CommonDialogWebViewParam(url, data);

			tasks.Add(new GameMainWaitDialogTask(param));
		}
	}

	/// <summary>
	/// バナーアクション： データを取得してWebビューを開く.
	/// 取得に失敗したら開かない.
	/// </summary>
	private class BannerActionGetAndOpenWebView : BannerActionOpenWebView
	{
		public override void addTasks(TaskSystem.Tasks tasks, AbstractBanner data)
		{
			// Fetching and opening are wrapped in one queue, which goes into the caller's list as
			// a single task.
			TaskQueue taskQ = new TaskQueue();
			// Starts true so that a banner with HTML already present opens directly. It is cleared
			// only when a fetch is needed, and only the API's success callback sets it back. A
			// failed fetch therefore leaves it false and skips the web view.
			bool isSuccess = true;

			if (string.IsNullOrEmpty(data.htmlSource))
			{// データが空なら取得する.
				isSuccess = false;

				NetworkApiBannerGetDetail api = new NetworkApiBannerGetDetail();
				api.bannerId = data.bannerId;
				// getValue tells the server whether the linked external app is installed.
				api.value = getValue(data);
				api.successConnectCallback = delegate(NetworkRequest req, NetworkResponse res)
				{
					isSuccess = true;
				};

				taskQ.add(new NetworkApiTask(api));
			}

			// This task runs after the fetch task in this queue, and data.htmlSource is read when
			// the task runs, not when it is built.
			taskQ.add(new Task(delegate() {
				if (!isSuccess)
				{
					return;
				}

				TaskSystem.Tasks webViewTasks = new TaskSystem.Tasks();
				// Here the URL is empty and the HTML is passed as content, the reverse of the
				// plain web view case.
				addWebViewTasks(webViewTasks, string.Empty, data.htmlSource);
				// The web view tasks are appended to the same queue that is running this task.
				taskQ.add(webViewTasks);
				return;
			}));

			tasks.Add(taskQ);
		}

		/// <summary>
		/// 値の取得.
		/// </summary>
		private string getValue(AbstractBanner data)
		{
			// Examples: a null or empty option gives empty, an option starting with the
			// collaboration prefix gives "installed" only when that app is found on the device,
			// and any other option gives empty.
			string option = data.option;
			if (string.IsNullOrEmpty(option))
			{
				return string.Empty;
			}

			if (option.StartsWith("ffrk_collabo"))
			{// FFRKコラボ.
				// FFRKアプリがインストールされているかどうか.
				if (isInstalledApp(ExternalApplicationInfoList.APP.FFRK))
				{
					return "installed";
				}

				return string.Empty; 
			}

			return string.Empty;
		}

		/// <summary>
		/// アプリがインストールされているかどうか.
		/// </summary>
		private bool isInstalledApp(ExternalApplicationInfoList.APP app)
		{
			return ApplicationInterface.isInstalled(ExternalApplicationInfoList.getExternalAppInfo(app));
		}
	}

	/// <summary>
	/// バナーアクション： シーン移動.
	/// </summary>
	private abstract class AbstractBannerActionMoveScene : AbstractBannerAction
	{
		public override void addTasks(TaskSystem.Tasks tasks, AbstractBanner data)
		{
			// The scene parameters are filled and the move is requested only when the task runs,
			// not when the click builds the list.
			tasks.Add(new Task(delegate () {
				SectionManager.SectionParam param = new SectionManager.SectionParam();
				setSectionParam(param, data);

				SectionManager sectionManager = SingletonBaseWithGameObject<SectionManager>.getInstance();
				sectionManager.moveSection(param);

				return;
			}));
		}

		/// <summary>
		/// Subclasses set the target scene name and the entry API called for that scene.
		/// </summary>
		protected abstract void setSectionParam(SectionManager.SectionParam param, AbstractBanner data);
	}

	/// <summary>
	/// バナーアクション： ガチャのシーンに移動.
	/// </summary>
	private class BannerActionMoveSceneGacha : AbstractBannerActionMoveScene
	{
		protected override void setSectionParam(SectionManager.SectionParam param, AbstractBanner data)
		{
			param.nextSceneName = "Gacha";
			param.networkApi = new NetworkApiGachaEntry();
		}
	}

	/// <summary>
	/// バナーアクション： ユニオンバーストのベースシーンに移動.
	/// </summary>
	private class BannerActionMoveSceneUnionBase : AbstractBannerActionMoveScene
	{
		protected override void setSectionParam(SectionManager.SectionParam param, AbstractBanner data)
		{
			param.nextSceneName = "RankersUnionBase";
			param.networkApi = new NetworkApiRankersUnionBaseEntry();
		}
	}

	/// <summary>
	/// バナーアクション： なにもしない.
	/// </summary>
	private class BannerActionNone : AbstractBannerAction
	{
		/// <summary>
		/// Adds nothing, so a click on such a banner hands an empty task list to the delegate.
		/// </summary>
		public override void addTasks(TaskSystem.Tasks tasks, AbstractBanner data)
		{
		}
	}

	//=========================================================================
	// メンバ変数
	//=========================================================================
	public delegate bool AddTasks(TaskSystem.Tasks tasks);

	/// <summary>
	/// テクスチャ.
	/// </summary>
	[SerializeField]
	private UITexture _texture = null;

	/// <summary>
	/// 画像ハンドル.
	/// </summary>
	private IHandle _imageHdl = null;

	/// <summary>
	/// タスク追加Func.
	/// </summary>
	private AddTasks _addTasks = null;

	//-------------------------------------------------------------------------
	public void init(AddTasks addTasks)
	{
		// Without this call a click still builds tasks, but addTasks returns false and nothing is
		// queued.
		_addTasks = addTasks;
	}

	public void onClick()
	{
		UIInteractionUtils.clickDecideButtonProc(
			clickProc,
			SoundDef.SE_COMMON.no,
			SoundDef.SE_COMMON.yes);
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// 開始処理.
	/// </summary>
	protected override void Start()
	{
		Sys.assert(_texture != null, "texture is null.");
	}

	/// <summary>
	/// ビューの更新.
	/// ※ビューの初期化を行わずにまた上書きの更新を行わせたくないので
	///   地味にオーバーライドして上書きする.
	/// </summary>
	protected override void updateView()
	{
		// The old image is released only when the texture is empty or shows a different name. An
		// empty texture also covers a load still in flight, so its handle is released before
		// loadImage replaces it. If the same image is already shown, nothing is unloaded and
		// loadImage returns at once.
		if (_texture.mainTexture == null || _texture.mainTexture.name != data.data.imageUrl)
		{
			unloadImage();
		}
		loadImage(data.data.imageUrl);
	}

	/// <summary>
	/// ビューを初期化.
	/// </summary>
	protected override void resetView()
	{
		// The base reset runs first and then the image handle is released. The texture reference
		// itself is not cleared here.
		base.resetView();

		unloadImage();
	}

	/// <summary>
	/// クリック時の処理.
	/// </summary>
	private bool clickProc()
	{
		// With no bound data there is nothing to run, so the click reports false.
		if (data == null)
		{
			return false;
		}

		TaskSystem.Tasks tasks = new TaskSystem.Tasks();
		data.addTasks(tasks);

		// The result is whatever the delegate from init returns, or false if init was never
		// called.
		return addTasks(tasks);
	}

	/// <summary>
	/// タスクの追加.
	/// </summary>
	private bool addTasks(TaskSystem.Tasks tasks)
	{
		if (_addTasks == null)
		{
			return false;
		}

		return _addTasks(tasks);
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// 読み込み.
	/// </summary>
	private void loadImage(string imageName)
	{
		if (_texture.mainTexture != null &&
			_texture.mainTexture.name == imageName)
		{
			// 読込済みならなにもしない.
			return;
		}

		// Clearing first keeps the previous banner from showing while the new one loads. It also
		// makes updateView treat the cell as empty until the callback sets the texture.
		_texture.mainTexture = null;

		_imageHdl = SingletonBaseWithGameObject<ResourceManager>.getInstance().loadAsync<Texture>(
			PathDef.TYPE.COMMON_MEDIA_BANNER,
			imageName,
			delegate(Texture tex)
			{
				Sys.assert(tex != null, "tex is null.");
				// Unity's overloaded equality makes this true once the cell's object has been
				// destroyed.
				if (this == null)
				{
					// 読込中に破棄されました.
					return;
				}
				if (data == null)
				{
					// 読込中にデータを未設定になりました.
					return;
				}
				// The loaded texture's name is compared with the data bound now. A load started
				// for an earlier banner is dropped if the cell was given other data in the
				// meantime.
				if (data.data.imageUrl != tex.name)
				{
					// 読込中に違う画像を設定されたので、セットしない.
					return;
				}

				_texture.mainTexture = tex;
				return;
			},
			ResourceManager.IMPORTANCE.IMMEDIATE
		);
	}

	/// <summary>
	/// 開放.
	/// </summary>
	private void unloadImage()
	{
		// With no handle, nothing was loaded or it was already released, so a second call does
		// nothing.
		if (_imageHdl == null)
		{
			return;
		}

		ResourceManager resMng = SingletonBaseWithGameObject<ResourceManager>.getInstance();
		if (resMng == null)
		{
			// リソースマネージャが破棄されています.
			return;
		}

		resMng.unload(_imageHdl);
		// Clearing the handle stops the next call from unloading it twice.
		_imageHdl = null;
	}
}
