/*
 * Downloads and caches the game's asset bundles at startup, then hands over to the main scene.
 * Start fetches the server message file, loads the language file and runs UpdateBuildVersions,
 * which sets buildDir and starts Init; Init waits for the quality manager to build the file-list
 * URL, then fetches asset versions and init-data versions side by side. Update polls shared state
 * until assetVersions exists, then starts CheckFilesToUpdate, which queues uncached files and runs
 * up to five download chains, each finished file starting the next. Reportprogress polls until
 * nothing is queued or in flight, rechecks the cache and calls LoadMain, which loads required
 * bundles, waits for init data and the server version, then shows messages before loading the next
 * scene. Failed downloads fall back to copies stored in PlayerPrefs and switch to offline mode, or
 * show a popup whose button restarts the updater.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public partial class UpdateManager : MonoBehaviour {
	public const string WebDir = "Web/";
	public const string AndroidDir = "Android/";
	public const string IOSDir = "IOS/";
	public const string WindowsDir = "Windows/";
	public const string WP8Dir = "WP8/";
	/// <summary>
	/// Seconds FailingBaseDownloadCheck waits before logging the downloads that are still
	/// incomplete.
	/// </summary>
	public const float acceptableFirstDownloadTime = 300;//5 min
	/// <summary>
	/// Number of download chains DownloadFiles starts; each chain pulls the next queued file when
	/// its current one ends, so at most this many files download at once.
	/// </summary>
	public const int maxDownloadsCount = 5;

	/// <summary>
	/// The single surviving updater; Awake destroys any later copy and OnDestroy clears this
	/// reference.
	/// </summary>
	public static UpdateManager instance;
	/// <summary>
	/// Overwritten in UpdateFilesToUpdateUrl, where it is collapsed to Hi or Lo and appended to the
	/// file-list URL.
	/// </summary>
	public static Quality AssetsQuality = Quality.Hi; //by default;
	/// <summary>
	/// Subfolder for texture-compressed assets with a trailing slash, or empty; stored under
	/// "compresionDir" so a run that falls back to cached versions reuses it.
	/// </summary>
	public static string assetsTextureCompressionDir = string.Empty;
	public static string DataDir = "gamedata/";
	/// <summary>
	/// -1 means no answer has been parsed yet; LoadMainCorutine waits on this value.
	/// </summary>
	private static int serverGameVersion = -1;
	/// <summary>
	/// Time.time when CheckGameVersion started its request; LoadMainCorutine waits at most 10
	/// seconds past it.
	/// </summary>
	private static float lastCheckGameVersionTime = -1;
	/// <summary>
	/// Stays empty until UpdateBuildVersions sets it, and Update does nothing while it is empty.
	/// </summary>
	private static string buildDir = string.Empty;
	/// <summary>
	/// Static, so the consent survives the scene reload in OnErrorRetry; once set,
	/// CheckCarrierConnection stops interrupting on mobile data.
	/// </summary>
	private static bool downloadBy3G = false;
	public static string baseDataUrl
	{
		get
		{
			// When Singleton<BuildInfo>.instance is null, the BuildInfo prefab is instantiated and
			// its fields are copied into the static instance, so instance must already be assigned
			// before this getter runs.
			if (Singleton<BuildInfo>.instance == null) { var go = ((GameObject) Instantiate(Resources.Load("BuildInfo"))); instance.workingVersion = go.GetComponent<BuildInfo>().version; instance.workingBranch = go.GetComponent<BuildInfo>().branch; instance.workingTime = go.GetComponent<BuildInfo>().time; instance.stage = go.GetComponent<BuildInfo>().stage; }
			// The PRODUCTION stage selects the public host; every other stage selects the
			// development host.
			return Singleton<BuildInfo>.instance.stage == Stage.PRODUCTION ? "http://static.gamedata.example/" : "http://unitydata.devserver.example/moba/";
		}
	}
	public static string baseAssetsDataUrl
	{
		get
		{
			// Unlike baseDataUrl this getter does not create BuildInfo, so a BuildInfo singleton
			// must already exist.
			return Singleton<BuildInfo>.instance.stage == Stage.PRODUCTION ? "http://static.gamedata.example/" : "http://unitydata.devserver.example/moba/";
		}
	}
	/// <summary>
	/// Holds only the base file name until UpdateFilesToUpdateUrl rewrites it into the full URL.
	/// </summary>
	string filesToUpdateFileUrl = "filesToUpdate";

	string workingBranch;
	string workingVersion;
	int workingTime;
	Stage stage;

	public string WorkingBranch
	{
		get { return workingBranch; }
	}
	public string WorkingVersion
	{
		get { return workingVersion; }
	}
	public string LatestStableVersion
	{
		get { return latestStableVersion; }
	}
	public int WorkingTime
	{
		get { return workingTime; }
	}
	public Stage Stage
	{
		get { return stage; }
	}

	public dfLabel label;
	public dfLabel labelSize;
	public dfLabel progressLabel;
	public dfProgressBar progressBar;
	public dfPanel progressBarPanel;

	/// <summary>
	/// Download fraction written by UpdateProgress and set to 1 when downloads end;
	/// FailingBaseDownloadCheck compares it with 1.
	/// </summary>
	public float prog;

	/// <summary>
	/// Bundles from finished downloads and on-demand loads, keyed by file name; UnLoadBundle
	/// removes entries when forced.
	/// </summary>
	Dictionary<string, AssetBundle> bundleLoaded = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// In-flight downloads keyed by file name; an entry is removed on failure, on success or when
	/// storing throws, and UpdateProgress sums their partial sizes.
	/// </summary>
	Dictionary<string, WWWwraper> filesDownloading = new Dictionary<string, WWWwraper>();
	/// <summary>
	/// Every listed file name in list order, cached or not; GetNeededBundles picks the Layout
	/// bundles from it.
	/// </summary>
	List<string> allBundles = new List<string>();
	int alreadyDownloadedFiles = 0;
	/// <summary>
	/// Megabytes of completed downloads, added to the partial sizes of in-flight files to compute
	/// progress.
	/// </summary>
	float alreadyDownloadedFilesSize = 0;

	/// <summary>
	/// Total megabytes of queued files according to their version data; zero makes the progress
	/// show 0.
	/// </summary>
	float updateSize = 0;
	public List<GameObject> guiContainers;

	/// <summary>
	/// Null until UpdateAssetVersions parses a versions file; Update waits for it before checking
	/// the file list.
	/// </summary>
	Dictionary<string, BundleVersionManager.AssetVersionData> assetVersions; 
	/// <summary>
	/// Null until CheckFilesToUpdate creates it, which lets Update start that check just once.
	/// </summary>
	Queue<string> filesToUpdateQueue;
	public List<string> AllCachedBundles { get { return allBundles; } }

	int downloadErrors;
	DownloadState versionListDownloadState = DownloadState.NotStarted;
	/// <summary>
	/// Moves from NotStarted to Started in CheckFilesToUpdate and to Finished after the list is
	/// parsed and the disk-space check passes; if that check fails it stays Started.
	/// </summary>
	DownloadState updateListDownloadState = DownloadState.NotStarted;
	/// <summary>
	/// Set when UpdateInitDataVersions ends, whether or not it succeeded; LoadMainCorutine waits
	/// for it.
	/// </summary>
	bool InitDataVersionsLoaded  = false;
	/// <summary>
	/// Set by CancelDownloading and Restart; halts Update, stops new downloads being started and
	/// makes finished downloads unload their bundle.
	/// </summary>
	bool stopped = false;
	string latestStableVersion;

	Assets._Manager.LanguageManager _languageManager;

	public Queue<UpdateMessage> MessagesToDisplay;
	/// <summary>
	/// Guards LoadMain so the main-loading coroutine runs once.
	/// </summary>
	bool alreadyloadingmain;

	/// <summary>
	/// Reads build info from the BuildInfo singleton or a fresh prefab instance, keeps only the
	/// first updater across scene loads and hides the GUI containers until Init shows them.
	/// </summary>
	void Awake()
	{
		Screen.fullScreen = true;
		_languageManager = FindObjectOfType<Assets._Manager.LanguageManager>();

		if (Input.GetJoystickNames().Length > 0)
		{
			InputManager.InputType = InputType.Pad;
		}

		if (Singleton<BuildInfo>.instance == null)
		{
			var go = ((GameObject) Instantiate(Resources.Load("BuildInfo")));
			workingVersion = go.GetComponent<BuildInfo>().version;
			workingBranch = go.GetComponent<BuildInfo>().branch;
			workingTime = go.GetComponent<BuildInfo>().time;
			stage = go.GetComponent<BuildInfo>().stage;
		}
		else
		{
			workingVersion = Singleton<BuildInfo>.instance.version;
			workingBranch = Singleton<BuildInfo>.instance.branch;
			workingTime = Singleton<BuildInfo>.instance.time;
			stage = Singleton<BuildInfo>.instance.stage;
		}

		Debug.Log("Working revision: " + workingVersion + ":" + workingBranch);
		// A duplicate destroys itself at once; the survivor persists across level loads so its
		// loaded bundles stay available to later scenes.
		if (instance != null && instance != this)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}

		foreach (var v in guiContainers)
		{
			v.SetActive(false);
		}
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	void Start()
	{
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.runInBackground = true;
		if (!Caching.enabled)
		{
			Debug.LogError("Unable to Cache data! Please enable caching.");
		}

		// Started first so the server version and messages are ready by the time LoadMainCorutine
		// needs them.
		CheckGameVersion();

		LoadLanguageFile();

		if (Application.isEditor)
		{
			// The latest stable version is fetched only in the editor.
			StartCoroutine(GetLatestStableVersion());
		}
		StartCoroutine(UpdateBuildVersions());

		// Runs alongside the update and only logs stalled downloads once the time limit passes.
		StartCoroutine(FailingBaseDownloadCheck());
		// On mobile data without consent this cancels the update and shows the mobile-data popup.
		CheckCarrierConnection();
	}

	void LoadLanguageFile()
	{
		_languageManager.LoadLangauge(false, dfLanguageCode.EN);
	}

	/// <summary>
	/// Must run after buildDir is set, since the file-list URL includes it; the two version fetches
	/// then run concurrently and Update waits for the asset versions.
	/// </summary>
	IEnumerator Init()
	{
		yield return StartCoroutine(UpdateFilesToUpdateUrl());

		foreach (var go in guiContainers)
		{
			go.SetActive(true);
		}

		StartCoroutine(UpdateAssetVersions());
		StartCoroutine(UpdateInitDataVersions());
	}

	private bool ArePreinitializeConditionsMet()
	{
		return Assets._Manager.LanguageManager.IsLanguageFileLoaded;
	}

	void Update()
	{
		if (stopped)
			return;
		
		// An empty buildDir means UpdateBuildVersions has not finished.
		if (buildDir == string.Empty)
			return;

		if (updateListDownloadState == DownloadState.NotStarted)
		{
			// CheckFilesToUpdate sets the state to Started in its first step, so later frames
			// return below instead of starting it again.
			if (assetVersions != null && filesToUpdateQueue == null)
			{
				StartCoroutine(CheckFilesToUpdate());
			}
			return;
		}

		if (updateListDownloadState == DownloadState.Started)
		{
			return;
		}


		// Reached once the state is neither NotStarted nor Started; the component is disabled so
		// Update stops and Reportprogress takes over.
		enabled = false;
		StartCoroutine(Reportprogress());
	}

	IEnumerator Reportprogress()
	{
		while (updateListDownloadState != DownloadState.Finished)
		{
			yield return new WaitForSeconds(1);
		}

		// UpdateProgress returns true once no file is in flight or queued.
		while (!UpdateProgress())
		{
			yield return new WaitForSeconds(0.5f);
		}

		prog = 1;
		// Every listed file is checked against the cache again, because a file whose storing threw
		// is dropped from the in-flight set without being counted.
		if (CheckIfHasDownloadedAllFiles())
		{
			LoadMain();
		}
		else
		{
			OnDownloadFail();
		}
	}

	/// <summary>
	/// Example: 40 MB finished, 5 MB received for in-flight files and updateSize 90 give prog 0.5,
	/// the label "50%" and the size text "45 MB / 90 MB".
	/// </summary>
	bool UpdateProgress()
	{
		float downloading = alreadyDownloadedFilesSize;
		foreach (var f in filesDownloading)
		{
			downloading += f.Value.downloadedMB;
		}

		if (updateSize == 0)
			prog = 0;
		else
			prog = downloading / updateSize;

		if (progressBar && progressLabel)
		{
			progressBar.Value = prog;
			// Once the label reads 100% it is no longer rewritten, and the status text switches to
			// loading.
			if (progressLabel.Text != "100%")
			{
				progressLabel.Text = ((int)(prog * 100)).ToString() + "%";
			}

			if (progressLabel.Text == "100%" )
			{
				label.Text = "Loading game...";

				if (labelSize.IsVisible)
					labelSize.Hide();
			}
		}

		if (labelSize && updateSize > 0)
		{
			// The size text uses the progress bar value, so progressBar must be set whenever
			// labelSize is.
			string s = ((int)(progressBar.Value * updateSize)).ToString() + " MB / " + ((int)updateSize).ToString() + " MB";
			if (labelSize.Text != s)
				labelSize.Text = s;
		}

		// Requires filesToUpdateQueue to exist, which holds because Reportprogress starts only
		// after CheckFilesToUpdate created it.
		return filesDownloading.Count == 0 && filesToUpdateQueue.Count == 0;
	}

	/// <summary>
	/// Downloads already in flight keep running, but their bundles are unloaded on completion and
	/// no new download starts.
	/// </summary>
	public void CancelDownloading()
	{
		stopped = true;
		progressBarPanel.Hide();
		label.Hide();
		labelSize.Hide();
	}
	/// <summary>
	/// Returns true after interrupting the update when on mobile data without consent; callers that
	/// check the result abandon their own handling.
	/// </summary>
	public bool CheckCarrierConnection()
	{
		if (!downloadBy3G && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
		{
			OnDownloadCarrier();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unloads all bundles, destroys the updater and clears the offline flags before reloading;
	/// from the "logo" level it loads "updater", otherwise it reloads the current level, and
	/// without an instance it quits.
	/// </summary>
	public static void Restart()
	{
		if (instance != null)
		{
			Debug.LogWarning("Restarting updater!");
			instance.stopped = true;
			instance.enabled = false;

			List<string> toRemove = instance.bundleLoaded.Select(s => s.Key).ToList();
			foreach (string s in toRemove)
			{
				instance.UnLoadBundle(s);
			}

			DestroyImmediate(instance.gameObject);
			NetworkManager.isOfflineMode = ServiceManager.ServiceCrash = false;
			if (Application.loadedLevelName == "logo")
			{
				Application.LoadLevel("updater");
			}
			else
			{
				Application.LoadLevel(Application.loadedLevel);
			}
		}
		else
		{	
			Debug.LogError("Restarting updater failed!");
			Application.Quit();
		}
	}

	public void OnDownloadFail()
	{
		if (CheckCarrierConnection())
			return;
		
		Debug.LogWarning("Network connection failed!");
		RunDownloadFailMessage();
	}

	public void OnDownloadCarrier()
	{
		Debug.LogWarning("Network connection changed to 3G!");
		CancelDownloading();
		// The popup's button grants mobile-data consent and reloads the updater.
		var onCarrierRetry = new _GUI._Daikon.Popup.UIDialog.OnButtonClick[] { delegate() { OnCarrierRetry(); } };
		_GUI._Daikon.Popup.UIPopup.instance.Show(_GUI._Daikon.Popup.UIPopup.PopupType.UPDATE_BY_3G, onCarrierRetry, false, false);
	}

	void OnCarrierRetry()
	{
		// The consent lives in a static field, so it holds for the rest of the session.
		downloadBy3G = true;
		OnErrorRetry();
	}

	/// <summary>
	/// Like Restart, but reloads the current level only; the carrier check passes here when
	/// OnCarrierRetry has just set downloadBy3G.
	/// </summary>
	void OnErrorRetry()
	{
		if (CheckCarrierConnection())
			return;

		enabled = false;
		labelSize.Hide();
		List<string> toRemove = bundleLoaded.Select(s => s.Key).ToList();
		foreach (string s in toRemove)
		{
			UnLoadBundle(s);
		}

		DestroyImmediate(gameObject);
		NetworkManager.isOfflineMode = ServiceManager.ServiceCrash = false;
		Application.LoadLevel(Application.loadedLevel);
	}

	void ExitGame()
	{
		Application.Quit();
	}

	/// <summary>
	/// Polls the quality manager once a second and warns from the third second on; Xhi or higher
	/// maps to Hi, anything lower to Lo. Example: Hi gives baseAssetsDataUrl + "gamedata/" +
	/// buildDir + "filesToUpdate_hi".
	/// </summary>
	IEnumerator UpdateFilesToUpdateUrl()
	{
		int counter = 0;
		while (Singleton<QualityManager>.instance == null || !Singleton<QualityManager>.instance.Inited)
		{
			yield return new WaitForSeconds(1);
			counter++;
			if (counter > 2)
				Debug.LogWarning("Still waiting for quality manager update");
		}
		AssetsQuality = Singleton<QualityManager>.instance.GameQuality;
		Debug.Log("GameQuality: " + AssetsQuality);
		if (AssetsQuality >= Quality.Xhi)
			AssetsQuality = Quality.Hi;
		else
			AssetsQuality = Quality.Lo;

		Debug.Log("AssetQuality: " + AssetsQuality);
		filesToUpdateFileUrl = baseAssetsDataUrl + DataDir + buildDir +  filesToUpdateFileUrl + "_" + Enum.GetName(typeof(Quality), AssetsQuality).ToLower();
	}

	/// <summary>
	/// The Android directory is used whatever the platform.
	/// </summary>
	string GetDataUrl(string buildDir)
	{
		string devDir = string.Empty;
		devDir = AndroidDir;
		return baseAssetsDataUrl + DataDir + buildDir + devDir;
	}

	/// <summary>
	/// Example: buildDir "123" gives baseAssetsDataUrl + "gamedata/123/Android/" followed by the
	/// compression folder.
	/// </summary>
	string GetAssetsUrl(string buildDir)
	{
		return GetDataUrl(buildDir + "/") + assetsTextureCompressionDir;
	}

	string GetFullUrl(string fileName, BundleVersionManager.AssetVersionData data)
	{
		// The asset version appears in the query and is also the cache version, so each version
		// gets its own cache entry.
		return GetAssetsUrl(data.buildVersion) + fileName + "?version=" + data.assetVersion;
	}

	/// <summary>
	/// Also returns false when a file has no version data, so such files are queued.
	/// </summary>
	bool IsAssetCached(string fileName)
	{
		var data = GetAssetVersionData(fileName);
		if (data == null)
			return false;
		var url = GetFullUrl(fileName, data);
		return Caching.IsVersionCached(url, data.assetVersion);
	}

	/// <summary>
	/// Targets not listed fall back to DataDir.
	/// </summary>
	public static string GetTargetDir(UpdateTarget target)
	{
		if (target == UpdateTarget.Android)
			return AndroidDir;
		if (target == UpdateTarget.iPhone)
			return IOSDir;
		if (target == UpdateTarget.WP8)
			return WP8Dir;
		if (target == UpdateTarget.Web)
			return WebDir;
		if (target == UpdateTarget.Windows)
			return WindowsDir;
		return DataDir;
	}

	public IEnumerator GetLatestStableVersion()
	{
		// The "?p=" query built from time and a random number gives every request a distinct URL,
		// so no cached response is returned; on failure latestStableVersion stays unset.
		var url = baseAssetsDataUrl + DataDir + "_initData/stable/latest" + "?p=" + Time.time + UnityEngine.Random.Range(0, 999999999);
		Debug.Log(url);
		var error = string.Empty;

		if (!NetworkManager.isOfflineMode)
		{
			WWW www = new WWW(url);
			yield return www;

			if (www.error == null)
			{
				latestStableVersion = www.text.Trim();
				Debug.Log("Latest stable version: " + latestStableVersion);
			}
			else
			{
				var errStr = "Unable to get the latest stable version: " + www.error;
				error = www.error;
				Debug.LogWarning(errStr);
			}
		}
	}

	/// <summary>
	/// Waits frame by frame for the language file. Outside production, buildDir comes straight from
	/// the working version; in production the per-platform versions file is downloaded and stored,
	/// with the stored copy as fallback, and with neither the failure popup is shown.
	/// </summary>
	public IEnumerator UpdateBuildVersions()
	{
		while (!ArePreinitializeConditionsMet())
		{
			yield return new WaitForEndOfFrame();
		}

		if (Singleton<BuildInfo>.instance.stage != Stage.PRODUCTION)
		{
			buildDir = workingVersion + "/";
			StartCoroutine(Init());
			yield break;
		}

		string platform = string.Empty;
		// The Windows editor uses the Android list, and unlisted platforms use the Web list.
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				platform = "Android";
				break;
			case RuntimePlatform.IPhonePlayer:
				platform = "IOS";
				break;
			case RuntimePlatform.WP8Player:
				platform = "WP8";
				break;
			case RuntimePlatform.WindowsPlayer:
				platform = "Windows";
				break;
			case RuntimePlatform.WindowsEditor:
				platform = "Android";
				break;
			default:
				platform = "Web";
				break;
		}

		var url = baseAssetsDataUrl + DataDir + "buildVersions" + "_" + platform + "?p=" + Time.time + UnityEngine.Random.Range(0, 999999999);
		Debug.Log(url);
		var versions = string.Empty;

		if (!NetworkManager.isOfflineMode)
		{
			WWW www = new WWW(url);
			yield return www;

			if (www.error == null)
			{
				PlayerPrefs.SetString("BuildVersions", www.text);
				versions = www.text;
			}
			else
			{
				var errStr = "Unable to download fresh build versions file: " + baseAssetsDataUrl + DataDir + "buildVersions" + "_" + platform + "  " + www.error;
				Debug.LogWarning(errStr);
			}
		}

		if (string.IsNullOrEmpty(versions) && PlayerPrefs.HasKey("BuildVersions"))
		{
			Debug.Log("Retrieving old build versions...");
			versions = PlayerPrefs.GetString("BuildVersions");
		}

		if (!string.IsNullOrEmpty(versions))
		{
			// The versions text is only logged, cut to 1000 characters; buildDir still comes from
			// the working version.
			var versionLog = versions;
			if (versionLog.Length > 1000)
			{
				Debug.Log(versionLog.Substring(0, 1000));
			}
			else
			{
				Debug.Log(versionLog);
			}
			buildDir = workingVersion + "/";
			Debug.Log("Using assets from build: " + buildDir);
			StartCoroutine(Init());
		}
		else
		{
			Debug.Log("First app launch must download or update all files - quitting...");
			RunDownloadFailMessage();
		}
	}

	/// <summary>
	/// Tries the platform-specific versions file twice, then the generic "versions" file three
	/// times, then the stored copy; using the stored copy forces offline mode for the session.
	/// </summary>
	public IEnumerator UpdateAssetVersions()
	{
		var versions = string.Empty;
		var error = string.Empty;

		if (string.IsNullOrEmpty(versions))
		{
			var url = GetDataUrl(buildDir) + BundleVersionManager.GetAndroidAssetVersionFileName() + "?p=" + Time.time + UnityEngine.Random.Range(0, 999999999);
			Debug.LogError("Trying download platform specific assets from : " + url);
			if (!NetworkManager.isOfflineMode)
			{

				var repeat = 2;
				WWW www = null;
				for (int i = repeat; i > 0; i--)
				{
					www = new WWW(url);
					yield return www;

					if (www.error == null)
					{
						PlayerPrefs.SetString("Versions", www.text);
						versions = www.text;
						// The compression name gets a trailing slash unless it is empty and is
						// stored for runs that fall back to the stored versions.
						var compression = BundleVersionManager.GetAndroidAssetCompression();
						if (compression != string.Empty )
							compression = compression + "/";
						assetsTextureCompressionDir = compression;
						PlayerPrefs.SetString("compresionDir", assetsTextureCompressionDir);
						break;
					}
					else
					{
						// No wait follows the last attempt. Example with two tries: i=2 fails and
						// waits 0.5 s, then i=1 fails and the loop ends.
						if (i != 1)
							yield return new WaitForSeconds(0.5f);
					}
				}

				// www holds the last attempt, so its error is set only when every attempt failed.
				if (www.error != null)
				{
					var errStr = "Unable to download fresh platfrom specific versions file: " + GetDataUrl(buildDir) + "versions" + "  " + www.error;
					error = www.error;
					Debug.LogWarning(errStr);
				}
			}
		}

		if (string.IsNullOrEmpty(versions))
		{
			var url = GetDataUrl(buildDir) + "versions" + "?p=" + Time.time + UnityEngine.Random.Range(0, 999999999);
			if (!NetworkManager.isOfflineMode)
			{

				var repeat = 3;
				WWW www = null;
				for (int i = repeat; i > 0; i--)
				{
					www = new WWW(url);
					yield return www;

					if (www.error == null)
					{
						PlayerPrefs.SetString("Versions", www.text);
						versions = www.text;
						break;
					}
					else
					{
						if (i != 1)
							yield return new WaitForSeconds(0.5f);
					}
				}

				if (www.error != null)
				{
					var errStr = "Unable to download fresh versions file: " + GetDataUrl(buildDir) + "versions" + "  " + www.error;
					error = www.error;
					Debug.LogWarning(errStr);
				}
			}
		}

		// The stored copy is used when both downloads failed or the game is offline; the flags set
		// here make later steps skip the network.
		if (string.IsNullOrEmpty(versions) && PlayerPrefs.HasKey("Versions"))
		{
			Debug.Log("Retrieving old versions...");
			versions = PlayerPrefs.GetString("Versions");
			NetworkManager.isOfflineMode = ServiceManager.ServiceCrash = true;
			assetsTextureCompressionDir = PlayerPrefs.GetString("compresionDir", string.Empty);
		}

		if (!string.IsNullOrEmpty(versions))
		{
			// Update polls assetVersions to start CheckFilesToUpdate.
			assetVersions = BundleVersionManager.LoadAssetVersions(versions);
		}
		else
		{
			Debug.Log("First app launch must download or update all files - quitting...");
			RunDownloadFailMessage();
		}
	}

	/// <summary>
	/// Outside production this completes at once; in production it tries three times, 3 seconds
	/// apart, then falls back to the stored copy.
	/// </summary>
	public IEnumerator UpdateInitDataVersions()
	{
		if (this.Stage != Stage.PRODUCTION)
		{
			InitDataVersionsLoaded = true;
			yield return null;
			yield break;
		}

		var url = baseDataUrl + DataDir + "_initData/versions" + "?p=" + Time.time + UnityEngine.Random.Range(0, 999999999);
		var versions = string.Empty;
		var error = string.Empty;

		if (!NetworkManager.isOfflineMode)
		{

			var repeat = 3;
			WWW www = null;
			for (int i = repeat; i > 0; i--)
			{
				www = new WWW(url);
				yield return www;

				if (www.error == null)
				{
					PlayerPrefs.SetString("InitDataVersions", www.text);
					versions = www.text;
					break;
				}
				else
				{
					if (i != 1)
						yield return new WaitForSeconds(3);
				}
			}

			if (www.error != null)
			{
				var errStr = "Unable to download fresh build versions file: " + baseDataUrl + DataDir + "_initData/versions" + " " + www.error;
				error = www.error;
				Debug.LogWarning(errStr);
			}
		}

		if (string.IsNullOrEmpty(versions) && PlayerPrefs.HasKey("InitDataVersions"))
		{
			Debug.Log("Retrieving old init data versions...");
			versions = PlayerPrefs.GetString("InitDataVersions");
			NetworkManager.isOfflineMode = ServiceManager.ServiceCrash = true;
		}

		if (!string.IsNullOrEmpty(versions))
		{
			InitDataVersionManager.LoadInitDataVersions(versions);
		}
		else
		{
			Debug.Log("First app launch must download or update all files - quitting...");
			RunDownloadFailMessage();
		}


		// Set even after a failure so LoadMainCorutine does not wait here; the failure popup
		// handles that path.
		InitDataVersionsLoaded = true;
		yield break;
	}

	/// <summary>
	/// Adds an entry for this build's time and version and uploads the resulting text as the
	/// init-data versions file.
	/// </summary>
	public void AddInitDataVersion()
	{
		var versionsLinesAdded = InitDataVersionManager.AddInitDataVersion(workingTime, workingVersion);
		Singleton<FileUploader>.instance.UploadFileFromString(versionsLinesAdded, DataDir + "_initData/", "versions", null);
	}

	IEnumerator CheckFilesToUpdate()
	{
		updateListDownloadState = DownloadState.Started;

		filesToUpdateQueue = new Queue<string>();

		var filesList = string.Empty;
		var error = string.Empty;

		if (!NetworkManager.isOfflineMode)
		{

			Debug.Log(filesToUpdateFileUrl);
			var repeat = 3;
			WWW www = null;
			for (int i = repeat; i > 0; i--)
			{
				// Each attempt gets a fresh "?p=" query.
				www = new WWW(filesToUpdateFileUrl + "?p=" + Time.time + UnityEngine.Random.Range(0, 999999999));
				yield return www;

				if (www.error == null)
				{
					PlayerPrefs.SetString("FilesToUpdate", www.text);
					filesList = www.text;
					break;
				}
				else
				{
					if (i != 1)
						yield return new WaitForSeconds(3);
				}
			}

			if (www.error != null)
			{
				var errStr = "Unable to download fresh update list file: " + filesToUpdateFileUrl + "  " + www.error;
				error = www.error;
				Debug.LogWarning(errStr);
			}
		}

		if (string.IsNullOrEmpty(filesList) && PlayerPrefs.HasKey("FilesToUpdate"))
		{
			Debug.Log("Retrieving old files to update list...");
			filesList = PlayerPrefs.GetString("FilesToUpdate");
			NetworkManager.isOfflineMode = ServiceManager.ServiceCrash = true;
		}

		var filesCount = 0;

		if (!string.IsNullOrEmpty(filesList))
		{
			updateSize = 0;
			foreach (string fileName in filesList.Split('\n'))
			{
				// Lines of eight characters or fewer, including the blank entry after a final
				// newline, are skipped. The queued name and its size lookup use the trimmed line.
				if (fileName.Length > 8)
				{
					filesCount++;
					allBundles.Add(fileName);
					if (!IsAssetCached(fileName))
					{
						var trimmedName = fileName.Trim();
						filesToUpdateQueue.Enqueue(trimmedName);
						var trimmedData = GetAssetVersionData(trimmedName);
						if (trimmedData != null)
							updateSize += trimmedData.fileSize;
					}
				}
			}
			// When no listed file is cached, as on a first install, the whole cache is cleared
			// before downloading.
			if (filesToUpdateQueue.Count == filesCount)
			{
				Caching.CleanCache();
				Debug.LogWarning("Clean cache successful !!!");
			}
			Debug.LogWarning("Downloading " + filesCount + " files " + updateSize.ToString("0.00") + " MB");

			var freeSpace = (float)CheckDriveSpace.getPersistentFreeSpaceInMB();
			Debug.LogWarning("FreeDiskSpace " + freeSpace + " MB");
			// Example: a 200 MB update needs more than 600 MB free; with 500 MB the popup appears
			// and the coroutine ends with the state still Started. A free space of 1 MB or less
			// skips the check.
			if (updateSize * 3 > freeSpace && freeSpace > 1)//3 is volume of files stored in cache, loaded as object and copied to nonManagedObj. 1 is the margin to avoid float fail;
			{
				var dbutt = new _GUI._Daikon.Popup.UIDialog.OnButtonClick[] { delegate() { ExitGame(); } };
				_GUI._Daikon.Popup.UIPopup.instance.Show(_GUI._Daikon.Popup.UIPopup.PopupType.NOT_ENOUGH_DISK_SPACE, dbutt, false, false);

				yield break;
			}

			// Finished is set before downloads start so Update hands over to Reportprogress.
			updateListDownloadState = DownloadState.Finished;
			DownloadFiles();
		}
		else
		{
			Debug.Log("First app launch must download or update all files - quitting...");
			RunDownloadFailMessage();
		}
	}

	void DownloadFiles()
	{
		// With fewer queued files than chains, the extra calls do nothing.
		for (int i = 0; i < maxDownloadsCount; i++)
			StartNextDownload(null, null);
	}

	/// <summary>
	/// Its signature matches OnFileSave so it serves as each download's completion callback; every
	/// completion dequeues the next file, keeping the chain count steady until the queue drains.
	/// </summary>
	void StartNextDownload(string pathToFile, System.Object objectInfo)
	{
		if (filesToUpdateQueue.Count > 0)
		{
			if (!stopped)
				DownloadFile(filesToUpdateQueue.Dequeue(), StartNextDownload); 
		}
	}

	public delegate void OnFileSave(string pathToFile, System.Object objectInfo);
	void DownloadFile(string fileName, OnFileSave onFileSave = null, object objectInfo = null)
	{
		StartCoroutine(DownloadFileCoroutine(fileName, onFileSave, objectInfo));
	}

	public IEnumerator DownloadFileCoroutine(string fileName, OnFileSave onFileSave = null, object objectInfo = null, int retryLeft = 3)
	{
		CheckCarrierConnection();
		var versionData = GetAssetVersionData(fileName);
		if (versionData != null)
		{
			var url = GetAssetsUrl(versionData.buildVersion) + fileName + "?version=" + versionData.assetVersion;
			var assetWww = new WWWwraper(url, versionData.assetVersion, versionData.fileSize);
			// Registered before the yield so UpdateProgress and the stall check see partial
			// progress.
			filesDownloading[fileName] = assetWww;
			yield return assetWww.WWW;

			if (assetWww.error != null)
			{
				// Errors about loading cached data are retried without a warning.
				if (assetWww.error != null &&
					!(assetWww.error.Contains("Cannot load cached")))
				{
					Debug.LogWarning(assetWww.error + url);
				}
				filesDownloading.Remove(fileName);

				var error = assetWww.error;
				// retryLeft starts at 3, so a file is tried up to four times; each retry is a new
				// coroutine carrying the callback, so the chain continues after a later success.
				// After the last failure the callback is not called, the chain ends and
				// OnDownloadFail reports the failure.
				if (retryLeft > 0)
				{
					CheckCarrierConnection();
					Debug.Log("Filed " + fileName + " failed, retry left " + (retryLeft - 1));
					StartCoroutine(DownloadFileCoroutine(fileName, onFileSave, objectInfo, retryLeft - 1));
				}
				else
				{
					CheckCarrierConnection();
					Debug.LogError("[" + fileName + "]" + error);
					OnDownloadFail();
				}
			}
			else
			{
				try
				{
					// After cancellation the bundle is unloaded at once instead of being kept.
					if (stopped)
					{
						AssetBundle bundle = assetWww.assetBundle;
						bundle.Unload(true);
					}
					else
					{
						bundleLoaded[fileName] = assetWww.assetBundle;
						alreadyDownloadedFilesSize += assetWww.downloadedMB;
						filesDownloading.Remove(fileName);
						alreadyDownloadedFiles++;
					}

				}
				catch (Exception e)
				{
					Debug.LogWarning("Unable to load/save file: " + fileName + "\nbecause:  " + e);
					filesDownloading.Remove(fileName);
				}

				// Called after a stop or a storing exception too, so the chain keeps going;
				// StartNextDownload checks stopped itself.
				if (onFileSave != null)
					onFileSave(url, objectInfo);
			}

		}
		else
		{
			// Nothing is downloaded and onFileSave is never called, so this download chain stops
			// here.
			Debug.Log("no version data");
		}
	}


	/// <summary>
	/// Appends ".unity3d" when missing. With force true the bundle's loaded objects are unloaded
	/// too and the entry is removed; with false the entry stays in bundleLoaded.
	/// </summary>
	public void UnLoadBundle(string name, bool force = true)
	{
		if (!name.EndsWith(".unity3d"))
			name += ".unity3d";

		if (bundleLoaded == null)
		{
			Debug.LogWarning("bundleLoaded is null");
			return;
		}

		AssetBundle bundle;
		if (bundleLoaded.TryGetValue(name, out bundle))
		{
			if (bundle != null)
				bundle.Unload(force);
			if (force)
			{
				if (bundleLoaded.ContainsKey(name))
					bundleLoaded.Remove(name);
			}
		}
	}

	public AssetBundle FindBundle(string name, bool showLog = true)
	{
		// Contains rather than EndsWith is used here, so a name holding ".unity3d" anywhere is
		// left as it is.
		if (!name.Contains(".unity3d"))
			name += ".unity3d";
		AssetBundle bundle = null;
		if (bundleLoaded.TryGetValue(name, out bundle))
		{
			return bundle;
		}

		if (showLog)
		{
			// On a miss every loaded key is logged to help find the intended name.
			var possiblePrefabs = "";
			foreach (var key in bundleLoaded.Keys)
			{
				possiblePrefabs += key + "\n";
			}

			Debug.LogWarning("No bundle for: " + name + "\nOnly possible bundles for: " + possiblePrefabs);
		}

		return null;
	}

	public delegate void OnBundleLoaded(AssetBundle bundle, string fileName);
	public void FindBundleOrLoad(string name, OnBundleLoaded onLoaded)
	{
		StartCoroutine(LoadBundleCorutine(name, onLoaded));
	}

	/// <summary>
	/// A bundle already in bundleLoaded goes straight to the callback; otherwise LoadBundleOnDemand
	/// loads it.
	/// </summary>
	public IEnumerator LoadBundleCorutine(string name, OnBundleLoaded onLoaded = null)
	{
		if (!name.Contains(".unity3d"))
			name += ".unity3d";

		AssetBundle bundle = null;
		if (bundleLoaded.TryGetValue(name, out bundle))
		{
			if (onLoaded != null)
				onLoaded(bundle, name);

			yield break;
		}

		yield return StartCoroutine(LoadBundleOnDemand(name, onLoaded));
	}

	/// <summary>
	/// Loads from the cache or downloads with the file's version. On error the callback gets
	/// whatever FindBundle returns, possibly null; on success the bundle is added, which requires
	/// the name to be absent, as both callers check first.
	/// </summary>
	IEnumerator LoadBundleOnDemand(string fileName, OnBundleLoaded onLoaded)
	{
		var versionData = GetAssetVersionData(fileName);

		if (versionData == null)
		{
			Debug.LogError("no version for " + fileName);
			yield break;
		}

		var url = GetAssetsUrl(versionData.buildVersion) + fileName + "?version=" + versionData.assetVersion;

		var assetWWW = WWW.LoadFromCacheOrDownload(url, versionData.assetVersion);
		yield return assetWWW;

		if (assetWWW.error != null)
		{
			AssetBundle b = FindBundle(fileName);
			if (b != null)
				Debug.Log("Err " + fileName + assetWWW.error);

			if (onLoaded != null)
				onLoaded(b, fileName);
		}
		else
		{
			bundleLoaded.Add(fileName, assetWWW.assetBundle);

			if (onLoaded != null)
				onLoaded(assetWWW.assetBundle, fileName);
		}
		assetWWW.Dispose();
	}

	public static int ServerGameVersion
	{
		get { return serverGameVersion; }
	}

	/// <summary>
	/// Tries the exact key first, then the first key contained in fileName in dictionary
	/// enumeration order; example: "Maps/Forest.unity3d" matches the key "Forest.unity3d".
	/// assetVersions must already be parsed.
	/// </summary>
	public BundleVersionManager.AssetVersionData GetAssetVersionData(string fileName)
	{
		BundleVersionManager.AssetVersionData data;
		if (!assetVersions.TryGetValue(fileName, out data))
		{
			bool foundContention = false;
			foreach (var list in assetVersions)
			{
				if (fileName.Contains(list.Key))
				{
					foundContention = true;
					data = list.Value;
					break;
				}
			}

			if (!foundContention)
			{
				data = null;
				Debug.LogWarning("Unable to find version data of " + fileName);
			}
		}
		return data;
	}

	/// <summary>
	/// Waits five minutes once; if progress is below 1, logs in-flight files, listing those still
	/// at zero progress separately and skipping finished ones.
	/// </summary>
	IEnumerator FailingBaseDownloadCheck()
	{
		Debug.Log("FailingBaseDownloadCheck");
		yield return new WaitForSeconds(acceptableFirstDownloadTime);
		if (prog < 1)
		{
			var info = string.Empty;
			var zeroProgressInfo = string.Empty;

			foreach(var file in filesDownloading)
			{
				var www = file.Value;
				if (www != null)
				{
					try
					{
						if (www.progress >= 1)
							continue;
						if (www.progress == 0)
						{
							zeroProgressInfo += file.Key + " progress:" + www.progress + " " + www.error + "\n";
							continue;
						}
	

						info += file.Key + " progress:" + www.progress + " " + www.error;
					}
					catch (Exception e)
					{
						info += file.Key + " get info err: " + e;
					}
				}
				else
				{
					info += file.Key + " NULL WWW!";
				}
				info += "\n";
			}
			Debug.LogError("Still waiting for:\n" + info + "Zeros:\n" + zeroProgressInfo);
		}
	}


	void LoadMain()
	{
		// Disabling the component also stops Update from doing further work.
		enabled = false;
		if (alreadyloadingmain)
		{
			return;
		}
		alreadyloadingmain = true;
		StartCoroutine(LoadMainCorutine());
	}

	IEnumerator LoadMainCorutine()
	{
		// Each yield return 0 waits one frame, giving the unloads time to settle before more
		// bundles load.
		yield return 0;
		Debug.Log("LoadMainCorutine " + Time.time);

		UnloadUnneededBundles();
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;

		// Icons plus every Layout bundle; missing ones are loaded first, then all are checked and
		// any still missing triggers the failure path.
		var neededBundles = GetNeededBundles();
		foreach (string bundleName in neededBundles)
		{
			var bundle = FindBundle(bundleName, false);
			if (bundle == null)
				yield return StartCoroutine(LoadBundleOnDemand(bundleName, null));
		}

		foreach (string bundleName in neededBundles)
		{
			var bundle = FindBundle(bundleName, true);
			if (bundle == null)
			{
				OnDownloadFail();
				yield break;
			}
		}

		while (!InitDataVersionsLoaded)
		{
			Debug.Log("Waiting for InitDataVersions " + Time.time);
			yield return new WaitForSeconds(0.5f);
		}

		// Waits for the server version at most 10 seconds after the request began, and not at all
		// when offline.
		while (serverGameVersion < 0 && !NetworkManager.isOfflineMode && Time.time < lastCheckGameVersionTime + 10)
		{
			yield return new WaitForSeconds(0.5f);
		}

		// A server version above 3 forces offline mode and shows the new-version popup, whose
		// button continues to the messages; ServiceCrash already being set skips the popup.
		if (serverGameVersion >= 0 && serverGameVersion > 3 && !ServiceManager.ServiceCrash)
		{
			ServiceManager.ServiceCrash = true;
			NetworkManager.isOfflineMode = true;
			PlayerAccount.ShowPopupOffline = false;
			_GUI._Daikon.Popup.UIPopup.instance.Show(_GUI._Daikon.Popup.UIPopup.PopupType.NEW_VERSION_AVAILABLE, new _GUI._Daikon.Popup.UIDialog.OnButtonClick[] { delegate () { ShowMessages(); } }, false, false);

			yield break;
		}
		else
			ShowMessages();
	}

	void LoadMainFinal()
	{
		StartCoroutine(LoadLevelInNextFrame());
	}

	/// <summary>
	/// Waits a frame, then a pad on Android without a stored "GUIScale" goes to calibration;
	/// otherwise the DontDestroyManagers object is destroyed and "main" is loaded.
	/// </summary>
	IEnumerator LoadLevelInNextFrame()
	{
		yield return 0;

		if (InputManager.InputType == InputType.Pad && Application.platform == RuntimePlatform.Android && !PlayerPrefs.HasKey("GUIScale"))
		{
			Application.LoadLevel("calibration");
		}
		else
		{
			if (Singleton<DontDestroyManagers>.instance != null)
				Destroy(Singleton<DontDestroyManagers>.instance.gameObject);
			Application.LoadLevel("main");
		}
	}

	List<string> GetNeededBundles()
	{
		var needed = new List<string> { "Icons.unity3d" };
		needed.AddRange(allBundles.Where(s => s.Contains("Layout")));
		return needed;
	}

	void UnloadUnneededBundles()
	{
		// Keeps the Icons and Layout bundles, the same set GetNeededBundles asks for, and unloads
		// the rest.
		List<string> toRemove = bundleLoaded.Select(s => s.Key).Where(s => !s.StartsWith("Icons.") && !s.Contains("Layout")).ToList();
		foreach (string s in toRemove)
		{
			UnLoadBundle(s);
		}
	}

	public void PrintLoadedBundles()
	{
		Debug.Log("Loaded bundles:");
		foreach (var test in bundleLoaded)
		{
			Debug.Log(test.Key);
		}
	}

	public void UnloadSkillDataPackage()
	{
		// The package name is the enum value's name followed by "Package"; every loaded bundle
		// whose name contains it is unloaded.
		string packageName = LoadDataType.SkillData + "Package";

		List<string> bundlesToUnload = bundleLoaded.Where(s => s.Key.Contains(packageName)).Select(p => p.Key).ToList<string>();
		foreach (string s in bundlesToUnload)
		{
			UnLoadBundle(s);
		}
	}

	/// <summary>
	/// Reads the list CheckFilesToUpdate stored, applies the same eight-character filter and
	/// returns false at the first uncached file.
	/// </summary>
	bool CheckIfHasDownloadedAllFiles()
	{
		string listOfFiles;
		if (PlayerPrefs.HasKey("FilesToUpdate"))
		{
			listOfFiles = PlayerPrefs.GetString("FilesToUpdate");
		}
		else
		{
			return false;
		}

		var cachedCount = 0;

		foreach (string file in listOfFiles.Split('\n'))
		{
			if (file.Length > 8)
			{
				if (!IsAssetCached(file))
				{
					Debug.Log(file + " not in cache, download restarting ...");
					return false;
				}
				cachedCount++;
			}
		}

		Debug.Log(cachedCount.ToString() + " files in cache, loading main");
		return true;
	}

	public DownloadState UpdateListDownloadState
	{
		get { return updateListDownloadState; }
	}

	public void CheckGameVersion()
	{
		if (!NetworkManager.isOfflineMode)
		{
			string url = string.Empty;

			// The Android message file is requested on every platform.
			url = "messagesAndroid";

			MessagesToDisplay = null;
			lastCheckGameVersionTime = Time.time;
			Singleton<FileDownloader>.instance.DownloadFile(baseDataUrl + DataDir + url, OnCheckGameVersionDone, 3);
		}
		else
			if (MessagesToDisplay == null)
				MessagesToDisplay = new Queue<UpdateMessage>();
	}

	/// <summary>
	/// Format: the first token of the first line is the server version; each later line splits into
	/// at most four parts, ID, start, expiration and text, and lines under 10 characters are
	/// skipped.
	/// </summary>
	void OnCheckGameVersionDone(string url, WWW www)
	{
		try
		{
			if (www.error == null)
			{
				DateTime now = DateTime.UtcNow;
				var msg = new List<UpdateMessage>();

				HashSet<string> alreadyRead = PrefsKeys.GetAllDisplayedMessages();

				var lines = www.text.Split('\n');

				var s = lines[0].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				// A parse failure lands in the catch and yields an empty queue, leaving
				// serverGameVersion at its previous value.
				serverGameVersion = int.Parse(s[0]);

				//this is ip for LAN client testing on phone without building
				if (serverGameVersion < 3 && s.Length > 1)
				{
					ServiceSettings.InjectedUrl = s[1];

					//this second ip to matchmaking, else it wll be connested for production even if ServiceSettings.InjectedUrl is set
					if (s.Length > 2)
					{
						NetworkManager.InjectedMatchmakingAdress = s[2];
					}
				}

				for (int i = 1; i < lines.Length; i++)
				{
					if (lines[i].Length < 10)
						continue;
					s = lines[i].Split(new char[] { ' ' }, 4);
					UpdateMessage m = new UpdateMessage
					{
						ID = s[0],
						StartTime = DateTime.Parse(s[1]),
						ExpirationTime = DateTime.Parse(s[2]),
						Text = s[3].Replace("<br>", "\n")
					};

					// Only messages active now are kept. An "<offline>" tag is stripped and forces
					// offline mode, and unless already offline its ID is unmarked so it shows
					// again; inactive messages are unmarked so the stored set drops them.
					if (m.StartTime < now && m.ExpirationTime > now)
					{
						if (m.Text.Contains("<offline>"))
						{
							m.Text = m.Text.Replace("<offline>", string.Empty);
							m.ForceOffline = true;
							if (!NetworkManager.isOfflineMode)
							{
								alreadyRead.Remove(m.ID);
							}
							ServiceManager.ServiceCrash = true;
							NetworkManager.isOfflineMode = true;
						}
						msg.Add(m);
					}
					else
					{
						alreadyRead.Remove(m.ID);
					}
				}
				PrefsKeys.UpdateMasseges(alreadyRead);
				// The queue holds the active messages not yet read.
				MessagesToDisplay = new Queue<UpdateMessage>(msg.Where(p => !alreadyRead.Contains(p.ID)));
			}
			else
			{
				Debug.LogError(www.error);
				MessagesToDisplay = new Queue<UpdateMessage>();
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
			MessagesToDisplay = new Queue<UpdateMessage>();
		}
	}

	public class UpdateMessage
	{
		public DateTime StartTime { get; set; }
		public DateTime ExpirationTime { get; set; }
		public string Text { get; set; }
		public string ID { get; set; }
		public bool ForceOffline { get; set; }

		public override string ToString()
		{
			return " NOW " + DateTime.UtcNow + "   " + StartTime + "  " + ExpirationTime + "  " + Text;
		}
	}

	/// <summary>
	/// Shows the head of the queue; each OK dequeues it, marks it read and calls back here until
	/// the queue is empty, then the level loads.
	/// </summary>
	void ShowMessages()
	{
		if (MessagesToDisplay != null && MessagesToDisplay.Count > 0)
		{
			var butts = new _GUI._Daikon.Popup.UIDialog.OnButtonClick[] { delegate() { MessageOK(); } };
			_GUI._Daikon.Popup.UIPopup.instance.ShowCustom(_GUI._Daikon.Popup.UIDialog.DialogType.OK, butts,  MessagesToDisplay.Peek().Text, false);
		}
		else
			LoadMainFinal();
	}

	void MessageOK()
	{
		UpdateMessage msg = MessagesToDisplay.Dequeue();
		if (msg.ForceOffline)
		{
			PlayerAccount.ShowPopupOffline = false;
		}
		PrefsKeys.MarkMessageRead(msg.ID);
		ShowMessages();
	}

	void RunDownloadFailMessage()
	{
		StartCoroutine(RunDownloadFailMessageCoroutine());
	}

	/// <summary>
	/// Waits one frame before showing the popup; its button restarts the updater, and
	/// CancelDownloading stops further downloads.
	/// </summary>
	IEnumerator RunDownloadFailMessageCoroutine()
	{
		yield return null;
		var onUpdateErrorRetry = new _GUI._Daikon.Popup.UIDialog.OnButtonClick[] { delegate() { Restart(); } };
		_GUI._Daikon.Popup.UIPopup.instance.Show(_GUI._Daikon.Popup.UIPopup.PopupType.DOWNLOAD_FAIL, onUpdateErrorRetry, false, false);
		CancelDownloading();
	}
}
