/*
 * Relays animation event callbacks to the linked ShopChestUI, which reveals the reward, finishes
 * the hide of the second layout and, at the end, re-enables touch and shows the extra item
 * message; sounds go through SoundManager.
 */
using UnityEngine;

public class ShopChestUIAnimEvent : MonoBehaviour {

	public ShopChestUI shopChestUI;

    private const string SOUND_START = "Chest_star";

	public void OnAnimationShowReward() {
		shopChestUI.ActiveReward ();
	}

	public void OnAnimatioHideLayout2() {
		shopChestUI.HideLayout2AnimDone ();
	}

	public void OnAnimationEnd() {
		shopChestUI.CanTouch = true;
		shopChestUI.extraItemMsg.gameObject.SetActive (true);
	}

    public void OnAnimPlaySound (string soundName)  {
        SoundManager.instance.PlaySound (soundName);
    }

    public void OnAnimPlayStarsSound (int idx)  {
        // The star sound plays only for the indices the chest UI accepts.
        if (shopChestUI.CanPlayStarSound (idx))  {
            SoundManager.instance.PlaySound (SOUND_START);
        }
    }

}
