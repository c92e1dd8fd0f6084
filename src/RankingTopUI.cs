/*
 * Runs a ranking screen in two phases. Setup starts a step machine over RankingCheckState: create
 * an ID, pick a flag, check with the server for a day change, upload user info, and fetch
 * yesterday's list. Each step either starts a UI or request whose callback advances
 * rankingCheckState and calls CheckRankingState again, or the step is skipped by incrementing the
 * state. At Done, UpdateTagInfo starts the StartSetUI coroutine, which builds the treasure tier,
 * rewards and five trial rows, then shows any pending rank reward and starts the end-time
 * countdown. The steps share checkDateChangeData, rankingData, yesterdayRankReward and two
 * PlayerPrefs values; closing is refused until Done and saves the server timestamp that the next
 * day-change calculation reads.
 */
using MovementEffects;
using Newtonsoft.Json;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class RankingTopUI : ZalvanoUIBase
{
    /// <summary>
    /// The numeric values index tags_active, tags_name and group in UpdateTagInfo, so their order
    /// must match those arrays.
    /// </summary>
    private enum RankingTag
    {
        Progress = 0,
        Ranking
    }

    /// <summary>
    /// CheckRankingState moves to the next step by incrementing this value, so the declaration
    /// order is the run order.
    /// </summary>
    public enum RankingCheckState
    {
        CreateID = 0,
        SelectFlag,
        DayChangeCheck,
        RankingRegistered,
        GetRankData,
        GetRankDataYesterday,
        Done
    }

    /// <summary>
    /// Reset to CreateID by RankingUICallback; OnClickCloseBtn does nothing until this is Done.
    /// </summary>
    private RankingTopUI.RankingCheckState rankingCheckState;
    private RankingTopUI.RankingTag rankingTag;

    private const string KEY_RANKING_READ_FIRST_Rule = "senia_ranking_read_first_rule";
    /// <summary>
    /// Holds the server timestamp string saved on close; the next day change reads it to count the
    /// days elapsed.
    /// </summary>
    private const string KEY_RANKING_TIME_OF_GET = "senia_ranking_time_of_get";
    /// <summary>
    /// Pending number of days (1 to 3) for yesterday's reward; -1 means none, and
    /// GetYesterdayRankReward writes -1 back after showing the reward.
    /// </summary>
    private const string KEY_RANKING_TREASURE_OFFSET = "senia_ranking_treasure_offset";

    /// <summary>
    /// Indexed by nowTreasure, so the reward table must list tiers in this same order and
    /// nowTreasure must stay below five.
    /// </summary>
    private readonly string[] spineSkinName = new string[] { "Platinum", "Gold", "Silver", "Bronze", "Wood" };
    private const string SPINE_ANIM_KEY_GLOW = "Glow";
    private const string SPINE_ANIM_KEY_OPEN = "Open";

    private readonly string PATH_TREASURE_TITLE = "RankingTreasure/";
    private readonly string PATH_FLAG_TITLE = "Flag/";

    private const string UI_RANKING_TRIAL_UNLOCK = "UI_RANKING_TRIAL_UNLOCK";
    private const string UI_RANKING_TRIAL_NEXT_UNLOCK = "UI_RANKING_TRIAL_NEXT_UNLOCK";
    private const string RANKING_GET_REWARD_INFO = "RANKING_GET_REWARD_INFO";
    private const string UI_RANKING_GROUP = "UI_RANKING_GROUP";
    private const string UI_RANKIING_NOW_RANK = "UI_RANKIING_NOW_RANK";

    private const int fontSize_big = 32;
    private const int fontSize_small = 30;

    /// <summary>
    /// One colour per trial group 1 to 5, read as trialColors[group - 1] in StartSetUI.
    /// </summary>
    private Color[] trialColors =
    {
        new Color(111f / 255f, 18f / 255f, 0f / 255f),
        new Color(0f / 255f, 56f / 255f, 111f / 255f),
        new Color(0f / 255f, 111f / 255f, 29f / 255f),
        new Color(111f / 255f, 88f / 255f, 0f / 255f),
        new Color(89f / 255f, 3f / 255f, 112f / 255f)
    };

    private readonly Color fontColor_big_outline = new Color(8f / 255f, 16f / 255f, 94f / 255f);
    private readonly Color fontColor_small = new Color(159f / 255f, 175f / 255f, 192f / 255f);
    private readonly Color fontColor_small_outline = new Color(10f / 255f, 34f / 255f, 85f / 255f);

    /// <summary>
    /// Seconds in a day, used as the divisor when turning the timestamp difference into a day
    /// offset.
    /// </summary>
    private const long onedaySec = 86400;

    private const string SOUNDFX_TREASURE_OPEN = "lvup_general";

    public Transform topUnitParent;
    public RankingTopUnit unit;
    public Text textGropup;
    public Text textEndTime;
    public GameObject[] tags_active;
    public Text[] tags_name;
    public GameObject[] group;

    public Text textDay;

    /// <summary>
    /// Set by GetRankingRewardData; it becomes 0 when the user is absent from the list, because
    /// FindIndex returns -1 and 1 is added.
    /// </summary>
    private int yesterdayRank = -1;
    private RankRewardData yesterdayRankReward;

    private bool isBlock = false;

    public Transform progressUnitParent;
    public RankingProgressUnit progressUnit;
    public Text textTreasureName;
    public Text textScore;
    public Text textNextTreasure;
    public Transform[] rewradsParent;
    public Text[] textRewradCounts;

    /// <summary>
    /// Index into platinumTrialRewardDataList of the tier reached, or -1 when no tier is reached;
    /// OnSpineComplete uses it to pick the reward.
    /// </summary>
    public int nowTreasure = -1;
    public Button btnOpenTreasure;
    public SkeletonGraphic skeletonGraphic;
    public Image imageTreasure;

    /// <summary>
    /// StartSetUI builds rows only while these lists are empty, so the stored rows stop the screen
    /// from building them twice.
    /// </summary>
    private List<RankingTopUnit> RankingTopUnitList = new List<RankingTopUnit>();
    private List<RankingProgressUnit> RankingProgressUnitList = new List<RankingProgressUnit>();
    private CoroutineHandle coroutineUpdateEndTime;
    private InterConectUI interConectUI;
    private List<PlatinumTrialData> platinumTrialDataList;
    private List<PlatinumTrialRewardData> platinumTrialRewardDataList;
    private CoroutineHandle coroutineStartSetUI;

    public delegate void OnCloseRankingUICallback(bool needUpdate);

    private SeniaLoginManager.RankingData rankingData;
    private SeniaLoginManager.CheckDateChangeData checkDateChangeData;

    private string RankUid;
    private readonly int retryCountMAX = 3;
    private int retryCount;
    private bool isLoadedRanking = false;
    private long nowOpenTime;
    private long lastOpenTime;
    /// <summary>
    /// Takes the stored day offset when the yesterday step runs.
    /// </summary>
    private int offsetMax = -1;

    /// <summary>
    /// True while StartSetUI is building, and OnClickTagBtn ignores clicks during that time.
    /// </summary>
    private bool isSetting;

    /// <summary>
    /// Blocks a second confirm dialog for the treasure; only the cancel branch clears it.
    /// </summary>
    private bool isClickTreasure;
    /// <summary>
    /// Set once a challenge starts a scene change, so later challenge callbacks do nothing.
    /// </summary>
    private bool isSwitch;

    /// <summary>
    /// Stops both coroutines so they no longer write to the labels and images of a disabled screen.
    /// </summary>
    private void OnDisable()
    {
        Timing.KillCoroutines(coroutineStartSetUI);
        Timing.KillCoroutines(coroutineUpdateEndTime);
    }

    /// <summary>
    /// On the first open the rules UI appears, and the check runs only after that UI's callback
    /// stores the flag; later opens go straight to CheckRankingState.
    /// </summary>
    public void Setup(RankingCheckState p_rankingCheckState)
    {
        RankUid = SeniaPlayerData.GetRankingUniqueID();
        rankingCheckState = p_rankingCheckState;
        if (PlayerPrefs.GetInt(KEY_RANKING_READ_FIRST_Rule, 0) == 0)
        {
            UIManager.instance.OpenUI<RankingFirstUI>("UI/ui_rankingFirst", delegate (RankingFirstUI ui)
            {
                ui.Setup(() =>
                {
                    PlayerPrefs.SetInt(KEY_RANKING_READ_FIRST_Rule, 1);
                    CheckRankingState();
                });
            });
        }
        else
        {
            CheckRankingState();
        }
    }

    /// <summary>
    /// isDone marks a step that has started work which will advance the state itself, or the final
    /// step; any other step increments and recurses. Example: with RankId and RankFlag both set, a
    /// call at CreateID recurses through SelectFlag to DayChangeCheck in one call.
    /// </summary>
    private void CheckRankingState()
    {
        bool isDone = false;
        switch (rankingCheckState)
        {
            //建立ID
            case RankingTopUI.RankingCheckState.CreateID:
                // The input UI reports through RankingUICallback, which restarts the machine from
                // CreateID when needUpdate is true.
                if (SeniaPlayerData.instance.RankId == string.Empty)
                {
                    OnClickOpenInputUIBtn();
                    isDone = true;
                }
                break;
            //選擇旗子
            case RankingTopUI.RankingCheckState.SelectFlag:
                if (SeniaPlayerData.instance.RankFlag == string.Empty)
                {
                    OnClckOpenChangeFlagUIBtn();
                    isDone = true;
                }
                break;
            //確認是否跨日
            case RankingTopUI.RankingCheckState.DayChangeCheck:
                // Once the data has been fetched, this step is skipped on later passes.
                if (checkDateChangeData == null)
                {
                    isDone = true;
                    GetDayChangeData();
                }
                break;
            //上傳用戶資料
            case RankingTopUI.RankingCheckState.RankingRegistered:
                isDone = true;
                RankingRegistered();
                break;
            //拿排行榜資料
            case RankingTopUI.RankingCheckState.GetRankData:
                if (rankingData == null)
                {
                    isDone = true;
                    GetRankData();
                }
                break;
            //拿昨天排行榜資料
            case RankingTopUI.RankingCheckState.GetRankDataYesterday:
                // Yesterday's list is requested only while a day offset is pending; -1 goes
                // straight to Done. The request is made with 1, not with the stored value.
                var offset = PlayerPrefs.GetInt(KEY_RANKING_TREASURE_OFFSET, -1);
                if (offset != -1)
                {
                    offsetMax = offset;
                    isDone = true;
                    GetRankDataYesterday(1);
                }
                break;
            //完畢
            case RankingTopUI.RankingCheckState.Done:
                // This is the only step that ends the recursion without further work: it closes
                // the connecting overlay if one was opened and builds the tab.
                isDone = true;
                if (null != interConectUI)
                {
                    interConectUI.OnClickCloseBtn();
                }
                UpdateTagInfo();
                break;
        }
        if (!isDone)
        {
            rankingCheckState++;
            CheckRankingState();
            return;
        }
    }

    /// <summary>
    /// Opens the connecting overlay and asks the server whether the day has changed. A failed
    /// request builds local data instead: the flag comes from PlayerPrefs "isChangeDay", which
    /// defaults to 1 (true), and the local timestamp is used. It then shows the date and, on a
    /// change, resets the day's progress and stores the day offset.
    /// </summary>
    private void GetDayChangeData()
    {
        // A connecting overlay that is already open stops a second request from starting.
        if (null != interConectUI) return;

        UIManager.instance.OpenUI<InterConectUI>("UI/ui_inter_conect", delegate (InterConectUI ui)
        {
            interConectUI = ui;
            SeniaLoginManager.instance.CheckDateChange(RankUid, delegate (bool isSuccess, SeniaLoginManager.CheckDateChangeData data)
            {
                if (!isSuccess)
                {
                    SeniaLoginManager.CheckDateChangeData dayData = new SeniaLoginManager.CheckDateChangeData();
                    dayData.isChange = Convert.ToBoolean(PlayerPrefs.GetInt("isChangeDay", 1));
                    dayData.timestamp = GGManager.GetTimeStamp(true).ToString();
                    GGManager.Log("假数据" + JsonConvert.SerializeObject(dayData));
                    checkDateChangeData = dayData;
                }
                else
                {
                    checkDateChangeData = data;
                    GGManager.Log("真数据" + JsonConvert.SerializeObject(data));
                }

                // The timestamp is a string of Unix seconds; long.Parse throws if it is not
                // numeric.
                nowOpenTime = long.Parse(checkDateChangeData.timestamp);
                // The date is formatted from the Unix epoch in UTC, so it can differ from the
                // local calendar day.
                textDay.text = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(nowOpenTime).ToString("yyyy-MM-dd");

                if (checkDateChangeData.isChange)
                {
                    SeniaPlayerData.instance.AlreadyOpenTodayTreasure = false;
                    for (int i = 0; i < SeniaPlayerData.instance.RankingScores.Length; i++)
                    {
                        SeniaPlayerData.instance.RankingScores[i] = 0;
                    }
                    // The default is the current timestamp, so a first run gives a difference of 0
                    // and the offset becomes 1.
                    var lastTime = PlayerPrefs.GetString(KEY_RANKING_TIME_OF_GET, checkDateChangeData.timestamp);
                    lastOpenTime = long.Parse(lastTime);
                    // Example: a difference of 90000 s gives 90000/86400 = 1.04, which rounds up
                    // to 2. A difference of 300000 s gives 3.47, which rounds up to 4 and is then
                    // clamped to 3.
                    int offset = Mathf.CeilToInt((nowOpenTime - lastOpenTime) / (float)onedaySec);
                    if (offset == 0)
                    {
                        offset = 1;
                    }
                    else if (offset > 3)
                    {
                        offset = 3;
                    }
                    PlayerPrefs.SetInt(KEY_RANKING_TREASURE_OFFSET, offset);
                }
                SeniaPlayerData.instance.UpdateScore();
                rankingCheckState++;
                CheckRankingState();
            });
        });
    }

    /// <summary>
    /// Sends the user's name, flag, power, score and level, then picks the next step at once
    /// without waiting for any reply.
    /// </summary>
    private void RankingRegistered()
    {
        GGManager.Log("上传用户数据");
        SeniaPlayerData pd = SeniaPlayerData.instance;
        // Violet is cast to long first and then to int.
        SeniaLoginManager.instance.UpdateUserInfo(new SeniaLoginManager.RankingUserData { userId = RankUid, name = pd.RankId, flagId = pd.RankFlag, power = pd.GetPlayerPower(), score = pd.score, cheater = pd.IsCheater, violet = (int)(long)pd.Violet, lv = pd.GetCurrentCharacterData().Level });
        // Without a day change the GetRankData step is skipped and only a pending offset is
        // retried.
        if (checkDateChangeData.isChange)
        {
            // A day change goes on through GetRankData to the yesterday step.
            rankingCheckState++;
        }
        else
        {
            rankingCheckState = RankingTopUI.RankingCheckState.GetRankDataYesterday;
        }
        CheckRankingState();
    }

    /// <summary>
    /// Counts down to 21:00 of the local current day, updating the label once per second until the
    /// coroutine is killed; after 21:00 GetCountTime returns an empty string.
    /// </summary>
    private IEnumerator<float> OnStartUpdateEndTime()
    {
        //今日21:00
        long unixTimeNowday = SeniaPlayerData.ToUnixTime(DateTime.Today.AddHours(21));
        while (true)
        {
            textEndTime.text = GetCountTime(unixTimeNowday);
            yield return Timing.WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Example: 3725 s remaining gives alltime = 1, hour = 1, second = 62 - 60 = 2 and min = 3725 %
    /// 60 = 5, which formats as "01:02:05".
    /// </summary>
    private string GetCountTime(long currentUnixTime)
    {
        long lastTime = currentUnixTime - SeniaPlayerData.GetUnixTimeNow;
        if (lastTime > 0)
        {
            int alltime = (int)lastTime / 3600;
            // Hours of 24 or more have 24 taken off, so 25 hours left shows as 01.
            int hour = alltime < 24 ? alltime : alltime - 24;
            int second = (int)lastTime / 60 - alltime * 60;
            int min = (int)lastTime % 60;
            return string.Format("{0:00}:{1:00}:{2:00}", hour, second, min);
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Makes no request (the leaderboard tab is closed): it goes on to the yesterday step.
    /// </summary>
    private void GetRankData()
    {
        GGManager.Log("RankingTopUI GetRankData");
        rankingCheckState++;
        CheckRankingState();
    }

    /// <summary>
    /// A failed request logs an error and still advances, so the flow reaches Done. When the server
    /// sends a block or no data, yesterdayRankReward keeps its old value.
    /// </summary>
    private void GetRankDataYesterday(int p_offset)
    {
        SeniaLoginManager.instance.GetRankingData(RankUid, false, p_offset, 60, delegate (bool isSuccess, SeniaLoginManager.RankingData data, SeniaLoginManager.Block block)
        {
            if (!isSuccess)
            {
                Debug.LogError("GetRankData fail.");
                rankingCheckState++;
                CheckRankingState();
                return;
            }
            if (block == null && data != null)
            {
                Debug.Log(JsonConvert.SerializeObject(data));
                // A user missing from the list gets rank 0, which gives a reward only if some
                // table row's range includes 0.
                yesterdayRankReward = GetRankingRewardData(data.list.FindIndex(x => x.userId == RankUid) + 1);
            }
            rankingCheckState++;
            CheckRankingState();
        });
    }

    /// <summary>
    /// Loads the two trial tables once and keeps them in fields. Built rows survive later runs, and
    /// the method ends by showing any pending rank reward and restarting the countdown.
    /// </summary>
    private IEnumerator<float> StartSetUI()
    {
        isSetting = true;

        int i = 0;
        if (null == platinumTrialDataList)
        {
            platinumTrialDataList = TableManager.instance.GetLoadedTable<PlatinumTrialTable>("platinumTrial").listTableData;
        }
        if (null == platinumTrialRewardDataList)
        {
            platinumTrialRewardDataList = TableManager.instance.GetLoadedTable<PlatinumTrialRewardTable>("platinumTrial_reward").listTableData;
        }
        GGManager.Log("默认进度页面");
        // The tag is set to Progress here, just before the switch, so the switch takes the
        // Progress branch.
        rankingTag = RankingTopUI.RankingTag.Progress;

        switch (rankingTag)
        {
            case RankingTopUI.RankingTag.Progress:
                #region 進度

                // The rows are built only on the first run; later runs leave the treasure and rows
                // as they are.
                if (RankingProgressUnitList.Count == 0)
                {
                    nowTreasure = GetTreasureLevel(SeniaPlayerData.instance.score);
                    bool isOpened = SeniaPlayerData.instance.AlreadyOpenTodayTreasure;

                    if (nowTreasure != -1)
                    {
                        // The skin is chosen from the tier index before Initialize(true) below.
                        skeletonGraphic.initialSkinName = spineSkinName[nowTreasure];
                        PlatinumTrialRewardData platinumTrialRewardData = platinumTrialRewardDataList[nowTreasure];

                        LoadTreasureIcon(platinumTrialRewardData, Color.white);
                        LoadRewards(platinumTrialRewardData);

                        SetpTreasureBtnActive(!isOpened);

                        // Tier 0 is the top tier because the table is ordered highest points
                        // first, so it has no next tier; any other tier shows the points of the
                        // tier above it (index - 1).
                        if (nowTreasure != 0)
                        {
                            textNextTreasure.text = string.Format(LocalizationManager.instance.GetString(UI_RANKING_TRIAL_NEXT_UNLOCK), platinumTrialRewardDataList[nowTreasure - 1].point);
                        }
                    }
                    else
                    {
                        // With no tier reached, the lowest tier, the last row, is shown at 0.8
                        // alpha as the goal.
                        textTreasureName.text = LocalizationManager.instance.GetString(UI_RANKING_TRIAL_UNLOCK);
                        LoadTreasureIcon(platinumTrialRewardDataList[platinumTrialRewardDataList.Count - 1], new Color(1f, 1f, 1f, 0.8f));
                        textNextTreasure.text = string.Format(LocalizationManager.instance.GetString(UI_RANKING_TRIAL_NEXT_UNLOCK), platinumTrialRewardDataList[platinumTrialRewardDataList.Count - 1].point);
                        SetpTreasureBtnActive(false);
                    }

                    skeletonGraphic.Initialize(true);
                    // An unopened treasure waits for an animation to complete through
                    // OnSpineComplete, which then unsubscribes itself; an opened treasure just
                    // loops Glow.
                    if (!isOpened)
                    {
                        skeletonGraphic.AnimationState.Complete += OnSpineComplete;
                    }
                    else
                    {
                        skeletonGraphic.AnimationState.SetAnimation(0, SPINE_ANIM_KEY_GLOW, true);
                    }

                    // One row is built per trial group 1 to 5, with the group's score from
                    // RankingScores[i - 1] and one row per frame.
                    for (i = 1; i < 6; i++)
                    {
                        // The lambda captures i, but FindAll runs at once, so each row gets the
                        // value i has at that moment.
                        var data = platinumTrialDataList.FindAll(x => x.trialGroupId == i).ToArray();
                        RankingProgressUnit unit = Instantiate(progressUnit);
                        unit.transform.SetParent(progressUnitParent, false);
                        unit.gameObject.SetActive(true);
                        unit.Setup(data, SeniaPlayerData.instance.RankingScores[i - 1], trialColors[i - 1], RankingChallengeCallback);
                        RankingProgressUnitList.Add(unit);
                        yield return Timing.WaitForOneFrame;
                    }
                }
                #endregion 進度
                break;

            case RankingTopUI.RankingTag.Ranking:
                if (isBlock) break;
                #region 排行榜
                if (rankingData == null)
                {
                    if (!isLoadedRanking)
                    {
                        UIManager.instance.OpenUI<InterConectUI>("UI/ui_inter_conect", delegate (InterConectUI ui)
                        {
                            interConectUI = ui;
                            rankingCheckState = RankingTopUI.RankingCheckState.GetRankData;
                            CheckRankingState();
                        });
                        yield break;
                    }
                    break;
                }
                Dictionary<string, FlagData> flagTable;
                flagTable = TableManager.instance.GetLoadedTable<FlagTable>("flag").dicTableData;

                List<SeniaLoginManager.RankingUserData> groupList = rankingData.list;
                if (groupList != null && RankingTopUnitList.Count <= 0)
                {
                    // Pacing: each row waits one frame, and every tenth row (i = 0, 10, 20, ...)
                    // first waits half a second. Example: 60 rows give 6 half-second pauses, 3 s,
                    // plus 60 frames.
                    for (i = 0; i < groupList.Count; i++)
                    {
                        if (i % 10 == 0)
                        {
                            yield return Timing.WaitForSeconds(0.5f);
                        }
                        yield return Timing.WaitForOneFrame;
                        var rankingUserData = groupList[i];
                        FlagData flagData = null;
                        // A null or unknown flagId falls back to key "0", so the flag table must
                        // contain "0".
                        if (rankingUserData.flagId == null)
                        {
                            flagData = flagTable["0"];
                        }
                        else if (!flagTable.TryGetValue(rankingUserData.flagId, out flagData))
                        {
                            flagData = flagTable["0"];
                        }
                        RankingTopUnit rankingTopUnit = Instantiate(unit);
                        rankingTopUnit.transform.SetParent(topUnitParent, false);
                        rankingTopUnit.gameObject.SetActive(true);
                        rankingTopUnit.Setup(i + 1, groupList[i], PATH_FLAG_TITLE + flagData.icon);


                        RankingTopUnitList.Add(rankingTopUnit);
                    }
                    textGropup.text = string.Format(LocalizationManager.instance.GetString(UI_RANKING_GROUP, true), rankingData.rankGroup);
                    // nowRank is 0 when the user is not in the group list.
                    var nowRank = groupList.FindIndex(x => x.userId == RankUid) + 1;
                    var result = textGropup.text + " " + LocalizationManager.instance.GetString(UI_RANKIING_NOW_RANK) + nowRank;
                    textGropup.text = result;
                }
                #endregion 排行榜                
                break;
        }

        yield return Timing.WaitForOneFrame;

        // Shows yesterday's rank reward popup if one is pending.
        GetYesterdayRankReward();

        // The old countdown is killed before a new one starts, so only one countdown updates the
        // label.
        Timing.KillCoroutines(coroutineUpdateEndTime);
        coroutineUpdateEndTime = Timing.RunCoroutine(OnStartUpdateEndTime());

        isSetting = false;

        // The tutorial starts only if yesterdayRankReward is null at this point;
        // GetYesterdayRankReward clears it only inside its UI-open callback.
        if (rankingTag == RankingTopUI.RankingTag.Progress && yesterdayRankReward == null)
        {
            Timing.RunCoroutine(TutorialManager.instance.StartTutorial(TutorialManager.TUTORIAL_STATE.PLATINUM_TRIAL_RANK));
        }

        // Returning with the back button is allowed only after the build ends;
        // RankingChallengeCallback turns it off again.
        CanReturnBtnClose = true;
    }

    /// <summary>
    /// Also writes the score label. It expects the table sorted highest points first and returns
    /// the first index whose point is at or below score. Example: points [1000, 500, 200] with
    /// score 600 give 1, and score 100 gives -1.
    /// </summary>
    private int GetTreasureLevel(int score)
    {
        textScore.text = score.ToString();
        int selectIdx = -1;
        for (int i = 0; i < platinumTrialRewardDataList.Count; i++)
        {
            if (score >= platinumTrialRewardDataList[i].point)
            {
                selectIdx = i;
                break;
            }
        }
        return selectIdx;
    }

    /// <summary>
    /// Stores rank in yesterdayRank. When ranges overlap the last matching row wins, and the result
    /// is null if no row matches.
    /// </summary>
    private RankRewardData GetRankingRewardData(int rank)
    {
        yesterdayRank = rank;
        var list = TableManager.instance.GetLoadedTable<RankRewardTable>("rankReward").listTableData;
        RankRewardData rankRewardData = null;
        for (int i = 0; i < list.Count; i++)
        {
            if (rank >= list[i].rankMin && rank <= list[i].rankMax)
            {
                rankRewardData = list[i];
            }
        }
        return rankRewardData;
    }

    /// <summary>
    /// Loads the icon asynchronously and sets the sprite with its pivot at the bottom-left corner.
    /// The colour is applied only while today's treasure is unopened.
    /// </summary>
    private void LoadTreasureIcon(PlatinumTrialRewardData trialRewardData, Color color)
    {
        ResourceManager.instance.Load(PATH_TREASURE_TITLE + trialRewardData.icon, (UnityEngine.Object obj) =>
        {
            if (obj != null)
            {
                Texture2D texture2D = obj as Texture2D;
                imageTreasure.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
                if (!SeniaPlayerData.instance.AlreadyOpenTodayTreasure)
                {
                    imageTreasure.color = color;
                }
            }
        });
    }

    /// <summary>
    /// Reward slot i uses rewradsParent[i] and textRewradCounts[i], so itemids must not be longer
    /// than those arrays. An id of -1 leaves its slot untouched.
    /// </summary>
    private void LoadRewards(PlatinumTrialRewardData trialRewardData)
    {
        textTreasureName.text = LocalizationManager.instance.GetString(trialRewardData.name);
        int i = 0;
        var dic = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
        string path = "ItemIcon/";
        string countFormat = "x{0}";
        for (i = 0; i < trialRewardData.itemids.Length; i++)
        {
            if (trialRewardData.itemids[i] == -1) continue;
            var _transform = rewradsParent[i];
            var item = dic[trialRewardData.itemids[i]];
            textRewradCounts[i].text = string.Format(countFormat, trialRewardData.counts[i].ToString());
            // Items whose category comes before OzarQuest are shown at 0.7 scale.
            bool needResize = (int)item.category < (int)ItemData.Category.OzarQuest ? true : false;
            // _transform and needResize are locals inside the loop, so each asynchronous callback
            // fills its own slot.
            ResourceManager.instance.Load(path + item.icon, (UnityEngine.Object obj) =>
            {
                GameObject gameObject = Instantiate(obj as GameObject);
                gameObject.transform.SetParent(_transform, false);
                if (needResize)
                {
                    gameObject.transform.localScale = new Vector2(0.7f, 0.7f);
                }
            });
        }
    }


    /// <summary>
    /// Highlights the tab at rankingTag with the large font, white text and dark outline, dims the
    /// others, shows only the matching group, and starts building.
    /// </summary>
    private void UpdateTagInfo()
    {
        int num = (int)rankingTag;
        int i = 0;
        for (i = 0; i < tags_active.Length; i++)
        {
            bool flag = num == i;
            tags_active[i].SetActive(flag);
            tags_name[i].fontSize = (!flag) ? fontSize_small : fontSize_big;
            tags_name[i].color = (!flag) ? fontColor_small : Color.white;
            tags_name[i].GetComponent<Outline>().effectColor = (!flag) ? fontColor_small_outline : fontColor_big_outline;
            group[i].SetActive(flag);
        }
        coroutineStartSetUI = Timing.RunCoroutine(StartSetUI());
    }

    /// <summary>
    /// Index 1 (Ranking) only shows a notice and returns. Any other index selects the tab and
    /// rebuilds it.
    /// </summary>
    public void OnClickTagBtn(int index)
    {
        if (isSetting) return;
        //鎖定鈕
        if (index == 1)
        {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui)
            {
                ui.Setup("暂未开放", string.Empty, null, null);
            });
            return;
        }
        rankingTag = (RankingTopUI.RankingTag)index;
        isLoadedRanking = false;
        UpdateTagInfo();

    }

    /// <summary>
    /// The result goes to RankingUICallback, and a change restarts the checks from CreateID.
    /// </summary>
    public void OnClickOpenInputUIBtn()
    {
        UIManager.instance.OpenUI<RankingInputUI>("UI/ui_rankingInput", delegate (RankingInputUI ui)
        {
            ui.Setup(RankingUICallback);
        });
    }

    /// <summary>
    /// Shares RankingUICallback with the ID input, so a changed flag also re-registers the user.
    /// </summary>
    public void OnClckOpenChangeFlagUIBtn()
    {
        UIManager.instance.OpenUI<RankingFlagUI>("UI/ui_rankingFlag", delegate (RankingFlagUI ui)
        {
            ui.Setup(RankingUICallback);
        });
    }

    public void OnClckOpenRuleUIBtn()
    {
        UIManager.instance.OpenUI<RankingRuleUI>("UI/ui_rankingRule", delegate (RankingRuleUI ui)
        {
            ui.Setup();
        });
    }

    public void OnClckOpenTrialRuleUIBtn()
    {
        UIManager.instance.OpenUI<RankingTrialRuleUI>("UI/ui_rankingTrialRule", delegate (RankingTrialRuleUI ui)
        {
            ui.Setup();
        });
    }

    /// <summary>
    /// On confirm, the static image is hidden and the Open animation plays once, and
    /// OnSpineComplete, hooked up in StartSetUI, then shows the reward. isClickTreasure stays true
    /// after confirm, so the treasure cannot be opened twice.
    /// </summary>
    public void OnClickOpenTreasureBtn()
    {
        if (isClickTreasure) return;
        isClickTreasure = true;
        UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", delegate (CommonInfoUI ui)
        {
            ui.playSound = false;
            ui.Setup(LocalizationManager.instance.GetString(RANKING_GET_REWARD_INFO, true), null, delegate ()
            {
                PlayClickSound();
                imageTreasure.color = Color.clear;
                skeletonGraphic.AnimationState.SetAnimation(0, SPINE_ANIM_KEY_OPEN, false);
            }, delegate ()
            {
                PlayClickSound();
                isClickTreasure = false;
            });
        });
    }

    /// <summary>
    /// Disabling also dims the button text to 0.75 alpha; enabling does not restore that colour.
    /// </summary>
    private void SetpTreasureBtnActive(bool active)
    {
        if (active)
        {
            btnOpenTreasure.interactable = true;
        }
        else
        {
            btnOpenTreasure.interactable = false;
            btnOpenTreasure.GetComponentInChildren<Text>().color = new Color(1f, 1f, 1f, 0.75f);
        }
    }

    /// <summary>
    /// Unsubscribes first so the reward UI opens only once. It then loops Glow, disables the button
    /// and shows the reward for nowTreasure.
    /// </summary>
    private void OnSpineComplete(Spine.TrackEntry trackEntry)
    {
        skeletonGraphic.AnimationState.Complete -= OnSpineComplete;
        skeletonGraphic.AnimationState.SetAnimation(0, SPINE_ANIM_KEY_GLOW, true);
        SetpTreasureBtnActive(false);
        Debug.Log("open treasure complete");

        UIManager.instance.OpenUI<RankingRewardUI>("UI/ui_rankingReward", delegate (RankingRewardUI ui)
        {
            SoundManager.instance.PlaySound(SOUNDFX_TREASURE_OPEN);
            ui.Setup(platinumTrialRewardDataList[nowTreasure]);
        });
    }

    /// <summary>
    /// After the popup opens, clears the pending reward and writes -1 to the stored offset so the
    /// next open does not request yesterday's list again.
    /// </summary>
    private void GetYesterdayRankReward()
    {
        if (yesterdayRankReward != null)
        {
            UIManager.instance.OpenUI<RankingRankRewardUI>("UI/ui_rankingRankReward", delegate (RankingRankRewardUI ui)
            {
                SoundManager.instance.PlaySound(SOUNDFX_TREASURE_OPEN);
                ui.Setup(yesterdayRank, yesterdayRankReward);
                yesterdayRankReward = null;
                PlayerPrefs.SetInt(KEY_RANKING_TREASURE_OFFSET, -1);
            });
        }
    }

    /// <summary>
    /// With needUpdate, removes the leaderboard rows and clears the cached server data, so the
    /// day-change step runs again, then restarts from CreateID. Without it, only marks Done; the
    /// tab is not built, but closing is allowed.
    /// </summary>
    private void RankingUICallback(bool needUpdate)
    {
        if (needUpdate)
        {
            if(RankingTopUnitList.Count != 0)
            {
                foreach (var unit in RankingTopUnitList)
                {
                    Destroy(unit.gameObject);
                }
                RankingTopUnitList.Clear();
            }
            checkDateChangeData = null;
            rankingData = null;
            rankingCheckState = RankingTopUI.RankingCheckState.CreateID;
            CheckRankingState();
        }
        else
        {
            rankingCheckState = RankingTopUI.RankingCheckState.Done;
        }
    }

    /// <summary>
    /// Ignores null data and repeat clicks. It turns off closing with the back button, registers
    /// the event, sets the area, resets the realm selections and starts the scene change.
    /// </summary>
    private void RankingChallengeCallback(PlatinumTrialData platinumTrialData)
    {
        if (isSwitch) return;
        if (platinumTrialData != null)
        {
            isSwitch = true;
            CanReturnBtnClose = false;

            RankingManager.instance.RegisterEvent(platinumTrialData);

            SeniaPlayerData.instance.CurrentAreaID = platinumTrialData.areaId;
            SeniaPlayerData.instance.SelectRealmIdx = -1;
            SeniaPlayerData.instance.SelectGodRealmIdx = -1;
            SeniaPlayerData.instance.CanJumpToBossArea = false;

            Timing.RunCoroutine(StartChangeScene());
        }
    }

    /// <summary>
    /// Waits until the loading UI coroutine finishes before switching to the "Battle" scene, then
    /// closes this screen; the close works only if the state is Done.
    /// </summary>
    private IEnumerator<float> StartChangeScene()
    {
        yield return Timing.WaitUntilDone(Timing.RunCoroutine(SceneManager.instance.StartOpenLoadingUI()));
        SceneManager.instance.ChangeScene("Battle");
        OnClickCloseBtn();
    }

    /// <summary>
    /// Saves the server timestamp so the next day change can count the days since this visit;
    /// checkDateChangeData must not be null here.
    /// </summary>
    public override void OnClickCloseBtn()
    {
        if (rankingCheckState != RankingTopUI.RankingCheckState.Done) return;
        PlayerPrefs.SetString(KEY_RANKING_TIME_OF_GET, checkDateChangeData.timestamp);
        base.OnClickCloseBtn();
    }

    public void PlayClickSound()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
    }
    public void PlayOpenSound()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_OPEN);

    }
}
