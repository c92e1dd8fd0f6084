/*
 * Pooled popup for elemental advantage: Setup asks BattleFormula.ElementInhibit for the
 * attacker-versus-mob multiplier, shows the attacker element's weak or reduced sprite and plays
 * the animation, whose end event returns the object to the pool.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using Is;

public class BattleElementInhabitEffect : MonoBehaviour
{
    private static readonly int HASH_ANIM_DAMAGE_EFFECT = Animator.StringToHash("anim_battle_element_inhabit");
    
    public Animator     animator;
    public Image        image;
    public Sprite[]     listSpriteWeak;
    public Sprite[]     listSpriteReduce;

    private GameObjectPoolData goData;

    public void Setup(GameObjectPoolData goData, SeniaElement atkElement, SeniaElement mobElement)
    {
        this.goData = goData;

        float ElementInhibit = BattleFormula.ElementInhibit(atkElement, mobElement);
        // Exact float comparison holds because ElementInhibit returns only the literals 1.5, 0.5
        // or 1.
        if (ElementInhibit == 1.5f) // 屬性剋制 1.5倍
        {
            image.sprite = listSpriteWeak[(int)atkElement];
            animator.Play(HASH_ANIM_DAMAGE_EFFECT);
        }
        else if (ElementInhibit == 0.5f) // 屬性剋制 0.5倍
        {
            // Both sprite arrays are indexed by the attacker's element value.
            image.sprite = listSpriteReduce[(int)atkElement];
            animator.Play(HASH_ANIM_DAMAGE_EFFECT);
        }
        else
        {
            // A neutral matchup (1.0) shows nothing and goes straight back to the pool.
            OnAnimEventDestroy();
        }
    }
    
    public void OnAnimEventDestroy()
    {
        GameObjectPoolManager.instance.DisableGameObject(goData);
    }
}
