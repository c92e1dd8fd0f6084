/*
 * Lets animation events on this object play a named sound effect.
 */
using UnityEngine;

public class CoinAnimEventReceiver : MonoBehaviour
{
    public void OnAnimPlaySound(string soundName)
    {
        SoundManager.instance.PlaySound(soundName);
    }
}
