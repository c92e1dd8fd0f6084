/*
 * Times a ranking run and keeps the best score for each trial group. RegisterEvent stores the
 * trial data, resets the counters, listens for battle mob animation events and restarts a
 * coroutine that ticks once per second. While the state is START, each tick adds a second and
 * sends the clock text to listeners. Each CounterPause adds a wave, recomputes the score and saves
 * it if it beats the stored best. UnRegisterEvent sets END, and on its next tick the coroutine
 * adds clear points, floors the score at zero, opens the score UI and exits.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

public class RankingManager : MonoBehaviour {

    private static RankingManager m_instance;
    private CoroutineHandle CoroutineStartCounter;

    /// <summary>
    /// Creates a GameObject carrying the component when none exists, so callers never get null.
    /// </summary>
    public static RankingManager instance {
        get {
            if (m_instance == null) {
                m_instance = new GameObject("RankingManager").AddComponent<RankingManager>();
            }
            return m_instance;
        }
    }

    private enum CountState {
        WAIT,
        START,
        PASUE,
        END
    }

    public bool isActive = false;

    private int score;
    private int wave;
    private int time;
    private bool isClear;

    private PlatinumTrialData platinumTrialData;

    private CountState countState;

    private void Awake() {
        // A second copy destroys itself, so the first instance is the one kept across scene loads.
        if (m_instance != null && m_instance != this) {
            Debug.LogWarning("RankingManager has been instantiated.");
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        m_instance = this;
        gameObject.name = "RankingManager";
    }

    public void RegisterEvent(PlatinumTrialData p_platinumTrialData) {
        isActive = true;

        platinumTrialData = p_platinumTrialData;

        score = 0;
        wave = 0;
        time = 0;
        isClear = false;

        // Removing the handler before adding it keeps it from being registered twice when
        // RegisterEvent is called again.
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobAnimEvent, CounterCheck);
        EventManager.instance.RegisterEvent(EventManager.EventID.BattleMobAnimEvent, CounterCheck);
        countState = CountState.WAIT;

        // Any earlier counter is stopped first; two running coroutines would each add a second per
        // tick.
        Timing.KillCoroutines(CoroutineStartCounter);
        CoroutineStartCounter = Timing.RunCoroutine(StartCounter());
    }

    public void OnDisable() {
        Timing.KillCoroutines(CoroutineStartCounter);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobAnimEvent, CounterCheck);
    }

    public void UnRegisterEvent(bool p_isClear = true) {
        isClear = p_isClear;

        SoundManager.instance.PlayJungle("questClear");

        EventManager.instance.SendEvent(EventManager.EventID.CloseBossSkillEffectUI);
        EventManager.instance.UnRegisterEvent(EventManager.EventID.BattleMobAnimEvent, CounterCheck);
        countState = CountState.END;
    }

    /// <summary>
    /// Only MobShow changes the state, to START, and it does so from any state. args[0] must be a
    /// BattleAnimEvent or the cast throws.
    /// </summary>
    private void CounterCheck(params object[] args) {
        BattleAnimEvent tempEvent = (BattleAnimEvent)args[0];
        switch (tempEvent) {
            case BattleAnimEvent.MobHit:
                break;
            case BattleAnimEvent.MobDodge:
                break;
            case BattleAnimEvent.MobShow:
                Debug.Log("[Ranking] counter start.");
                countState = CountState.START;
                break;
            case BattleAnimEvent.MobDead:
                break;
        }
    }

    /// <summary>
    /// Example: the second pause with wavePoint 100 after 45 seconds gives 2*100-45 = 155. The
    /// score can go negative here; it is floored only at END.
    /// </summary>
    public void CounterPause() {
        Debug.Log("[Ranking] counter pause.");
        countState = CountState.PASUE;

        ++wave;
        score = (wave * platinumTrialData.wavePoint) - time;

        IsNewScore();
    }

    /// <summary>
    /// The state is checked once per one-second wait, so a state change takes effect on the next
    /// tick.
    /// </summary>
    private IEnumerator<float> StartCounter() {
        while (true) {
            switch (countState) {
                case CountState.WAIT:
                    break;
                case CountState.START:
                    ++time;
                    EventManager.instance.SendEvent(EventManager.EventID.RankingUpdateClockTime, true, GetTimeFormat());
                    break;
                case CountState.PASUE:
                    break;
                case CountState.END:
                    EventManager.instance.SendEvent(EventManager.EventID.RankingUpdateClockTime, true, GetTimeFormat());
                    // Clear points are added before the floor at zero, so a negative running score
                    // is raised by them first.
                    if (isClear) {
                        score += platinumTrialData.clearPoint;
                    }
                    if (score < 0) score = 0;

                    OpenRankingScroreUI();
                    yield break;
            }
            yield return Timing.WaitForSeconds(1.0f);
        }
    }

    public void SetCounterContinue() {
        if (!isActive) return;
        countState = CountState.START;
    }

    public void SetCounterPause() {
        if (!isActive) return;
        countState = CountState.PASUE;
    }

    /// <summary>
    /// Example: 125 seconds gives "02:05". Minutes are not wrapped, so 6000 seconds gives "100:00",
    /// and zero gives an empty string.
    /// </summary>
    private string GetTimeFormat() {
        if (time > 0) {
            int minute = time / 60;
            int second = time % 60;
            return string.Format("{0:00}:{1:00}", minute, second);
        } else {
            return string.Empty;
        }
    }

    /// <summary>
    /// trialGroupId is treated as 1-based. A score equal to the stored best returns false and saves
    /// nothing.
    /// </summary>
    private bool IsNewScore() {
        int oldScore = SeniaPlayerData.instance.RankingScores[platinumTrialData.trialGroupId-1];
        if (score > oldScore) {
            SeniaPlayerData.instance.RankingScores[platinumTrialData.trialGroupId-1] = score;
            SeniaPlayerData.SaveToPlayerPrefs(false);
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// The final score, including clear points, is compared again here. If CounterPause already
    /// saved that same value, the UI is told it is not new.
    /// </summary>
    private void OpenRankingScroreUI() {
        UIManager.instance.OpenUI<RankingScoreUI>("UI/ui_rankingScore", (ui) => {
            EventManager.instance.SendEvent(EventManager.EventID.RankingUpdateClockTime, false);
            ui.Setup(score, IsNewScore(), isClear);
        }, UIManager.TransferEffect.FADE, false);
    }
}
