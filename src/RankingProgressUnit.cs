/*
 * Shows one trial of a group at a time, with arrows to step through the group and the last viewed
 * index remembered in PlayerPrefs for that group. Setup reads the saved index minus one, then
 * calls OnClickArrow(1), which restores it, refreshes the texts and arrows and saves it again. The
 * challenge button opens a confirmation dialog. It is a cost dialog that spends Violet if the
 * group already has a nonzero stored score, and a free dialog otherwise. Confirming either one
 * passes the selected trial to the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingProgressUnit : MonoBehaviour {

    /// <summary>
    /// The key uses the first entry's trialGroupId, so every trial in the array shares one saved
    /// index.
    /// </summary>
    private const string KEY_RANKING_PROGRESS_ARROW_IDX = "senia_ranking_{0}_progress_arrow_idx";
    private const string SOUNDFX_GO_TRIAL =             "lvup_general2";
    protected const string SOUNDFX_BTN_SOUND_CLICK =    "btn_click";

    public delegate void RankingChallengeCB(PlatinumTrialData platinumTrialData);

    public Text textTrialName;
    public Text textTrialRank;
    public Text textScore;
    public Outline outlineScore;
    public Text textTrialInfo;
    public GameObject arrowL;
    public GameObject arrowR;
    public Image imgBanner;

    private PlatinumTrialData[] platinumTrialDatas;
    private RankingChallengeCB m_cb;
    
    private readonly string UI_RANKIING_SUGGEST_LV = "UI_RANKIING_SUGGEST_LV";
    private readonly string PATH_TITLE = "RankingTrialBanner/";
    private readonly string infoFormatStr = "等级 {0}";
    /// <summary>
    /// OnClickArrow hides the arrow at each end, so arrow clicks stay inside the array.
    /// </summary>
    private int nowIdx;

    public void Setup(PlatinumTrialData[] p_platinumTrialDatas, int p_score, Color p_color, RankingChallengeCB p_cb) {
        platinumTrialDatas = p_platinumTrialDatas;
        textScore.text = "" + p_score;
        outlineScore.effectColor = p_color;
        m_cb = p_cb;
        
        // Load Banner Image
        ResourceManager.instance.Load(PATH_TITLE + platinumTrialDatas[nowIdx].banner, LoadBannerComplete);

        // Example: a saved 2 gives 1 here, and OnClickArrow(1) brings it back to 2. If no value is
        // saved, GetInt returns 0, which gives -1 and then the first trial.
        nowIdx = (PlayerPrefs.GetInt(string.Format(KEY_RANKING_PROGRESS_ARROW_IDX, platinumTrialDatas[0].trialGroupId)) - 1); //  The initial value must be "-1."

        // 진행도에 따른 초기화면 결정
        arrowR.SetActive(true);
        arrowL.SetActive(true);
        OnClickArrow(1);
    }


    /// <summary>
    /// The loaded texture becomes a full-size sprite, and the banner alpha is tweened from 0 to 1
    /// over 0.2 seconds. A null load leaves the banner as it was.
    /// </summary>
    private void LoadBannerComplete(Object obj) {
        if (obj != null) {
            Texture2D tempTex = obj as Texture2D;
            imgBanner.sprite = Sprite.Create(tempTex, new Rect(0.0f, 0.0f, tempTex.width, tempTex.height), Vector2.zero);

            LeanTween.value(0.0f, 1.0f, 0.2f).setOnUpdate((val) => {
                imgBanner.color = new Color(1.0f, 1.0f, 1.0f, val);
                imgBanner.color = imgBanner.color;
            });
        }
    }

    private void UpdateTrial() {
        PlatinumTrialData data = platinumTrialDatas[nowIdx];
        textTrialName.text = LocalizationManager.instance.GetString(data.name, false);
        textTrialRank.text = string.Format(infoFormatStr, data.rank);
        textTrialInfo.text = string.Format(LocalizationManager.instance.GetString(UI_RANKIING_SUGGEST_LV, true), data.level);
    }

    /// <summary>
    /// Example with three trials: index 2 hides the right arrow and shows the left, and index 0
    /// hides the left. With a single trial both arrows are hidden because the first branch is
    /// checked before the zero case.
    /// </summary>
    public void OnClickArrow(int add) {
        nowIdx += add;

        UpdateTrial();

        if (nowIdx + 1 >= platinumTrialDatas.Length) {
            arrowR.SetActive(false);
            arrowL.SetActive(nowIdx > 0);
        }
        else if (nowIdx == 0) {
            arrowL.SetActive(false);
            arrowR.SetActive(true);
        }
        else {
            arrowR.SetActive(true);
            arrowL.SetActive(true);
        }

        PlayerPrefs.SetInt(string.Format(KEY_RANKING_PROGRESS_ARROW_IDX, platinumTrialDatas[0].trialGroupId), nowIdx);
    }

    /// <summary>
    /// A nonzero stored ranking score marks a group already played, and that group costs Violet to
    /// challenge again.
    /// </summary>
    public void OnClickChallengeBtn() {
        PlatinumTrialData nowTrialData = platinumTrialDatas[nowIdx];

        // Check already challenged
        if (SeniaPlayerData.instance.RankingScores[nowTrialData.trialGroupId-1] != 0) {
            UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", (ui) => {

                // Yes is disabled when Violet is below the cost. Confirming deducts the cost
                // before the callback runs.
                if (SeniaPlayerData.instance.Violet < SeniaDefineScriptableObject.instance.rankChallengeCost) {
                    ui.YesBtn.interactable = false;
                }

                string str = string.Format(LocalizationManager.instance.GetString("RANKING_TRIAL_GO_CONFIRM_COST"), SeniaDefineScriptableObject.instance.rankChallengeCost, string.Format("{0} {1}", textTrialName.text, textTrialRank.text));
                ui.Setup(str, null, () => {
                    SeniaPlayerData.instance.Violet -= SeniaDefineScriptableObject.instance.rankChallengeCost;
                    m_cb(nowTrialData);
                }, () => { });

            }, UIManager.TransferEffect.FADE, false);
        } else {
            UIManager.instance.OpenUI<CommonInfoUI>("UI/ui_commonInfo", (ui) => {
                ui.playSound = false;

                string str = string.Format(LocalizationManager.instance.GetString("RANKING_TRIAL_GO_CONFIRM"), string.Format("{0} {1}", textTrialName.text, textTrialRank.text));
                ui.Setup(str, null, () => {
                    SoundManager.instance.PlaySound(SOUNDFX_GO_TRIAL);
                    m_cb(nowTrialData);
                }, () => {
                    SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
                });
            }, UIManager.TransferEffect.FADE, false);
        }
    }
}
