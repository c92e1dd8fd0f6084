/*
 * Boss HP bar that splits the boss's max HP into stacked bars, shows the current bar's fraction on
 * slider_0 and tweens slider_1 down to it with LeanTween. The enemy-HP event shows the bar only
 * for a spawned mob with a matching bar type. ConfirmFillImg swaps the fill sprites per bar, with
 * a fake image under the sliders showing the colour of the next bar down.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleBossHpSlider : BattleMobHpSlider
{
    public Text textBossHpBarNum;
	public Image slider_0_img;
    public Image slider_1_img;
	public Image fake_silderImg;
	public Sprite[] fillImgs;
	public Sprite[] TweenfillImgs;

	int maxBarNum;
	int nowBarNum;
	int FilledIdx;

    protected override void OnUpdateEnemyHp(params object[] args)
    {
        // args[0] says whether a mob spawned; args[1] is read as BattleMobData only in that case.
        bool isSpawnMob = (bool) args[0];
        BattleMobData battleMobData = null;
        if (isSpawnMob == true)
        {
            battleMobData = (BattleMobData) args[1];
        }
        
        if(isSpawnMob == true && battleMobData.mobHpBarType == mobHpBarType)
		{
			isSpawnMob = true;

			var barNum = battleMobData.hpbarNum;
			// An hpbarNum of -1 means a single bar with no count text.
			if(barNum == -1) {
				maxBarNum = 1;
				textBossHpBarNum.text = string.Empty;
			} else maxBarNum = barNum; 
		}
		else
		{
			isSpawnMob = false;
		}
        
        gameObject.SetActive(isSpawnMob);
        if(isSpawnMob == true)
        {
            int hp = battleMobData.currentHp;
			int max_hp = battleMobData.hp;
            hp = (hp >= 0)? hp : 0;
            
            textHp.text = hp.ToString();
            
			int BarLife = max_hp/maxBarNum;
			// Example: max_hp 3000 over 3 bars gives BarLife 1000; hp 2500 gives (2499)/1000 = 2
			// and a fraction of 0.5, while hp 2000 gives bar 1 at 1.0, so an exact multiple shows
			// as a full lower bar, not an empty upper one.
			nowBarNum = (hp > 0) ? Mathf.Min((hp - 1)/BarLife, maxBarNum - 1) : 0;		
			ConfirmFillImg();

			
			float hpValue = (float) (hp - nowBarNum*BarLife)/ BarLife;
            slider_0.value = hpValue;
            
            LeanTween.cancel(slider_1.gameObject);
            // A fraction at or above the trailing slider means a new bar has started, so the
            // trailing slider jumps to full and drains from there.
            if (hpValue >= slider_1.value)
            {
                slider_1.value = 1;
            }
            
            LeanTween.value(slider_1.gameObject, OnTweenSlider, slider_1.value, hpValue, fillSpeed);

            imageElement.sprite = spriteElement[(int)battleMobData.element + 1];
            textEnemyName.text      = "等级." + battleMobData.level + "  " + battleMobData.mobname;

            var levelGap = battleMobData.level - SeniaPlayerData.instance.GetCurrentCharacterData().Level;
            // Bosses 8 or more levels above the current character get one colour, 4 to 7 above
            // another, anything lower stays white.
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
        }
		else{
			slider_0.value = 1;
            slider_1.value = 1;
            fake_silderImg.gameObject.SetActive(true);
		}
    }

	void ConfirmFillImg(){
		if(nowBarNum > 0){
			// Colours repeat every three bars: bar 4 uses index 1 with index 0 underneath, and
			// index 0 takes the last fillImgs sprite underneath; the text then reads x4.
			FilledIdx = nowBarNum%3;
			slider_0_img.sprite = fillImgs[FilledIdx];
			slider_1_img.sprite = TweenfillImgs[FilledIdx];
			if(FilledIdx == 0) fake_silderImg.sprite = fillImgs[ fillImgs.Length-1];
			else fake_silderImg.sprite = fillImgs[ FilledIdx-1];
			textBossHpBarNum.text = 'x'+ nowBarNum.ToString();
		}
		else{
			// On the lowest bar nothing lies beneath, so the fake layer is hidden.
			fake_silderImg.gameObject.SetActive(false);
			slider_0_img.sprite = fillImgs[0];
			slider_1_img.sprite = TweenfillImgs[0];
			textBossHpBarNum.text = string.Empty;
		}
	}

    void OnTweenSlider(float value)
    {
        slider_1.value = value;
    }

}
