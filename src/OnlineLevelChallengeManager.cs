using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SimpleJSON;
using System.Text;


///<summary>
/// Only in use for the challenge
///</summary>
public class OnlineLevelChallengeManager : MonoBehaviour
{
    #region Singleton Members

    #endregion

    #region Singleton
    private static string LEVEL_FILE_NAME = "PlayerCreateLevel_Test";
    private static string FILE_SUB_PATH = string.Empty;
    #endregion


    #region Data Region


    public GameObject panelGO;
    public GameObject targetGO;
    public GameObject targetPlaceHolderGO;

    public GameObject goalGO;



    private static string PREFS_CURRENT_LV_ID = "prefs_LatestSavedLvID";
    private static string PREFS_LAST_TAKEN_LV_SLOT_ID = "prefs_LastTakenLvSlotID";

    private static string ID = "id";
    private static string LEVEL_GLOBAL_ID_FOR_HISTORY = "level_id";
    private static string LEVEL_NAME = "name";
    private static string LEVEL_RATE = "rating";
    private static string LEVEL_RATE_COUNT = "num_ratings";
    private static string LEVEL_MIN_CLICKS = "min_clicks";
    private static string LEVEL_CLICKS = "num_clicks";
    private static string LEVEL_CREATE_DATE = "created_at";
    private static string LEVEL_UPDATE_DATE = "updated_at";
    private static string PLAYER_ID = "player_id";
    private static string PLAYER_NAME = "player_name";

    private static string WIND_ROT = "wind_rotation";
    private static string WIND_FORCE = "wind_force";

    private static string ITEMS = "items";

    private static string SHAPE_SHIFTER_POS = "shapeshifter_position";
    private static string SHAPE_SHIFTER_NAMES = "shapeshifter_shapes";

    private static string GOAL_POS = "goal_position";
    private static string GOAL_ROT = "goal_rotation";
    private static string GOAL_SCALE = "goal_scale";

    private static string PREFAB_NAME = "prefab_name";
    private static string POS = "position";
    private static string ROT = "rotation";
    private static string SCALE = "scale";
    private static string SIZE = "size";
    private static string LOCAL_POSITIONES = "local_position";

    private static Dictionary<string, LevelItem> _levelItemDict = new Dictionary<string, LevelItem>();
    private static Dictionary<string, LevelShape> _levelShapeDict = new Dictionary<string, LevelShape>();

    private static LevelShapeshifterHolder shapeshifterPlaceHolder = null;
    private static List<LevelItemInstantiation> createdItems = new List<LevelItemInstantiation>();
    private static List<GameObject> allObjects = new List<GameObject>();



    public static Dictionary<int, string> levelNameCollection = new Dictionary<int, string>();

    private static bool SETTING_HAS_NOTIFICATION_BEFORE_START = false;

    public static Dictionary<int, JSONNode> levelDataDict = new Dictionary<int, JSONNode>();
    public static List<int> levelDataIDs = new List<int>();

    private static List<int> skipedLevelDataIDs = new List<int>();

    private static bool noMoreOnlineLevel = false;
    private static bool noMoreOnlineLevelNoticeDone = false;
    private static bool isPLaying = false;
    private static bool isSubmittingRatting = false;

    private static bool isOverLimitNotificationShowing = false;

    private static bool goNextLevel = true;
    private static bool isPlayingPreLevel = false;

    private static bool canSearchLevelOnline = true;

    private static JSONNode levelData;
    private static JSONNode preLevelData;
    private static int preLvGlobalID = 0;

    #region Static Members
    public static LevelItemInstantiation onSelectedItem { get; private set; }
    public static GameObject onSelectedGO { get; private set; }
    public static GameObject onMovingGO { get; private set; }

    public static Dictionary<string, LevelItem> levelItemDict
    {
        get
        {
            return _levelItemDict;
        }
    }

    public static Dictionary<string, LevelShape> levelShapeDict
    {
        get
        {
            return _levelShapeDict;
        }
    }

    public static GameObject staticPanelGO;

    public static GameObject uiRootGO;

    public static float currentLvRatting { get; private set; }
    public static int currentLvRattingCount { get; private set; }
    public static string currentLvName { get; private set; }
    public static string currentLvAuthor { get; private set; }
    public static int currentLvGlobalID { get; private set; }

    public static Quaternion currentLvWindDirection { get; private set; }
    public static float currentLvWindForce { get; private set; }
    public static int minimumTaps { get; private set; }

    public static int tapCount { get; private set; }

