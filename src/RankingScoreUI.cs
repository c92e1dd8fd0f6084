/*
 * Result panel that shows the final ranking score and marks it as a new record or a normal score.
 * When it is closed, it stops the music and restores the last area ID. The isClear flag saved in
 * Setup decides what happens next: a cleared run sends the quest-clear event, and otherwise the
 * panel returns to the HomeTop scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class RankingScoreUI : ZalvanoUIBase {
    public Text textScore;
    public Text textScoreEft;
    public GameObject imageScore;
    public GameObject imageNewScore;

    private bool isClear;

    public void Setup(int p_score, bool p_isNew, bool p_isClear) {
        textScore.text = p_score.ToString();
        textScoreEft.text = textScore.text;

        // Only one of the two images is active at a time, and a new score shows imageNewScore.
        imageScore.SetActive( p_isNew ? false : true );
        imageNewScore.SetActive( p_isNew ? true : false );

        isClear = p_isClear;
    }

    public override void OnClickCloseBtn() {

        SoundManager.instance.StopBgm(1.0f);

        SeniaPlayerData.instance.CurrentAreaID = SeniaPlayerData.instance.LastAreaID;

        if(isClear) {
            EventManager.instance.SendEvent(EventManager.EventID.BattleShowQuestClearComplete);
            base.OnClickCloseBtn();
        }
        else {
            EventManager.instance.SendEvent(EventManager.EventID.MenuUiCloseAllSub);
            Timing.RunCoroutine( StartChangeScene("HomeTop") );
        }
    }

    /// <summary>
    /// This runs in order: clear the pooled objects, wait until the loading UI has finished
    /// opening, then wait 0.2 seconds. Only after that does the panel close and the scene change.
    /// </summary>
    IEnumerator<float> StartChangeScene(string sceneName) {
        GameObjectPoolManager.instance.DestroyCachedGameObject();
        yield return Timing.WaitUntilDone( Timing.RunCoroutine( SceneManager.instance.StartOpenLoadingUI() ) );
        yield return Timing.WaitForSeconds(0.2f);
        base.OnClickCloseBtn();
        SceneManager.instance.ChangeScene(sceneName);
    }
}
