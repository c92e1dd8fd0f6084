/*
 * Drives a character portrait's eye, mouth and overlay animators by state name and tints every
 * portrait image to a shared grey level. Callers pick between an instant and a short faded tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterTachieController : MonoBehaviour
{
    public Animator animatorEye_0;
    public Animator animatorMouth_0;
    public Animator animatorApaka;

    public Image imageCharacter;
    public Image imageEye_0;
    public Image imageMouth_0;
    public Image imageApaka;

    public void EnableAnimator(bool enable)
    {
        animatorEye_0.enabled = enable;
        animatorMouth_0.enabled = enable;
    }

    public void SetAnimatorState(string state, bool switchingEffect)
    {
        // Names are routed by substring in this order, so a name containing both "apaka" and "eye"
        // goes only to the apaka animator. SwitchingEffect suppresses only eye and mouth states.
        if (state.Contains("apaka"))
            animatorApaka.Play(state, 0);
        else if (state.Contains("eye"))
        {
            if (!switchingEffect)
                animatorEye_0.Play(state);
        }
        else if (state.Contains("mouth"))
        {
            if (!switchingEffect)
                animatorMouth_0.Play(state);
        }
    }

    public void SetGrey(float value, bool tweenColor)
    {
        // All three channels take the same value and alpha stays 1, so 1 restores the untinted
        // look and 0.5 halves each channel.
        Color toColor = new Color(value, value, value);


        if (tweenColor)
        {
            imageCharacter.CrossFadeColor(toColor, 0.1f, false, false);
            imageEye_0.CrossFadeColor(toColor, 0.1f, false, false);
            imageMouth_0.CrossFadeColor(toColor, 0.1f, false, false);
            // Only the overlay image may be left unassigned.
            if (imageApaka != null)
                imageApaka.CrossFadeColor(toColor, 0.1f, false, false);

        }
        else
        {
            imageCharacter.CrossFadeColor(toColor, 0.0f, false, false);
            imageEye_0.CrossFadeColor(toColor, 0.0f, false, false);
            imageMouth_0.CrossFadeColor(toColor, 0.0f, false, false);
            if (imageApaka != null)
                imageApaka.CrossFadeColor(toColor, 0.0f, false, false);
        }
    }

    private void OnHideAnimatorComplete(object param)
    {
        SpriteRenderer spRende = param as SpriteRenderer;
        if (spRende != null)
        {
            // Alpha is zeroed before deactivation, so reactivating the object shows nothing until
            // its colour is restored.
            spRende.color = new Color(spRende.color.r, spRende.color.g, spRende.color.b, 0.0f);
            spRende.gameObject.SetActive(false);
        }
    }
}