    /// <summary>
    /// This is stored in PlayerPrefs under PREFS_CURRENT_LV_ID and reads 0 when nothing has been
    /// saved.
    /// </summary>
    public static int currentLvLocalID
    {
        get
        {
            return PlayerPrefs.GetInt(PREFS_CURRENT_LV_ID, 0);
        }
        private set
        {
            PlayerPrefs.SetInt(PREFS_CURRENT_LV_ID, value);
        }
    }

    /// <summary>
    /// Before Init has built the holder, this logs an error and returns a new empty list instead of
    /// null.
    /// </summary>
    public static List<LevelShape> selectedShapes
    {
        get
        {
            if (shapeshifterPlaceHolder == null)
            {
                Debug.LogError("LevelEditorManager::selectedShapesName() >> List hasn't been build. You can only get this list after LevelEditorManager::Init() done.");
                return new List<LevelShape>();
            }
            else
            {
                return shapeshifterPlaceHolder.selectedlevelShapes;
            }
        }
    }

    #endregion
    #endregion

    #region Other Region
    private static bool hasStart = false;

    private static OnlineLevelChallengeManager instance = null;

    #endregion

    private Vector3 touchStartPos;
    private Vector3 touchPlayerStartPos;
    private bool isDragStart;
    private bool isTouchStart;

    private Vector2 viewFieldMin;
    private Vector2 viewFieldMax;

    private static string APP_PATH;
    private static string FULL_PATH;

    private static int levelGlobalID;

    private static DateTime levelCreateDate;
    private static DateTime levelUpdateDate;

    #region Public Members

    #endregion




    #region Monobehaviour
    /// <summary>
    /// instance must be set before Init and before any coroutine in BuildLevel or OnPass starts on
    /// it.
    /// </summary>
    void Awake()
    {
        instance = this;

        APP_PATH = Application.persistentDataPath + "/";
        FULL_PATH = APP_PATH + FILE_SUB_PATH;

        staticPanelGO = panelGO;

        uiRootGO = FindObjectOfType<UIRoot>().gameObject;

        Init();
    }

    // Use this for initialization
    IEnumerator Start()
    {
        GameStateManger.ChangeStateTo(GameStateManger.GameState.OnlineLevelChallengeMode);

        // Server requests use MyInfo.myId and ServerManager, so nothing is fetched until both have
        // finished initialising.
        while (!MyInfo.hasInitDone || !ServerManager.isInit)
        {
            yield return null;

        }

        if (targetGO.activeSelf)
        {
            targetGO.SetActive(false);
        }

        // Searching is turned off before the first request so Update cannot start a second one.
        // OnGetLevelsSuccess turns it back on.
        canSearchLevelOnline = false;

        if (ServerManager.count > 1)
        {
            ServerManager.CheckUserID();
        }

        SearchLevel();

        hasStart = true;
    }


    void OnDestroy()
    {
        Reset();
    }

    void Update()
    {
        if (isOverLimitNotificationShowing
            || hasStart == false)
        {
            return;
        }

        // A tap counts only on mouse release while the gameplay physics allow transforming. This
        // count is posted with the rating as the number of clicks.
        if (Input.GetMouseButtonUp(0))
        {
            if (GamePlayPhysics.instance != null
                && GamePlayPhysics.instance.isTransformable == true)
            {
                tapCount++;
            }
        }


        // This refills the cache before it runs dry. Three or fewer queued levels trigger one
        // request, and canSearchLevelOnline stays false until that request succeeds, so only one
        // search is in flight at a time.
        if (levelDataDict.Count <= 3 && canSearchLevelOnline == true && noMoreOnlineLevel == false)
        {
            canSearchLevelOnline = false;
            SearchLevel();
        }

        // goNextLevel is the single gate for loading. It is cleared here and set again only by
        // OnSkip, FinishSubmitRattingAfterExitPlaying or the end of a replayed previous level, so
        // a level is loaded once per pass or skip. A load also waits while any modal UI is up.
        if (goNextLevel == true
            && levelDataDict.Count >= 1
            && !UIWaitingMask.isActivated
            && !UIMessageBoxController.isActivated
            && !UIInputBox.isActivated)
        {
            bool maxValidation = MaxOnlineGameLimitValidation();

            if (maxValidation == false)
            {
                //Avoid player to view levelsmode and play all levels that were downloaded.
                UIMessageBoxController.ShowNotification(new EventDelegate(SceneLoader.LoadMainmenuScene),
                                                        LocalizeHelper.Localize("Only {0} online levels can be played per day in the Lite version.", 5),
                                                        string.Empty);

                PlayerPrefs.SetInt("ForceToCenterOnEditorIconKey", 1);

                // This flag makes every later Update return at once, so after the limit notice
                // nothing else is loaded or counted.
                isOverLimitNotificationShowing = true;
                return;
            }


            goNextLevel = false;
            LoadNextOnlineLevel();
            
        }

        // The all-cleared notice needs an empty cache, no more pages on the server and no pending
        // load. noMoreOnlineLevelNoticeDone keeps it to a single showing.
        if (levelDataDict.Count == 0
            && noMoreOnlineLevel == true
            && noMoreOnlineLevelNoticeDone == false
            && goNextLevel == true)
        {
            noMoreOnlineLevelNoticeDone = true;
            string notice = "Awesome! You have cleared all online levels, why don't you make some of your own in Level Editor?";

            UIMessageBoxController.ShowNotification(new EventDelegate(SceneLoader.LoadMainmenuScene),
                                                    LocalizeHelper.Localize(notice),
                                                    string.Empty);
            PlayerPrefs.SetInt("ForceToCenterOnEditorIconKey", 1);

            return;
        }
    }
    #endregion

