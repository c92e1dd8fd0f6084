/*
 * Detail window for one god realm stage, opened from a banner unit. Setup keeps the stage data and
 * callback and starts a MEC coroutine that fills in the name, SP, BP cost, stars and aura, and
 * spawns the boss prefab as a display-only figure. After short waits it fills the three reward
 * icons from the weapon and item tables and then flags the tutorial. Reward icons call
 * OnActiveSkillInfoWindow to show a popup sized to its text. The challenge button spends BP, or
 * offers to buy the shortfall with Violet, then calls the callback and closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;

public class GodRealmUI : ZalvanoUIBase
{
    private const string L10N_UI_FIELD_OF_GOD_BP_NOT_ENOUGH = "UI_FIELD_OF_GOD_BP_NOT_ENOUGH";

    private const string UI_WEAPONICON_S = "WeaponIcon_S/ui_weaponicon_S2";
    private const string UI_ITEMICON = "ItemIcon/ui_itemicon";

    private const string UI_BATTLE = "Battle/";

    private const string TEXT_COST = "- {0}";
    private const int REWARD_MAX = 3;

    public Text bossName;
    public Text spAmount;
    public Text bpCost;
    public GameObject[] stars = new GameObject[5];
    public Sprite[] auras = new Sprite[5];
    public RealmItemIcon[] realmItemIcon = new RealmItemIcon[3];
    public GameObject aura;
    public Transform bossPos;

    public GameObject fullInfoWindow;
    public RectTransform fullInfoBg;
    public Text fullInfoName;
    public Text fullInfoDesc;

    /// <summary>
    /// Popup layout: fixed width, base height 90 plus 46 per estimated line, where one line is
    /// taken as 410 units of glyph advance.
    /// </summary>
    private float DESC_WIDTH = 446f;
    private float DESC_HEIGHT = 90f;
    private float DESC_HEIGHT_CUT = 410f;
    private float DESC_HEIGHT_ADD = 46f;

    private static readonly int HASH_IDLE = Animator.StringToHash("idle");
    /// <summary>
    /// Kept so both close paths can stop StartSetUIInfo if it is still waiting.
    /// </summary>
    private CoroutineHandle coroutineStartSetUIInfo;
    private GodRealmData godRealmData;
    private FieldOfGodUI.OnClickBannerCallback m_cb;

    // 세팅 -
    public void Setup(GodRealmData p_data, FieldOfGodUI.OnClickBannerCallback p_cb)
    {
        godRealmData = p_data;
        m_cb = p_cb;

        coroutineStartSetUIInfo = Timing.RunCoroutine(StartSetUIInfo());
    }

    IEnumerator<float> StartSetUIInfo()
    {
        int i = 0;

        bossName.text = godRealmData.name;
        spAmount.text = godRealmData.sp.ToString();
        bpCost.text = string.Format(TEXT_COST, godRealmData.bpCost);
        // star is used as a 1-based index, so it must lie from 1 to the array lengths; a 3-star
        // stage gets auras[2] and stars 0 to 2.
        aura.GetComponent<SpriteRenderer>().sprite = auras[godRealmData.star - 1];
        for (i = 0; i < godRealmData.star; i++)
        {
            stars[i].SetActive(true);
        }
        ResourceManager.instance.Load(UI_BATTLE + godRealmData.bossPrefab, delegate (Object obj) {
            Vector3 offset = new Vector3(0f, 0f, 0f);
            GameObject bossBody = GameObject.Instantiate(obj) as GameObject;
            bossBody.transform.SetParent(bossPos, false);
            SeniaUtility.SetAllGameObjectLayer(bossBody, bossPos.gameObject.layer);
            BattleBossBase boss = bossBody.GetComponent<BattleBossBase>();
            if (null != boss)
            {
                offset = boss.realmUiOffset;
                // With the boss behaviour switched off, only the sprite and animator stay active;
                // a prefab without BattleBossBase gets no extra offset.
                boss.enabled = false;
            }
            SpriteRenderer body = bossBody.GetComponent<SpriteRenderer>();
            body.sortingOrder = 2;
            // Moves the anchor opposite to the body's own local position plus the offset, so a
            // body at (1.2, -0.5) with offset (0, 0.3) puts bossPos at (-1.2, 0.8, 0).
            bossPos.transform.localPosition = new Vector3(-body.transform.localPosition.x, -body.transform.localPosition.y, 0f) + offset;
            {
                Animator animator = bossBody.GetComponent<Animator>();
                animator.Play(HASH_IDLE);
            }
        });

        Dictionary<int, WeaponData> weaponTable = TableManager.instance.GetLoadedTable<WeaponTable>("weapon").dicTableData;
        yield return Timing.WaitForSeconds(0.1f);
        Dictionary<int, ItemData> itemTable = TableManager.instance.GetLoadedTable<ItemTable>("item").dicTableData;
        yield return Timing.WaitForSeconds(0.1f);

        for (i = 0; i < REWARD_MAX; i++)
        {
            // types and ids are read in step for indexes 0 to 2; any type other than weapon is
            // looked up in the item table, and an id absent from the chosen table throws
            // KeyNotFoundException.
            if (godRealmData.types[i] == DropgroupType.weapon)
            {
                WeaponData curWD = weaponTable[godRealmData.ids[i]];
                realmItemIcon[i].Setup(curWD, OnActiveSkillInfoWindow);
            }
            else
            {
                ItemData curID = itemTable[godRealmData.ids[i]];
                realmItemIcon[i].Setup(curID, OnActiveSkillInfoWindow);
            }
        }
        yield return Timing.WaitForOneFrame;
        // Set only after the icons are built and one more frame has passed; if the coroutine is
        // killed first, it stays unset.
        TutorialManager.instance.TargetUIloadingComplete = true;
    }

    public void OnActiveSkillInfoWindow(bool active, string name, string desc, int idx)
    {
        if (active)
        {
            fullInfoName.text = name;
            fullInfoDesc.text = desc;
            // A description whose glyph advances total 1000 gives 1000 / 410 = 2.44, which rounds
            // to 2 lines, so the background becomes 446 by 90 + 92 = 182.
            fullInfoBg.sizeDelta = new Vector2(DESC_WIDTH, DESC_HEIGHT + DESC_HEIGHT_ADD * GetTextHeight(fullInfoDesc));
            fullInfoWindow.SetActive(true);
        }
        else
        {
            fullInfoWindow.SetActive(false);
        }
    }

    int GetTextHeight(Text _text)
    {
        Text _textComponent = _text;
        var CachedFont = _textComponent.font;
        // Glyphs are requested at the font's own size so that GetCharacterInfo can report their
        // advance; the Text component's size and wrapping are not used.
        CachedFont.RequestCharactersInTexture(_textComponent.text, CachedFont.fontSize, FontStyle.Normal);
        float width = 0;
        string text = _textComponent.text;
        foreach (var ch in text)
        {
            CharacterInfo characterInfo;
            CachedFont.GetCharacterInfo(ch, out characterInfo, CachedFont.fontSize);
            width += characterInfo.advance;
        }
        // Adding 0.5 before the int cast rounds to the nearest whole line; empty text gives 0 and
        // leaves the base height.
        return (int)(0.5f + width / DESC_HEIGHT_CUT);
    }

    public void OnClickChallageBtn()
    {
        int needBp = godRealmData.bpCost - SeniaPlayerData.instance.BP;

        if (needBp > 0)
        {
            EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, new object[] { true });
            UIManager.instance.OpenUI<CommonCostInfoUI>("UI/ui_commonCostInfo", delegate (CommonCostInfoUI ui) {

                Vector2 bpMagneti = SeniaDefineScriptableObject.instance.bpRecovberCost;
                bool canBuy = false;
                // The Violet price is the shortfall times bpRecovberCost.y, truncated; a shortfall
                // of 3 with y of 10 needs at least 30 Violet.
                if (SeniaPlayerData.instance.Violet >= (int)(needBp * SeniaDefineScriptableObject.instance.bpRecovberCost.y))
                {
                    canBuy = true;
                }

                string info = string.Format(LocalizationManager.instance.GetString(L10N_UI_FIELD_OF_GOD_BP_NOT_ENOUGH, true), (needBp * bpMagneti.x).ToString(), (needBp * bpMagneti.y).ToString());

                ui.YesBtn.interactable = canBuy;
                // On confirm the Violet is spent and the callback gets the player's current BP
                // rather than the stage cost; the Violet window flag raised above is lowered on
                // both confirm and cancel.
                ui.Setup(string.Empty, info, delegate () {
                    if (canBuy)
                    {
                        SeniaPlayerData.instance.Violet -= (int)(needBp * SeniaDefineScriptableObject.instance.bpRecovberCost.y);
                        m_cb(godRealmData.id, godRealmData.areaId, SeniaPlayerData.instance.BP);
                        CloseUI();
                        EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, new object[] { false });
                    }
                    else
                    {
                        ui.YesBtn.interactable = false;
                    }
                }, delegate () {
                    EventManager.instance.SendEvent(EventManager.EventID.UpdateVioletAmountWindow, new object[] { false });
                });
            }, UIManager.TransferEffect.FADE, false);
        }
        else
        {
            SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
            m_cb(godRealmData.id, godRealmData.areaId, godRealmData.bpCost);
            CloseUI();
        }
    }

    private void CloseUI()
    {
        // Both close paths hide the boss anchor and aura and kill the setup coroutine before the
        // base close, so no icon setup or tutorial flag follows a close.
        bossPos.gameObject.SetActive(false);
        aura.SetActive(false);
        Timing.KillCoroutines(coroutineStartSetUIInfo);
        base.OnClickCloseBtn();
    }

    public override void OnClickCloseBtn()
    {
        SoundManager.instance.PlaySound(SOUNDFX_BTN_SOUND_CLICK);
        bossPos.gameObject.SetActive(false);
        aura.SetActive(false);
        Timing.KillCoroutines(coroutineStartSetUIInfo);
        base.OnClickCloseBtn();
    }
}
