/*
 * Keeps one persistent instance that owns the player's progress and currencies, loads and saves
 * them through PlayerPrefs, and drives startup and scene changes. Awake makes the first instance
 * the shared runtime and prepares the level-update folders. Start optionally downloads and unpacks
 * level XML, then calls Load and opens either the interface or the game scene. Property setters
 * raise change events before storing, so listeners react to Load as well as to play. Update
 * refills energy over time, and Save writes everything back, both on demand and when the
 * application quits.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using System.Collections;
using ICSharpCode;
using System.IO;

using Prime31;

public class GlobalDataKeeper : MonoBehaviour {
	/// <summary>
	/// Shared instance set by the first Awake; later copies destroy themselves, so other code reads
	/// state through this field.
	/// </summary>
	public static GlobalDataKeeper runtime = null;
	/// <summary>
	/// Upper bound on how many levels Load builds, whatever count the XML reports.
	/// </summary>
	public const int qtyPossibleLevels = 50;
	
	public List<LevelInfo> levels;
    private string _playerName;
    protected string m_playerAvatarUrl;
	public Texture playerAvatar;
    public Dictionary<string, Texture2D> friendsAvatars;
    public List<com.daltarix.madagascar.scores.PlayerDescription> m_friends;
    private int _bananas;
	private int _gems;
	private int _energy;
	private LevelInfo _lastPlayedLevel;
	private LevelInfo _levelToPlay;
	private LevelInfo _selectedLevel;

	public int availableKeys;
	
	public List<GoalInfo> curNonCompletedGoals;

	public static int selectedIsland;

	public static bool fromLevel;
	public static bool fromRestart;
	public static bool newLevelOpened;
	
	public DateTime time_lastEnergyGain;
    /// <summary>
    /// One energy point is regained per this interval of sixty minutes.
    /// </summary>
    public TimeSpan time_energyRecharge = new TimeSpan(0, 60, 0);
	/// <summary>
	/// Stays false until Load has restored the timestamp; refreshEnergyCount and Save skip energy
	/// timing until then.
	/// </summary>
	public bool lastEnergyGainInit = false;
	
	public GameObject panel_loading;
	private GameObject _loadingPanel;
	public bool isAlertOn = true;

    #region Levels Updates
    protected string C_PLAYERAVATAR_KEY = "playerAvatarUrl";
    public string updatesLink;
    public string versionLink;
    public string updatesDirectory;
    public string updatesZipFilePath;
    #endregion

    #region ValueChanged Handlers
    public delegate void StringValueChanged(string newValue);

    public event StringValueChanged event_playerNameChanged;

    public delegate void IntValueChanged(int newValue);

    public event IntValueChanged event_bananasChanged;

    public event IntValueChanged event_gemsChanged;

    public event IntValueChanged event_energyChanged;

    public delegate void LevelInfoValueChanged(LevelInfo newValue);

    public event LevelInfoValueChanged event_lastPlayedLevelChanged;

    public event LevelInfoValueChanged event_levelToPlayChanged;

    public event LevelInfoValueChanged event_selectedLevelChanged;
    #endregion

    public Timer TimeSpendOnLevel;
    public Timer TimeSpendBetweenLvl;
    public Timer TimeSpendFirstAwakeGame;

    #region Properties
    public string playerAvatarUrl {
        get { return m_playerAvatarUrl; }
        set { m_playerAvatarUrl = value; }
    }
    public bool isSignedIn {
        get { return FB.IsLoggedIn; }
    }
	
	public string playerName {
		get {
			return _playerName;
		}
		// Each setter here raises its event with the new value before the field is assigned, so a
		// handler that reads the property still sees the old value; assigning an equal value
		// raises nothing.
		set {
			if (_playerName != value &&
				event_playerNameChanged != null) {
				event_playerNameChanged(value);
			}
			_playerName = value;
		}
	}
	
	public int bananas {
		get {
			return _bananas;
		}
		set {
			if (_bananas != value &&
				event_bananasChanged != null) {
				event_bananasChanged(value);
			}
			_bananas = value;
		}
	}
	
	public int gems {
		get {
			return _gems;
		}
		set {
			// Negative amounts are stored as zero, e.g. setting -3 gives 0.
			value = Mathf.Max(value,0);
			if (_gems != value &&
				event_gemsChanged != null) {
				event_gemsChanged(value);
			}
			_gems = value;
		}
	}
	
	public int energy {
		get {
			return _energy;
		}
		set {
			// Accepted range is -1 to 5: 7 is stored as 5, while -2 or lower is logged and leaves
			// energy unchanged.
			if (value >= -1) {
				value = Mathf.Min(value, 5);
				if (_energy != value && 
					event_energyChanged != null) {
					event_energyChanged(value);
				}
				_energy = value;
			} else {
				Debug.LogError("energy sub >= 2: " + value);
			}
		}
	}
	
	public LevelInfo lastPlayedLevel {
		get {
			return _lastPlayedLevel;
		}
		set {
			if (_lastPlayedLevel != value && 
				event_lastPlayedLevelChanged != null) {
				event_lastPlayedLevelChanged(value);
			}
			_lastPlayedLevel = value;
		}
	}
	
	public LevelInfo levelToPlay {
		get {
			return _levelToPlay;
		}
		set {
			if (_levelToPlay != value && 
				event_levelToPlayChanged != null) {
				event_levelToPlayChanged(value);
			}
			_levelToPlay = value;
		}
	}
	
	public LevelInfo selectedLevel {
		get {
			return _selectedLevel;
		}
		set {
			if (_selectedLevel != value && 
				event_selectedLevelChanged != null) {
				event_selectedLevelChanged(value);
			}
			_selectedLevel = value;
		}
	}
	
	public bool isMusicOn {
		get {
			return SoundController.MusicSwitch;
		}
		set {
			SoundController.MusicSwitch = value;
		}
	}
	
	public bool isSoundOn {
		get {
			return SoundController.SoundSwitch;
		}
		set {
			SoundController.SoundSwitch = value;
		}
	}

    #endregion

    /// <summary>
    /// Calls to this method are compiled only when the DEVELOPMENT symbol is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEVELOPMENT")]
    private void setUpDebugLinks() {
        updatesLink = "http://devbs.gameserver.example/v1/levels/levels.zip";
        versionLink = "http://devbs.gameserver.example/api/v1/levelsversion";
    }
	
	void Awake() {
		Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER","yes");

		// A second keeper, e.g. from reloading the scene that holds one, is destroyed at once so
		// runtime keeps the first and its state.
		if (runtime != null) {
			DestroyImmediate(gameObject);
			return;
		}
		
		runtime = this;
		DontDestroyOnLoad(gameObject);

        // The three Timer components are added to this persistent object, so they live as long as
        // the keeper does.
        TimeSpendOnLevel = gameObject.AddComponent("Timer") as Timer;
        TimeSpendBetweenLvl = gameObject.AddComponent("Timer") as Timer;
        TimeSpendFirstAwakeGame = gameObject.AddComponent("Timer") as Timer;

        com.daltarix.madagascar.tapjoy.TapjoyHandler.Instance.init();
        com.daltarix.madagascar.charboost.CBHandler.Instance.init();
        FacebookHandler.Instance.init();
        CommonController.Instance.init();
        this.friendsAvatars = new Dictionary<string, Texture2D>();

        this.updatesLink = "http://bs.gameserver.example/v1/levels/levels.zip";
        this.versionLink = "http://bs.gameserver.example/api/v1/levelsversion";

        this.updatesDirectory = Application.persistentDataPath + "/LevelsXml/";
        this.updatesZipFilePath = Application.persistentDataPath + "/zip/levels.zip";
        // An existing update folder is purged of everything but .xml files; files that cannot be
        // deleted are left in place.
        if (!Directory.Exists(updatesDirectory)) Directory.CreateDirectory(updatesDirectory);
        else {
            var files = Directory.GetFiles(updatesDirectory);
            foreach (var f in files) {
                if (Path.GetExtension(f) != ".xml") {
                    try {
                        File.Delete(f);
                    } catch (SystemException) {}
                }
            }
        }
        if (!Directory.Exists(Application.persistentDataPath + "/zip/"))
            Directory.CreateDirectory(Application.persistentDataPath + "/zip/");
	}
	
	IEnumerator Start () {
		// Only the preloader scene shows the loading panel and waits for the level update before
		// loading data.
		if (Application.loadedLevelName == "preloader") {
            showLoadingPanel();
            // check levels
            yield return StartCoroutine(checkLevelsUpdates());
        }
        Load ();

        // Players whose next level is 5 or higher go to the interface scene with a Chartboost
        // attempt; earlier levels jump straight into the game with that level selected.
        if (levelToPlay.num >= 5) {
            loadLevel("interface", false, true);
        } else {
			selectedLevel = levelToPlay;
            loadLevel("game", false, false);
        }
        
        Input.multiTouchEnabled = false;
	}

    #region Levels Updates
    private IEnumerator checkLevelsUpdates() {
        Debug.Log("GDK::checkLevelsUpdates()");
        Debug.Log("updates directory: " + updatesDirectory);
        
        // If the version request fails, nothing is downloaded and the stored version is kept.
        downloader = new WWW(versionLink);
        yield return downloader;
        if (!string.IsNullOrEmpty(downloader.error)) {
            Debug.Log("error downloading version");
            yield break;
        }

        // The response is parsed as a JSON object whose version field holds an integer;
        // currentVersion is only logged, and the archive below is fetched in either case.
        var avaialbeVersion = int.Parse(((Dictionary<string, object>)downloader.text.dictionaryFromJson())["version"].ToString());
        var currentVersion = PlayerPrefs.GetInt("levelsVersion", -1);
        Debug.Log(string.Format("available version: {0}; current version: {1}", avaialbeVersion, currentVersion));

        downloader = new WWW(updatesLink);
        yield return downloader;
        if (!string.IsNullOrEmpty(downloader.error)) {
            Debug.Log("error downloading updates");
        } else {
            // The archive is written to disk and unpacked, and only then is the new version number
            // stored.
            File.WriteAllBytes(updatesZipFilePath, downloader.bytes);

            unpackLevelsZip();
            
            PlayerPrefs.SetInt("levelsVersion", avaialbeVersion);
            PlayerPrefs.Save();

            currentVersion = PlayerPrefs.GetInt("levelsVersion", -1);
            Debug.Log(string.Format("available version: {0}; current version: {1}", avaialbeVersion, currentVersion));
        }
    }

    /// <summary>
    /// Shared by both requests in checkLevelsUpdates; each new WWW replaces the last.
    /// </summary>
    private WWW downloader;

    private void unpackLevelsZip() {
        using var s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(updatesZipFilePath));
        
        ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;

        var baseDirectory = Path.GetFullPath(updatesDirectory);
        // The trailing separator makes the prefix check below match only paths inside the folder,
        // not a sibling whose name starts the same way.
        if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString())) {
            baseDirectory += Path.DirectorySeparatorChar;
        }
        
        while ((theEntry = s.GetNextEntry()) != null) {
            var fileName = Path.GetFileName(theEntry.Name);
            // Entries with no file name, such as directory entries, are skipped.
            if (fileName != string.Empty) {
                // Names are normalised to Level_N: level_3.xml becomes Level_3.xml, then
                // Level3.xml, then Level_3.xml, and level12.xml also ends as Level_12.xml.
                var targetPath = Path.GetFullPath(updatesDirectory + theEntry.Name.Replace("level", "Level").Replace("_",string.Empty).Replace("Level","Level_"));
                // Any entry whose resolved path leaves the update folder is skipped.
                if (!targetPath.StartsWith(baseDirectory, StringComparison.Ordinal)) {
                    continue;
                }
                using (FileStream streamWriter = File.Create(targetPath)) {
                    int size = 2048;
                    byte[] data = new byte[2048];
                    // ZipInputStream returns 0 at the end of the current entry, so this loop
                    // copies one entry in 2048-byte chunks.
                    while (true) {
                        size = s.Read(data, 0, data.Length);
                        
                        if (size > 0) {
                            streamWriter.Write(data, 0, size);
                        } else {
                            break;
                        }
                    }
                }
            }
        }
    }
    #endregion

	#region Loading Scenes
	public void loadLevel(string levelName, bool showPanel = true, bool showChartboost = false) {
		// Chartboost is tried right away, while the scene is still loading in the coroutine.
		StartCoroutine(loadLevelWithPanel(levelName, showPanel));
		if (showChartboost) {
			com.daltarix.madagascar.charboost.CBHandler.Instance.tryShow();
		}
	}
	
	IEnumerator loadLevelWithPanel(string levelName, bool showPanel = true) {
		UICamera cam = FindObjectOfType(typeof(UICamera)) as UICamera;
		// The near clip plane is pulled to at most -30, the z offset showLoadingPanel gives the
		// panel.
		if (cam.camera.nearClipPlane > -30) {
			cam.camera.nearClipPlane = -30;
		}
		// UI touch and mouse input stay off until the async load reports done, checked once per
		// frame.
		cam.useTouch = false;
		cam.useMouse = false;
		if (showPanel) {
			showLoadingPanel();
		}
		AsyncOperation loading = Application.LoadLevelAsync(levelName);
		while (!loading.isDone) {
			yield return true;
		}
		cam.useTouch = true;
		cam.useMouse = true;
	}
	
	public void showLoadingPanel() {	
		if (WinMap.runtime != null) WinMap.runtime.touchBlock.SetActive(true);
		// Each call instantiates a new panel under the Anchor object; _loadingPanel holds only the
		// latest, which is the one hideLoadingPanel destroys.
		_loadingPanel = (GameObject)Instantiate(runtime.panel_loading);
		_loadingPanel.transform.parent = GameObject.Find("Anchor").transform;
		_loadingPanel.transform.localScale = Vector3.one;
		_loadingPanel.transform.localPosition = Vector3.zero + new Vector3(0,0,-30);
	}
	
	public void hideLoadingPanel() {
		// Also lifts the WinMap touch block set by showLoadingPanel.
		if (WinMap.runtime != null) WinMap.runtime.touchBlock.SetActive(false);
		if (_loadingPanel != null) {
			Destroy(_loadingPanel);
		}
	}
	#endregion
	
	#region Saving Data
	public void Load() {
		levels = new List<LevelInfo>();
		// The level list is rebuilt from the XML count, capped at qtyPossibleLevels.
		int lvlsCount = Common.getXMLLevelsCount();
		if (lvlsCount > qtyPossibleLevels) {
			lvlsCount = qtyPossibleLevels;
		}

        curNonCompletedGoals = new List<GoalInfo>();

        bonusControll.addFirstStartingBonus();

		int savedLevelToPlay = PlayerPrefs.GetInt("levelToPlay",1);
		int savedLastPlayedLevel = PlayerPrefs.GetInt("lastPlayedLevel",1);

		for (int i = 0; i < lvlsCount; i++) {
			LevelInfo curLevel = new LevelInfo();
			// Level numbers are 1-based while PlayerPrefs keys use the 0-based index: level 1
			// reads Level_0_stars.
			curLevel.num = i+1;

			curLevel.buyedBoosts = new List<BoostInfo>();

			curLevel.gainedStars = PlayerPrefs.GetInt("Level_"+i+"_stars",0);
			curLevel.playerHighScore = PlayerPrefs.GetInt("Level_"+i+"_playerHighscore",0);

			curLevel.scoreBoard = new List<HighscoreEntry>();
			curLevel.staticInfo = Common.getLevelInfoFromXML(curLevel.num);
			for (int j = 0; j < 10; j++) {
				HighscoreEntry entry = new HighscoreEntry();
				entry.playerName = "NPC " + (j+1);
				// Default NPC scores fall linearly from 1.5 times the third star threshold: with
				// 1000 points, row 0 gets 1500, row 4 gets 300, row 5 gets 0 and row 9 gets -1200.
				entry.score = (int) (curLevel.staticInfo.stars[2].nedeedPoints*1.5f*(1-((float)j/5)));

				// Saved names and scores, written by Save, replace the defaults when present.
				entry.playerName = PlayerPrefs.GetString("Level_"+i+"highscore_"+j+"_name",entry.playerName);
				entry.score = 	   PlayerPrefs.GetInt(   "Level_"+i+"highscore_"+j+"_score",entry.score);
				
				curLevel.scoreBoard.Add(entry);
			}
			GoalInfo goal = curLevel.staticInfo.goal;
			string completedKey = string.Format("Level_{0}_goalIsCompleted", i);
			goal.isCompleted = PlayerPrefs.GetInt(completedKey, 0)==1;
			// Every goal whose type is not None is listed here, whether or not its completion flag
			// was restored as true.
			if (goal.type != GoalInfo.Type.None) {
				curNonCompletedGoals.Add(goal);
			}
			levels.Add(curLevel);
		}

		// Saved values are level numbers, so the default 1 selects levels[0].
		lastPlayedLevel = levels[savedLastPlayedLevel-1];
		levelToPlay 	= levels[savedLevelToPlay-1];
        bananas = PlayerPrefs.GetInt("bananas");
        gems = PlayerPrefs.GetInt("gems");

        // Assigning through the properties raises the change events; energy defaults to full (5).
        energy = PlayerPrefs.GetInt("energy", 5);
        playerName = PlayerPrefs.GetString("PlayerName", "Player");
        isMusicOn = PlayerPrefsX.GetBool("isMusicOn", true);
        isSoundOn = PlayerPrefsX.GetBool("isSoundOn", true);
        isAlertOn = PlayerPrefsX.GetBool("isAlertOn", true);

        availableKeys = PlayerPrefs.GetInt("availableKeys", 0);
        m_playerAvatarUrl = PlayerPrefs.GetString(C_PLAYERAVATAR_KEY);

        var dt = PlayerPrefs.GetString("time_lastEnergyGain", string.Empty);
        // With no stored timestamp, recharge timing starts from now; lastEnergyGainInit then lets
        // Update begin refilling.
        if (dt == string.Empty) time_lastEnergyGain = System.DateTime.Now;
        else time_lastEnergyGain = DateTime.Parse(dt);
        lastEnergyGainInit = true;
	}
	
	public void addPlayerHighscore(int lvlNum, int score) {
		// lvlNum is 1-based; numbers above the level count return without saving.
		if (lvlNum > levels.Count) {
			return;
		}
		
		addPlayerHighscore(levels[lvlNum-1],score);
	}
	
	public void addPlayerHighscore(LevelInfo lvl, int score) {
		// Only a new personal best changes the board; Save runs in every case.
		if (score > lvl.playerHighScore) {
			int playerIndex = -1;
			for (int i = 0; i < lvl.scoreBoard.Count; i++) {
				// Remembers the last row carrying the player's current name.
				if (lvl.scoreBoard[i].playerName == GlobalDataKeeper.runtime.playerName) {
					playerIndex = i;
				}
			}
			for (int i = 0; i < 10; i++) {
				// The new entry goes in front of the first of the ten rows it beats.
				if (score > lvl.scoreBoard[i].score) {
					lvl.scoreBoard.Insert(i,new HighscoreEntry{playerName = playerName, score = score});
					if (playerIndex != -1) {
						// Insert shifts rows at or after i down one, so an old player row at
						// playerIndex is then at playerIndex + 1; with no old row the last entry
						// is dropped, keeping ten.
						lvl.scoreBoard.RemoveAt(playerIndex + 1);
					} else {
						lvl.scoreBoard.RemoveAt(lvl.scoreBoard.Count - 1);
					}
					break;
				}
			}
			lvl.playerHighScore = score;
		}
		Save();
	}

	void Update() {
		refreshEnergyCount();
	}
	
	private void refreshEnergyCount() {
		// No refill happens in the preloader scene or before Load has restored the timestamp.
		if (Application.loadedLevelName == "preloader" || 
			!lastEnergyGainInit) {
			return;
		}

		var timePassed = System.DateTime.Now.Subtract(time_lastEnergyGain);
		// A timestamp in the future, e.g. after the clock moves back, is reset to now.
		if (timePassed.CompareTo(TimeSpan.Zero) < 0) {
			this.time_lastEnergyGain = DateTime.Now;
			timePassed = TimeSpan.Zero;
		}
		if (energy != 5 && timePassed.TotalSeconds >= time_energyRecharge.TotalSeconds) {
            // Counts whole intervals elapsed, capped at the missing energy: with energy 2 and 150
            // minutes passed, n = 9000 / 3600 = 2, energy becomes 4 and the timestamp moves 120
            // minutes on, keeping the 30-minute remainder toward the next point.
            int n = (int)timePassed.TotalSeconds / (int)time_energyRecharge.TotalSeconds;
            n = Math.Min(5 - energy, n);
            if (n < 0) {
                n = 0;
                this.time_lastEnergyGain = System.DateTime.Now;
                return;
            }
            this.energy = this.energy + n;
            for (int i = 0; i < n; i++) {
                time_lastEnergyGain = time_lastEnergyGain.Add(this.time_energyRecharge);
            }
		}
		// At full energy the timestamp tracks now, so the next recharge counts from when energy
		// first drops.
		if (energy == 5) {
			time_lastEnergyGain = System.DateTime.Now;
		}
	}
	
	public void Save() {
		for (int i = 0; i < levels.Count; i++) {
			LevelInfo curLevel = levels[i];
				// Keys match those read in Load, using the 0-based level index.
				PlayerPrefs.SetInt("Level_"+i+"_stars",curLevel.gainedStars);
				PlayerPrefs.SetInt("Level_"+i+"_playerHighscore",curLevel.playerHighScore);
			
			for (int j = 0; j < 10; j++) {
					PlayerPrefs.SetString("Level_"+i+"highscore_"+j+"_name",curLevel.scoreBoard[j].playerName);
					PlayerPrefs.SetInt(	 "Level_"+i+"highscore_"+j+"_score",curLevel.scoreBoard[j].score);
			}
			GoalInfo goal = curLevel.staticInfo.goal;
			string completedKey = string.Format("Level_{0}_goalIsCompleted", i);
			PlayerPrefs.SetInt(completedKey, goal.isCompleted?1:0);
		}
			// Level selections are stored as 1-based numbers, matching the indexing in Load.
			PlayerPrefs.SetInt("lastPlayedLevel"	, lastPlayedLevel.num);
			PlayerPrefs.SetInt("levelToPlay"	, levelToPlay.num);
			PlayerPrefs.SetInt("bananas"		, bananas);
			PlayerPrefs.SetInt("gems"			, gems);
			PlayerPrefs.SetInt("energy"			, energy);
			PlayerPrefsX.SetBool("isMusicOn"	, isMusicOn);
			PlayerPrefsX.SetBool("isSoundOn"	, isSoundOn);
            PlayerPrefsX.SetBool("isAlertOn"    , isAlertOn);
			PlayerPrefs.SetInt("availableKeys"	, availableKeys);
            PlayerPrefs.SetString(C_PLAYERAVATAR_KEY, m_playerAvatarUrl);

		// The timestamp is stored only while energy is below full; full energy stores an empty
		// string, so Load restarts timing from now.
		if (lastEnergyGainInit) {
			if (energy != 5) {
				PlayerPrefs.SetString("time_lastEnergyGain", time_lastEnergyGain.ToString());
			} else {
				PlayerPrefs.SetString("time_lastEnergyGain", string.Empty);
			}
		}
		PlayerPrefs.Save();
	}

	void OnApplicationQuit() {
		// Quitting persists all progress through Save.
		Save();
	}
	#endregion
}