    public static void SearchLevel()
    {
        int myID = MyInfo.myId;
        // The is_paid parameter is 0 only when the version enum value is 0, and 1 for every other
        // version.
        int lite_or_full = ((int) GameManager.version) == 0 ? 0 : 1;
        int db_version = LevelEditorDatabase.databaseVersion;

        UIWaitingMask.Show();

        ServerManager.Get(string.Format("levels?player_id={0}&is_paid={1}&version={2}&sort=rating", myID, lite_or_full, db_version),
                          value => { OnGetLevelsSuccess(value); },
                          error => { OnGetLevelsFailed(error); });
    }

    private static void OnGetLevelsFailed(string error)
    {
        UIWaitingMask.ManuallyHide();

        canSearchLevelOnline = false;

        string notificationStr = "Internet connection is required to play online levels.";
        System.Func<UIWaitingMask, bool> predicate = x => !UIWaitingMask.isActivated;

        // If an instance exists, the notice waits until the waiting mask has closed. Without one
        // it is shown at once.
        if(instance != null)
        {
            instance.StartCoroutine(UIMessageBoxController.ShowNotificationAfterPredicateIsTrue<UIWaitingMask>(
                predicate,
                null,
                new EventDelegate(SceneLoader.LoadMainmenuScene),
                LocalizeHelper.Localize(notificationStr),
                string.Empty));
        }
        else
        {
            UIMessageBoxController.ShowNotification(new EventDelegate(SceneLoader.LoadMainmenuScene),
                                                    LocalizeHelper.Localize(notificationStr),
                                                    string.Empty);
        }
    }

    /// <summary>
    /// A page of fewer than 10 records is taken to mean the server has nothing more. From then on
    /// Update stops searching and, once the cache empties, shows the all-cleared notice.
    /// </summary>
    private static void OnGetLevelsSuccess(JSONNode data)
    {
    	if(data.Count < 10) {
    		noMoreOnlineLevel = true;
    	}

        for (int i = 0; i < data.Count; i++)
        {
            JSONNode levelRecord = data[i];
            int levelGlobalID = levelRecord[ID].AsInt;

            // An id of 0 is never stored, because 0 is also the "no current level" value of
            // currentLvGlobalID.
            if (levelGlobalID == 0)
            {
                Debug.LogError("::OnGetLevelsSuccess() >> Receive a online level with id 0.");
                continue;
            }

            // levelDataDict and levelDataIDs must hold the same ids. Duplicates from overlapping
            // pages are dropped from both, so the same level is never queued twice.
            if (levelDataDict.ContainsKey(levelGlobalID) == false)
            { //add only if it hasn't appeared.
                levelDataDict.Add(levelGlobalID, levelRecord);
                levelDataIDs.Add(levelGlobalID);
            }
        }

        UIWaitingMask.ManuallyHide();

        // Searching is re-enabled only on success. After a failure it stays off, so Update never
        // retries on its own and the player is sent to the main menu instead.
        canSearchLevelOnline = true;
    }

    private static void LoadNextOnlineLevel()
    {
        currentLvGlobalID = 0;
        currentLvName = string.Empty;
        minimumTaps = 0;
        currentLvRatting = 0;

        // The first queued id is played, and its order is the arrival order of the server's
        // rating-sorted pages. The id is not removed here but in OnPass or OnSkip, so it stays at
        // the front until the level is passed or skipped.
        currentLvGlobalID = levelDataIDs[0];
        JSONNode levelRecord = levelDataDict[currentLvGlobalID];

        DoLoadFromJSON(levelRecord, null, null);

        //setting level name, creator id and creator name.
        currentLvName = (string)levelRecord[LEVEL_NAME];

        int levelCreatorID = levelRecord[PLAYER_ID].AsInt;
        GetCurrentLvAuthor(levelCreatorID);

        //setting min taps count
        string minTapsCount = (string)levelRecord[LEVEL_MIN_CLICKS];

        // A missing minimum leaves minimumTaps at 0. A present but non-numeric value makes
        // int.Parse throw.
        if (string.IsNullOrEmpty(minTapsCount) == false)
        {
            minimumTaps = int.Parse(minTapsCount);
        }

        //setting rate
        string lvRate1 = (string)levelRecord[LEVEL_RATE];

        if (string.IsNullOrEmpty(lvRate1) == false)
        {
            // Ratings are parsed with the invariant culture, so "4.5" reads the same on every
            // device locale.
            currentLvRatting = float.Parse(lvRate1, CultureInfo.InvariantCulture);
        }

        currentLvRattingCount = levelRecord[LEVEL_RATE_COUNT].AsInt;

        //start challenge
        PrepareToStartChallenge(false);
    }

