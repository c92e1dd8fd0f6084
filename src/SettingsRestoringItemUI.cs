/*
 * Hides this settings row on Awake when the player has no restoration entries.
 */
using UnityEngine;

public class SettingsRestoringItemUI : MonoBehaviour
{
    private void Awake()
    {
        if (SeniaPlayerData.instance.ListRestoration.Count == 0)
        {
            gameObject.SetActive(false);
        }
    }
}
