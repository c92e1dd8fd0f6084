/*
 * Floating damage number taken from the object pool: Setup writes the damage, picks a font by
 * element and plays the normal or critical animation from its start; an animation event later
 * hands the object back to the pool.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using Is;
using MovementEffects;

public class BattleDamageEffect : MonoBehaviour
{
    private static readonly int HASH_ANIM_DAMAGE_EFFECT = Animator.StringToHash("anim_damage_effect");
    private static readonly int HASH_ANIM_DAMAGE_EFFECT_CRI = Animator.StringToHash("anim_damage_effect_cri");
    
    public Animator animator;
    public Text     textDamage;
    public Font[]   listNumberFont;

    private GameObjectPoolData goData;

    public void Setup(GameObjectPoolData goData, int damage, bool isCri, SeniaElement element)
    {
        this.goData = goData;
        textDamage.text = damage.ToString();
        
        if (element == SeniaElement.none) {
            // No element uses font index 5; other elements index by their enum value, so
            // listNumberFont needs an entry for each of those values.
            textDamage.font = listNumberFont[5];
        }
        else {
            textDamage.font = listNumberFont[(int)element];
        }
        
        if (isCri)
        {
            // Layer 0 at normalized time 0 restarts the clip, which matters when a pooled object
            // is reused.
            animator.Play(HASH_ANIM_DAMAGE_EFFECT_CRI, 0, 0);
        }
        else
        {
            animator.Play(HASH_ANIM_DAMAGE_EFFECT, 0, 0);
        }
    }
    
    public void OnAnimEventDestroy()
    {
        GameObjectPoolManager.instance.HideGameObject(goData);
    }
}