    /// <summary>
    /// This replays the level last passed in this scene, and does nothing if there is none (Reset
    /// leaves an empty object). isPlayingPreLevel makes OnPass skip the rating panel, queue removal
    /// and the daily count. ExitPlayingCoroutine restores goNextLevel afterwards.
    /// </summary>
    public static void LoadPreviousLevel()
    {
        if (preLevelData == null || preLevelData.Count == 0)
        {
            return;
        }

        goNextLevel = false;
        isPlayingPreLevel = true;

        currentLvGlobalID = 0;
        currentLvName = string.Empty;
        minimumTaps = 0;
        currentLvRatting = 0;

        JSONNode levelRecord = preLevelData;
        currentLvGlobalID = preLvGlobalID;

        DoLoadFromJSON(levelRecord, null, null);

        //setting level name.
        currentLvName = (string)levelRecord[LEVEL_NAME];

        //setting min taps count
        string minTapsCount = (string)levelRecord[LEVEL_MIN_CLICKS];

        if (string.IsNullOrEmpty(minTapsCount) == false)
        {
            minimumTaps = int.Parse(minTapsCount);
        }

        //setting rate
        string lvRate1 = (string)levelRecord[LEVEL_RATE];

        if (string.IsNullOrEmpty(lvRate1) == false)
        {
            currentLvRatting = float.Parse(lvRate1, CultureInfo.InvariantCulture);
        }

        //start challenge
        PrepareToStartChallenge(false);

        GameAnalyticsManager.ReplayLastOnlineLevel(currentLvRatting, levelRecord[LEVEL_RATE_COUNT].AsInt, minimumTaps);
    }

    #region Init
    private void Init()
    {
        //Generate items dictionary
        _levelItemDict = LevelEditorDatabase.GetLevelItemDict();

        //build shapeshifter holder

        shapeshifterPlaceHolder = new LevelShapeshifterHolder(targetGO, targetPlaceHolderGO);

        foreach (GameObject smallGO in shapeshifterPlaceHolder.allShapeGoDict.Values)
        {
            string smallGOName = smallGO.name;
            LevelShape ls = new LevelShape(smallGO);

            // Shapes are keyed by GameObject name. If two shapes share a name, only the first is
            // kept, and BuildShapeShifter resolves names from the level data through this
            // dictionary.
            if (_levelShapeDict.ContainsKey(smallGOName) == false)
            {
                _levelShapeDict.Add(smallGOName, ls);
            }
        }

        //init with empty level
        levelData = JSON.Parse("{}");

        BuildLevel();
        BuildShapeShifter();

        RegisterEvents();
    }
    #endregion

	#region Play Level
    public static void PrepareToStartChallenge(bool doNotify = true)
    {
        tapCount = 0;

        StartChallenge();
    }

    private static void StartChallenge()
    {
        tapCount = 0;

        Play();
    }

    private static IEnumerator PlayCoroutine(float countDown)
    {
        yield return new WaitForSeconds(countDown);

        Play();
    }
    #endregion

    /// <summary>
    /// These fields are static and outlive the scene, so everything is cleared here when this
    /// object is destroyed. Otherwise the next visit would start with stale queues and flags.
    /// </summary>
    private void Reset()
    {
        UnsubscribeEvents();

        // The strings are converted to JSONNode objects with a Count of 0, so LoadPreviousLevel
        // returns early until a level has been passed.
        levelData = "{}";
        preLevelData = "{}";
        preLvGlobalID = 0;

        _levelItemDict.Clear();
        _levelShapeDict.Clear();
        createdItems.Clear();
        allObjects.Clear();
        levelNameCollection.Clear();

        shapeshifterPlaceHolder = null;

        staticPanelGO = null;
        uiRootGO = null;

        onSelectedItem = null;
        onSelectedGO = null;
        onMovingGO = null;

        //Reset
        levelDataDict.Clear();
        levelDataIDs.Clear();
        skipedLevelDataIDs.Clear();

        tapCount = 0;

        goNextLevel = true;
        isSubmittingRatting = false;
        isPlayingPreLevel = false;
        canSearchLevelOnline = true;
      
        noMoreOnlineLevel = false;
        noMoreOnlineLevelNoticeDone = false;
        isPLaying = false;

        //LevelName
        currentLvRatting = 0;
        currentLvName = string.Empty;
        currentLvGlobalID = 0;

        currentLvWindDirection = Quaternion.identity;
        currentLvWindForce = 0;
        minimumTaps = 0;
        tapCount = 0;

        isOverLimitNotificationShowing = false;
        hasStart = false;
    }

