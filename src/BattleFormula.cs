/*
 * Static battle damage formulas. Attack and skill damage multiply the character's battleAtk by the
 * mob's defence modifier, one plus its debuff and the element multiplier, then by a random factor
 * from damageRandomRange and a critical boost. The result is scaled by the weapon and partner
 * element buffs, or set to zero when the character's HP is not positive. ElementInhibit is the
 * shared element table.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Is;

public class BattleFormula
{
    public static int CalculateAtkDamage(CharacterControllerBase characterController, BattleMobData mobData, bool isCri = false)
    {
        // Example: battleAtk 100, defMod 0.8, battleDeBuff 0.25 and fire against wind (1.5) give
        // 100 x 0.8 x 1.25 x 1.5 = 150 before the random factor.
        float tmpDamage = characterController.battleAtk * mobData.defMod * (1f + mobData.battleDeBuff) * ElementInhibit(characterController.element, mobData.element);
        
        var randomRange = SeniaDefineScriptableObject.instance.damageRandomRange;
        tmpDamage *= UnityEngine.Random.Range(randomRange.x, randomRange.y);

        if (isCri)
        {
            // Normal-attack crits use 1.5 times the player's fairySkillCriMultiplier.
            tmpDamage = tmpDamage * 1.5f * SeniaPlayerData.instance.fairySkillCriMultiplier;
        }
        
        // 加成攻擊(武器遊俠和呼喚獸)
        tmpDamage = IsPlayerAlive(characterController) ? tmpDamage * characterController.battleWeaponElementBuff * characterController.battlePartnerElementBuff : 0;
        
        // The cast truncates toward zero, so 149.9 becomes 149.
        return (int)tmpDamage;
    }
    
    public static int CalculateSkillDamage(CharacterControllerBase characterController, SkillData skillData, BattleMobData mobData, bool isCri = false)
    {
        float tmpDamage = characterController.battleAtk * skillData.power * mobData.sdefMod * (1f + mobData.battleDeBuff) * ElementInhibit(characterController.element, mobData.element);
        
        var randomRange = SeniaDefineScriptableObject.instance.damageRandomRange;
        tmpDamage *= UnityEngine.Random.Range(randomRange.x, randomRange.y);
        
        if (isCri)
        {
            // Skill crits use a flat 1.5 with no fairy multiplier.
            tmpDamage *= 1.5f;
            
            // 爆擊時依rune_value額外追加傷害
            if (skillData.rune_effect_type == RuneEffectType.add_cri_damage)
            {
                // The rune adds rune_value as a fraction: 0.5 turns 200 into 300.
                tmpDamage += tmpDamage * skillData.rune_value;
                Debug.LogWarningFormat("爆擊時額外追加50%(rune_value)傷害: tmpDamage={0}", tmpDamage);
            }
        }
        if(IsPlayerAlive(characterController)) tmpDamage = tmpDamage * characterController.battleWeaponElementBuff * characterController.battlePartnerElementBuff;
		else tmpDamage= 0;
        
        return (int)tmpDamage;
    }
    
    /// <summary>
    /// This overload uses rune_value in place of skill power and has no random factor and no crit.
    /// </summary>
    public static int CalculateSkillDamage(CharacterControllerBase characterController, SkillData skillData, BattleMobData mobData)
    {
        float tmpDamage = characterController.battleAtk * skillData.rune_value * mobData.sdefMod * (1f + mobData.battleDeBuff) * ElementInhibit(characterController.element, mobData.element);
        
        // 加成攻擊(武器遊俠和呼喚獸)
		if(IsPlayerAlive(characterController)) tmpDamage = tmpDamage * characterController.battleWeaponElementBuff * characterController.battlePartnerElementBuff;
        else tmpDamage= 0;
        
        return (int)tmpDamage;
    }

    public static float CalculatePartnerDamage(int partnerTotalAtk, SeniaElement partnerElement, SeniaElement mobElement, float atkmod)
    {
        var randomRange = SeniaDefineScriptableObject.instance.damageRandomRange;
        // Partner damage stays a float, is not checked against HP and has no crit.
        return partnerTotalAtk * ElementInhibit(partnerElement, mobElement) * atkmod * UnityEngine.Random.Range(randomRange.x, randomRange.y);
    }

    public static float ElementInhibit(SeniaElement atkElement, SeniaElement mobElement)
    {
        // none on either side is neutral.
        if (atkElement == SeniaElement.none || mobElement == SeniaElement.none)
        {
            return 1f;
        }
        
        switch (atkElement)
        {
            // Fire, ice and wind form a cycle: each beats one of the other two and is resisted by
            // the remaining one.
            case SeniaElement.fire:
                if (mobElement == SeniaElement.wind) {
                    return 1.5f;
                }
                else if (mobElement == SeniaElement.ice) {
                    return 0.5f;
                }
                break;
            case SeniaElement.ice:
                if (mobElement == SeniaElement.fire) {
                    return 1.5f;
                }
                else if (mobElement == SeniaElement.wind) {
                    return 0.5f;
                }
                break;
            case SeniaElement.wind:
                if (mobElement == SeniaElement.ice) {
                    return 1.5f;
                }
                else if (mobElement == SeniaElement.fire) {
                    return 0.5f;
                }
                break;
            // Holy and dark only have the 1.5 case against each other; other pairings with them
            // are neutral.
            case SeniaElement.holy:
                if (mobElement == SeniaElement.dark) {
                    return 1.5f;
                }
                break;
            case SeniaElement.dark:
                if (mobElement == SeniaElement.holy) {
                    return 1.5f;
                }
                break;
        }

        return 1f;
    }

    public static int CalculateFairyAtkDamage(float battleAtk)
    {
        // Fairy damage is battleAtk times fairyAtkMultiplier, truncated; e.g. 120 x 1.25 = 150.
        return (int) (battleAtk * SeniaDefineScriptableObject.instance.fairyAtkMultiplier);
    }
    
    static bool IsPlayerAlive(CharacterControllerBase characterController)
	{
		// HP of exactly 0 counts as dead.
		if(characterController.battleHP > 0) return true;
		else return false;
	}
}
