/*
 * Story selection menu whose two buttons fade out the current UI, then open either the main story
 * or the sub story UI from its prefab path, with no setup done on the new screen.
 */
using UnityEngine;

public class SelectStoryMenuUI : ZalvanoUIBase
{
    public void OnClickMainStory()
    {
        UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
        UIManager.instance.OpenUI<StoryUI>("UI/ui_story", comp =>
        {

        }, UIManager.TransferEffect.FADE);
    }

    public void OnClickSubStory()
    {
        UIManager.instance.CloseCurrentUI(null, UIManager.TransferEffect.FADE);
        UIManager.instance.OpenUI<SubStoryUI>("UI/ui_sub_story", comp =>
        {

        }, UIManager.TransferEffect.FADE);
    }
}