    #region Load And Save
    /// <summary>
    /// An empty record loads nothing. The old level stays on screen and neither callback runs.
    /// </summary>
    private static void DoLoadFromJSON(JSONNode data, EventDelegate onLoadSuccessful, EventDelegate onLoadFailed)
    {

        levelData = null;
        levelData = data;

        if (levelData.Count > 0)
        {
            EraseDataBeforeLoad();
            BuildLevel();
            BuildShapeShifter();

            if (onLoadSuccessful != null)
            {
                onLoadSuccessful.Execute();
            }
            if (onLoadFailed != null)
            {
                onLoadFailed.Execute();
            }
        }
    }

    /// <summary>
    /// Only objects created through InstantiateLevelItem are destroyed. The goal and shapeshifter
    /// are reused and repositioned by the next build.
    /// </summary>
    private static void EraseDataBeforeLoad()
    {
        int createdItemsCount = createdItems.Count;

        for (int i = 0; i < createdItemsCount; i++)
        {
            Destroy(createdItems[i].obj);
        }

        createdItems.Clear();
        shapeshifterPlaceHolder.ClearSelectedShapes();
    }

    private static void BuildShapeShifter()
    {
        Vector3 shapeShifterPos = StringHelper.BuildVector3((string)levelData[SHAPE_SHIFTER_POS]);
        shapeshifterPlaceHolder.SetLocalPosition(shapeShifterPos);

        string shapeNameConcatenateString = (string)levelData[SHAPE_SHIFTER_NAMES];
        string[] shapeNameArray = StringHelper.GetStringArrayBy(shapeNameConcatenateString, ",");

        int shapesCount = 0;

        if (shapeNameArray != null)
        {
            shapesCount = shapeNameArray.Length;
        }

        for (int i = 0; i < shapesCount; i++)
        {
            string smallGOName = shapeNameArray[i];

            // Shape names with no matching shape are skipped without an error.
            if (_levelShapeDict.ContainsKey(smallGOName))
            {
                shapeshifterPlaceHolder.AddSelectedShapes(_levelShapeDict[smallGOName]);
            }
        }

        shapeshifterPlaceHolder.SetShapeList();
    }

