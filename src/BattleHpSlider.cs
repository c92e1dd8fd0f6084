/*
 * Shows the player's HP as a number and two stacked sliders, driven by UpdateHpSlider events from
 * the EventManager. Each update works out the change from the last HP it saw and shows it in a
 * pooled popup text, green for a gain and red for a loss. It may also switch the portrait
 * animation. The HP number and sliders then tween to the new ratio. On a loss, slider_0 snaps down
 * at once while slider_1 trails behind; on a gain, both move up together.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BattleHpSlider : MonoBehaviour {
    public Text textHp;
    public Text textHpSub;
    public Animator animatorTextHpSub;
    public Animator animatorRolePortrait;
    public Slider slider_0;
    public Slider slider_1;


    private readonly int HASH_ANIM_HP_SUB = Animator.StringToHash("anim_text_character_hp_sub");
    private readonly int HASH_IS_IDLE = Animator.StringToHash("anim_portrait_senia_idle");
    private readonly int HASH_IS_HURT = Animator.StringToHash("anim_portrait_senia_hurt");
    private readonly float VALUE_ACTIVE_PORTRAIT = 0.4f;

    /// <summary>
    /// Popup pool filled in Start: three clones of textHpSub plus the original, so four entries,
    /// kept index-aligned with listtextHpSubs.
    /// </summary>
    private List<Animator> listAnimatorTextHpSub = new List<Animator>();
    private List<Text> listtextHpSubs = new List<Text>();
    private int nowIdx= 0;
    /// <summary>
    /// Last HP seen; -1 marks that no update has arrived yet.
    /// </summary>
    private int tmpCurrentHp = -1;


    /// <summary>
    /// Hands out pool indices round-robin (0, 1, 2, 3, 0, ...), so up to four popups can animate at
    /// once before one is reused.
    /// </summary>
    private int GetSubIdx()
    {
        if( nowIdx >= listtextHpSubs.Count )
        {
            nowIdx = 0;
        }

        return nowIdx++;
    }



	private void Start () {
        for( int i=0; i<3; ++i )
        {
            Text newText = Instantiate(textHpSub);
            newText.transform.SetParent(transform, false);
            listtextHpSubs.Add(newText);
            listAnimatorTextHpSub.Add(newText.GetComponent<Animator>());
        }
        listtextHpSubs.Add(textHpSub);
        listAnimatorTextHpSub.Add(animatorTextHpSub);


        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateHpSlider, OnUpdateHp);
	}

    private void OnDestroy()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateHpSlider, OnUpdateHp);
    }

    /// <summary>
    /// args[0] is the current HP and args[1] is the maximum HP, both unboxed as int.
    /// </summary>
    private void OnUpdateHp(params object[] args)
    {
        int currentHp = (int)args[0];
        int hp = (int)args[1];


        currentHp = currentHp >= 0 ? currentHp : 0;

        int diff = 0;
        float value = (float)(currentHp) / (float)(hp);

        // The first update only records the baseline, so diff stays 0 and no popup is shown; a
        // pool index is still consumed below.
        if ( tmpCurrentHp == -1 )
        {
            tmpCurrentHp = currentHp;
        }
        else
        {
            diff = currentHp - tmpCurrentHp;
        }

        int idxCanUse = GetSubIdx();

        // Example: max 100, last 80, now 50 gives diff -30 and value 0.5, so a red "-30" appears,
        // but the hurt pose does not play because 0.5 > 0.4.
        if (diff > 0)
        {
            listtextHpSubs[idxCanUse].color = Color.green;
            listtextHpSubs[idxCanUse].text = diff.ToString();
            listAnimatorTextHpSub[idxCanUse].Play(HASH_ANIM_HP_SUB, 0, 0);

            if (value >= VALUE_ACTIVE_PORTRAIT)
            {
                animatorRolePortrait.Play(HASH_IS_IDLE);
            }
        }
        else if (diff < 0)
        {

            listtextHpSubs[idxCanUse].color = Color.red;
            listtextHpSubs[idxCanUse].text = diff.ToString();
            listAnimatorTextHpSub[idxCanUse].Play(HASH_ANIM_HP_SUB, 0, 0);

            if (value <= VALUE_ACTIVE_PORTRAIT)
            {
                animatorRolePortrait.Play(HASH_IS_HURT);
            }
        }


        // Running tweens are cancelled so a new update does not fight an old one; the text tween
        // restarts from tmpCurrentHp, not from the number on screen.
        LeanTween.cancel(textHp.gameObject);
        LeanTween.cancel(slider_0.gameObject);
        LeanTween.cancel(slider_1.gameObject);



        if ( value >= slider_1.value )
        {
            LeanTween.value(textHp.gameObject,
                OnTweenHpText,
                tmpCurrentHp,
                (int)currentHp,
                0.3f);

            LeanTween.value(slider_1.gameObject,
                OnTweenSlider_2,
                slider_1.value,
                (float)(value),
                0.3f);
        }
        else
        {

            LeanTween.value(textHp.gameObject,
                OnTweenHpText,
                tmpCurrentHp,
                (int)currentHp,
                0.5f);

            // On a loss, the front bar jumps straight to the new ratio while slider_1 drains over
            // 0.5 s, leaving a visible trailing segment.
            slider_0.value = value;

            LeanTween.value(slider_1.gameObject,
                OnTweenSlider_1,
                slider_1.value,
                (float)(value),
                0.5f);
        }


        tmpCurrentHp = currentHp;
    }

    private void OnTweenHpText(float value)
    {
        textHp.text = ((int)value).ToString();
    }

    private void OnTweenSlider_1( float value )
    {
        slider_1.value = value;
    }

    private void OnTweenSlider_2(float value)
    {
        slider_0.value = value;
        slider_1.value = value;
    }
}
