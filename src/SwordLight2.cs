/*
 * Animation-event receiver that plays a named sound, or sends an event asking for a named particle
 * to play.
 */
using UnityEngine;

public class SwordLight2 : MonoBehaviour
{
    public void OnAnimPlaySound(string soundName)
    {
        SoundManager.instance.PlaySound(soundName);
    }

    public void OnAnimPlayParticle(string particleName)
    {
        EventManager.instance.SendEvent(EventManager.EventID.PlayParticle, particleName);
    }
}