    /// <summary>
    /// This relies on instance, so it may only run after Awake has set it. An empty levelData
    /// returns before any of the fields below are read.
    /// </summary>
    private static void BuildLevel()
    {
        int recordsCount = levelData.Count;

        if (recordsCount == 0)
        {
            return;
        }


        //about this level.
        levelGlobalID = levelData[ID].AsInt;

        // Dates must match this format exactly after cleaning, for example "2000-01-31 23:05:09".
        // A missing date becomes DateTime.MinValue.
        string dateTimeFormatter  = "yyyy-MM-dd HH:mm:ss";
        
        string createDateStr = (string)levelData[LEVEL_CREATE_DATE];
        
        if (string.IsNullOrEmpty(createDateStr) == false)
        {
            createDateStr = StringHelper.CleanString(createDateStr);
            
            levelCreateDate = DateTime.ParseExact(createDateStr, dateTimeFormatter, CultureInfo.InvariantCulture);
        }
        else
        {
            levelCreateDate = DateTime.MinValue;
        }
        
        string updateDateStr = (string)levelData[LEVEL_UPDATE_DATE];
        
        if (string.IsNullOrEmpty(updateDateStr) == false)
        {
            updateDateStr = StringHelper.CleanString(updateDateStr);
            
            levelUpdateDate = DateTime.ParseExact(updateDateStr, dateTimeFormatter, CultureInfo.InvariantCulture);
        }
        else
        {
            levelUpdateDate = DateTime.MinValue;
        }

        //startPos
        Vector3 startPos = Vector3.zero;

        //startRot
        Quaternion startRot = Quaternion.identity;
	 
		//startScale
        Vector3 startScale = Vector3.one;

        //wind
        float newWindForce = float.Parse((string)levelData[WIND_FORCE], CultureInfo.InvariantCulture);
        instance.StartCoroutine(UIWindSettingOnlineMode.SetWindForceStatic(newWindForce));
        currentLvWindForce = newWindForce;

        Quaternion newWindRotation = StringHelper.BuildQuaternion((string)levelData[WIND_ROT]);
        instance.StartCoroutine(UIWindSettingOnlineMode.SetRotation(newWindRotation));
        currentLvWindDirection = newWindRotation;

        //goal
        Vector3 goalPos = StringHelper.BuildVector3((string)levelData[GOAL_POS]);
        Quaternion goalRot = StringHelper.BuildQuaternion((string)levelData[GOAL_ROT]);
        Vector3 goalScale = StringHelper.BuildVector3((string)levelData[GOAL_SCALE]);

        instance.goalGO.transform.localPosition = goalPos;
        instance.goalGO.transform.localRotation = goalRot;
        instance.goalGO.transform.localScale = goalScale;

        int itemRecordsCount = levelData[ITEMS].Count;

        for (int i = 0; i < itemRecordsCount; i++)
        {
            string prefabName = (string)levelData[ITEMS][i][PREFAB_NAME];

            //if levelItems has no corresponding key, skip.
            if (_levelItemDict.ContainsKey(prefabName) == false)
            {
                Debug.LogError("LevelEditorManager::BuildLevel() >> Can't find prefab: " + prefabName + " in prefab dict _levelItemDict. Maybe the name has been changed in Unity project. This entry will be removed from player-created-level data file after next save.");
            }
            else
            {
                //1.instantiate

                Vector3 pos = StringHelper.BuildVector3((string)levelData[ITEMS][i][POS]);
                Vector3 scale = StringHelper.BuildVector3((string)levelData[ITEMS][i][SCALE]);
                // Items are created unrotated, and the stored rotation string is applied
                // afterwards through SetLocalRot.
                Quaternion rot = Quaternion.identity;

                LevelItemInstantiation lii = InstantiateLevelItem(_levelItemDict[prefabName], pos, rot, scale);

                //2.restore information.
                string rotationString = (string)levelData[ITEMS][i][ROT];

                if (lii != null && string.IsNullOrEmpty(rotationString) == false)
                {
                    bool success = lii.SetLocalRot(rotationString);
                    
                    if (success == false)
                    {
                        Debug.LogError("OnlineLevelhcallengeManager::BuildLevel() >> Get record about local rotations but can't set it on instanticated item.");
                    }
                }

                string sizeString = (string)levelData[ITEMS][i][SIZE];

                // "0.00|0.00" is treated like a missing size, so the instantiated prefab keeps its
                // own size.
                if (lii != null && string.IsNullOrEmpty(sizeString) == false && sizeString != "0.00|0.00")
                {
                    bool success = lii.SetSize(sizeString);

                    if (success == false)
                    {
                        Debug.LogError("OnlineLevelhcallengeManager::BuildLevel() >> Get record about widget size but can't set it on instanticated item.");
                    }
                }

                string childPositions = (string)levelData[ITEMS][i][LOCAL_POSITIONES];

                if (lii != null && string.IsNullOrEmpty(childPositions) == false)
                {
                    bool success = lii.SetLocalPositiones(childPositions);

                    if (success == false)
                    {
                        Debug.LogError("OnlineLevelhcallengeManager::BuildLevel() >> Get record about child objects' local positions but can't set it on instanticated item.");
                    }
                }
            }
        }
    }
    #endregion


    #region Operations on Items
    #region Instantiate
    public static LevelItemInstantiation InstantiateLevelItem(LevelItem item)
    {
        return InstantiateLevelItem(item, Vector3.zero, item.prefab.transform.localRotation, item.prefab.transform.localScale);
    }

    public static LevelItemInstantiation InstantiateLevelItem(LevelItem item, Vector3 pos)
    {
        return InstantiateLevelItem(item, pos, item.prefab.transform.localRotation, item.prefab.transform.localScale);
    }

    public static LevelItemInstantiation InstantiateLevelItem(LevelItem item, Vector3 pos, Quaternion rot)
    {
        return InstantiateLevelItem(item, pos, rot, item.prefab.transform.localScale);
    }

    public static LevelItemInstantiation InstantiateLevelItem(LevelItem item, Vector3 pos, Quaternion rot, Vector3 scale)
    {
        GameObject obj = item.Instantiate(staticPanelGO);

        if (obj)
        {
            // Unity names clones "Name(Clone)". The suffix is cut so object names match prefab
            // names again, for example "Box(Clone)" becomes "Box".
            obj.name = obj.name.Split(new string[] { "(Clone)" }, StringSplitOptions.None)[0];
            obj.transform.localPosition = pos;
            obj.transform.localRotation = rot;
            obj.transform.localScale = scale;

            LevelItemInstantiation lii = new LevelItemInstantiation(item.prefabName, obj);

            createdItems.Add(lii);
            allObjects.Add(lii.obj);

            // Every instantiated item becomes the selected one, so after a build this is the last
            // item created.
            onSelectedItem = lii;
            onSelectedGO = lii.obj;

            return lii;
        }

        return null;
    }
    #endregion


