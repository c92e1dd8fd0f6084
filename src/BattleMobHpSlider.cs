/*
 * Shows an enemy's HP bar, element icon and level-tinted name in response to UpdateMobHpSlider
 * events. Each instance reacts only to mobs whose mobHpBarType matches its own, and hides itself
 * otherwise. When HP drops, the front slider snaps while the back slider trails; when HP rises,
 * both tween together.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleMobHpSlider : MonoBehaviour {
    public MobHpBarType mobHpBarType;
    public Text textHp;

    public Slider slider_0;
    public Slider slider_1;

    public Text textEnemyName;

    public Sprite[] spriteElement;
    public Image imageElement;
    public Image imageFill;

    private Material matFill;
    private int tintNameId;

    /// <summary>
    /// Passed to LeanTween as the tween duration in seconds.
    /// </summary>
    public float fillSpeed = 0.5f;



    protected readonly Color COLOR_LEVELGAP_4 = new Color(1f, 178f / 255f, 178f / 255f);
    protected readonly Color COLOR_LEVELGAP_8 = new Color(1f, 127f / 255f, 127f / 255f);


    void Awake()
    {
        EventManager.instance.RegisterEvent(EventManager.EventID.UpdateMobHpSlider, OnUpdateEnemyHp);
        matFill = imageFill.material;
        tintNameId = Shader.PropertyToID("_Color");
    }

    void OnDestroy()
    {
        EventManager.instance.UnRegisterEvent(EventManager.EventID.UpdateMobHpSlider, OnUpdateEnemyHp);
    }

    protected virtual void OnUpdateEnemyHp(params object[] args)
    {
        // args[0] tells whether to show the bar; args[1] is read only when it is true.
        bool enable = (bool)args[0];
        BattleMobData battleMobData = null;
        if (enable)
        {
            battleMobData = (BattleMobData)args[1];
            if (battleMobData.mobHpBarType != mobHpBarType)
            {
                enable = false;
            }
        }

        if (enable)
        {
            LeanTween.cancel(slider_0.gameObject);
            LeanTween.cancel(slider_1.gameObject);

            int currentHp = battleMobData.currentHp;
            int hp = battleMobData.hp;


            currentHp = currentHp >= 0 ? currentHp : 0;

            textHp.text = currentHp.ToString();
            float value = (float)(currentHp) / (float)(hp);

            // Example: slider_0 at 0.8 and new value 0.6, so slider_0 jumps to 0.6 and slider_1
            // eases from its value down to 0.6.
            if (value < slider_0.value)
            {
                slider_0.value = value;
                LeanTween.value(slider_1.gameObject,
                    OnTweenSlider_1,
                    slider_1.value,
                    (float)(value),
                    fillSpeed);
            }
            else
            {
                LeanTween.value(slider_0.gameObject,
                    OnTweenSlider,
                    slider_0.value,
                    (float)(value),
                    fillSpeed);
            }

            // Element values are offset by one, so an element of -1 selects sprite 0.
            imageElement.sprite = spriteElement[(int)(battleMobData.element + 1)];

            textEnemyName.text = "等级." + battleMobData.level + "  " + battleMobData.mobname;

            // The gap is the mob's level minus the current character's level; a mob at 15 against
            // a level 10 character gives 5, which selects the lighter red tint.
            int levelGap = battleMobData.level - SeniaPlayerData.instance.GetCurrentCharacterData().Level;
            if (levelGap >= 8)
            {
                textEnemyName.color = COLOR_LEVELGAP_8;
            }
            else if (levelGap >= 4)
            {
                textEnemyName.color = COLOR_LEVELGAP_4;
            }
            else
            {
                textEnemyName.color = Color.white;
            }

            gameObject.SetActive( true );
        }
        else
        {
            // Both sliders reset to full so the next shown mob starts from a full bar.
            slider_0.value = 1f;
            slider_1.value = 1f;
            gameObject.SetActive(false);
        }
    }

    private void OnTweenSlider(float value)
    {
        slider_0.value = value;
        slider_1.value = value;
    }

    private void OnTweenSlider_1( float value )
    {
        slider_1.value = value;
    }

    /// <summary>
    /// Sets the fill material's _Color to a grey of equal RGB, with value as the brightness.
    /// </summary>
    protected void OnTweenColor(float value)
    {
        matFill.SetColor(tintNameId, new Color(value, value, value));
    }
}
