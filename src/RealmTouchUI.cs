/*
 * Driven by animation events: the start event clears the end flag, the end event sets it and
 * closes the window, and a sound event plays the named sound.
 */
using UnityEngine;

using UnityEngine.UI;

public class RealmTouchUI : ZalvanoUIBase
{
	private bool m_animEnd;

	public bool m_AnimEnd
	{
		get
		{
			return m_animEnd;
		}
	}

	public void OnAnimatorStart()
	{
		m_animEnd = false;
	}

	public void OnAnimatorEnd()
	{
		m_animEnd = true;
		base.OnClickCloseBtn();
	}

    public void OnAnimPlaySound(string soundName) {
        SoundManager.instance.PlaySound(soundName);
    }
}