    #endregion
    #region Play And Delegate To GamePlayPhysics
    private static RESULT Play()
    {
        isPLaying = true;

        RESULT result = shapeshifterPlaceHolder.EnterGameplayMode();

        return result;
    }

    private static void ExitPlaying()
    {
        shapeshifterPlaceHolder.QuitGameplayMode();
    }

    private static void OnPass()
    {
        // The 2 second delay lets the pass effects and rating panel appear before gameplay mode is
        // left. isPLaying stays true until then, which holds FinishSubmitRattingAfterExitPlaying
        // back.
        instance.StartCoroutine(instance.ExitPlayingCoroutine(2f));

        if (isPlayingPreLevel == true)
        {
            instance.StartCoroutine(Goal.HideEntryGlowCoroutine(1f));
        }
        else
        {
            instance.StartCoroutine(Goal.HideEntryGlowCoroutine(0.5f));

            instance.StartCoroutine(UIRatingPanel.ShowRatingPanelCoroutine(0.5f));

            //Remove current level id for following checks.
            //note: 把剛玩完的關卡從兩個collection移除。這樣下次就不會玩到了。

            if (levelDataDict.ContainsKey(currentLvGlobalID))
            {
                levelDataDict.Remove(currentLvGlobalID);
            }
            if (levelDataIDs.Contains(currentLvGlobalID))
            {
                levelDataIDs.Remove(currentLvGlobalID);
            }

            // The copy is taken through ToString and Parse, so preLevelData is a separately parsed
            // tree. Later changes to levelData do not affect the replay. preLvGlobalID comes from
            // the id BuildLevel read.
            preLevelData = JSON.Parse(levelData.ToString());
            preLvGlobalID = levelGlobalID;

            AddOneDailyOnlineGameCount();
            AddOnlineLevelPassSum();

            GameAnalyticsManager.PlayOnlineLevel(levelData[LEVEL_RATE].AsFloat, levelData[LEVEL_MIN_CLICKS].AsInt);
        }
    }

    public static void OnSkip()
    {
            JSONClass newSkipRecord = new JSONClass();
            newSkipRecord[PLAYER_ID] = MyInfo.myId.ToString();
            newSkipRecord[LEVEL_GLOBAL_ID_FOR_HISTORY] = currentLvGlobalID.ToString();

            if(levelDataDict.ContainsKey(currentLvGlobalID))
            {
                levelDataDict.Remove(currentLvGlobalID);
            }
            if (levelDataIDs.Contains(currentLvGlobalID))
            {
                levelDataIDs.Remove(currentLvGlobalID);
            }


            ServerManager.Post("skips", newSkipRecord);

            // levelData still holds the skipped level here, because the next level is loaded in a
            // later Update after goNextLevel is set.
            GameAnalyticsManager.SkipOnlineLevel(levelData[LEVEL_RATE].AsFloat, 
                                                 levelData[LEVEL_RATE_COUNT].AsInt, 
                                                 levelData[LEVEL_MIN_CLICKS].AsInt);
            
            goNextLevel = true;
    }

    private IEnumerator ExitPlayingCoroutine(float wait)
    {
        yield return new WaitForSeconds(wait);

        ExitPlaying();
        isPLaying = false;

        if (isPlayingPreLevel == true)
        {
            goNextLevel = true;
            isPlayingPreLevel = false;
        }
    }
    #endregion

    #region Events
    private static void RegisterEvents()
    {
        if(shapeshifterPlaceHolder != null)
        {
            shapeshifterPlaceHolder.SubscribeOnPassEvent(OnPass);
        }
    }

    private void UnsubscribeEvents()
    {
        if (shapeshifterPlaceHolder != null)
        {
            shapeshifterPlaceHolder.UnsubscribeOnPassEvent(OnPass);
        }
    }
    #endregion


    public static void SubmitRatting(int rate)
    {
        // This guard stops repeated taps from posting more than one history record for the same
        // level.
        if (isSubmittingRatting == true)
        {
            return;
        }

        isSubmittingRatting = true;

        var newHistoryRecord = new JSONClass();
        newHistoryRecord[PLAYER_ID] = MyInfo.myId.ToString();
        newHistoryRecord[LEVEL_GLOBAL_ID_FOR_HISTORY] = currentLvGlobalID.ToString();
        newHistoryRecord[LEVEL_RATE] = rate.ToString();
        newHistoryRecord[LEVEL_CLICKS] = tapCount.ToString();

        ServerManager.Post("history", newHistoryRecord);

        //wait for exit
        instance.StartCoroutine(instance.FinishSubmitRattingAfterExitPlaying());
    }

    /// <summary>
    /// The next level is released only after the passed level has left gameplay mode, so a quick
    /// rating cannot start a load while the old level is still playing.
    /// </summary>
    private IEnumerator FinishSubmitRattingAfterExitPlaying()
    {
        while (isPLaying == true)
        {
            yield return null;
        }

        goNextLevel = true;
        isSubmittingRatting = false;
    }

    public static void RefreshGame()
    {
        if (isPLaying == true)
        {
            ExitPlaying();
        }

        PrepareToStartChallenge(false);
    }

    public static void Stop()
    {
        if (isPLaying == true)
        {
            ExitPlaying();
        }
    }

    private static void LoadEmptyLevel()
    {
        EraseDataBeforeLoad();
        levelData = JSON.Parse("{}");
        BuildLevel();
        BuildShapeShifter();
    }

    private static void GetCurrentLvAuthor(int id)
    {
        // The author name arrives asynchronously and can still be the previous level's name for a
        // moment. A failed lookup shows "???".
        ServerManager.Get("players/" + id,
                          value => { currentLvAuthor = (string) value["name"]; },
                          error => { currentLvAuthor = "???"; });
    }

    /// <summary>
    /// Lite builds allow five passed online levels per calendar day; the stored count is
    /// incremented only in OnPass, so count here is the number the next level would be. Stored 4
    /// today gives 5 and is allowed; stored 5 gives 6 and is refused. A full version always passes.
    /// </summary>
    private static bool MaxOnlineGameLimitValidation()
    {
        if (GameManager.version == Version.FULL)
        {
            return true;
        }

        const int MAX_COUNT = 5;

        KeyValuePair<DateTime, int> pair = ReadDailyOnlineGameRecord();
        int count = pair.Value + 1;
        DateTime saveTime = pair.Key;

        // The stored date is written as a Date, so any record from an earlier day, or the MinValue
        // default, differs from today. That restarts the day at 0 and allows play.
        if (UnbiasedTime.Instance.Now().Date != saveTime)
        {
            WriteDailyOnlineGameRecord(UnbiasedTime.Instance.Now().Date, 0);
            return true;
        }

        if (count <= MAX_COUNT)
        {
            return true;
        }

        return false;
    }

    private static void AddOneDailyOnlineGameCount()
    {
        KeyValuePair<DateTime, int> pair = ReadDailyOnlineGameRecord();
        int count = pair.Value + 1;

        WriteDailyOnlineGameRecord(UnbiasedTime.Instance.Now().Date, count);
    }

    /// <summary>
    /// The stored string is "DateTime.ToBinary()|count". With no key, or fewer than two parts, this
    /// returns (MinValue, 0). An unparseable date part also becomes MinValue, so the next
    /// validation treats it as a new day.
    /// </summary>
    private static KeyValuePair<DateTime, int> ReadDailyOnlineGameRecord()
    {
        int count = 0;
        DateTime datetime = DateTime.MinValue;
        string saveString = PlayerPrefs.GetString("DailyOnlineGameKey", string.Empty);

        if (string.IsNullOrEmpty(saveString) == false)
        {
            var stringPair = StringHelper.GetStringArrayBy(saveString, "|");

            if (stringPair.Length > 1)
            {
                long dateTimeToLongNumber;
                var success = long.TryParse(stringPair[0], out dateTimeToLongNumber);

                if (success == true)
                {
                    datetime = DateTime.FromBinary(dateTimeToLongNumber);
                }
                else
                {
                    datetime = DateTime.MinValue;
                }

                count = int.Parse(stringPair[1]);
            }
        }
        return new KeyValuePair<DateTime, int>(datetime, count);
    }

    private static void WriteDailyOnlineGameRecord(DateTime date, int count)
    {
        // This must stay the exact counterpart of ReadDailyOnlineGameRecord: binary date first,
        // then '|', then the count.
        var str = date.ToBinary().ToString() + "|" + count.ToString();
        PlayerPrefs.SetString("DailyOnlineGameKey", str);
    }

    public static void DeleteDailyOnlineLevelGameCountKey()
    {
        PlayerPrefs.DeleteKey("DailyOnlineGameKey");
    }

    private static void AddOnlineLevelPassSum()
    {
        int currentSum = PlayerPrefs.GetInt("PassOnlineLevelSumKey", 0);
        PlayerPrefs.SetInt("PassOnlineLevelSumKey", currentSum + 1);
    }
}
