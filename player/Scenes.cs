using UnityEngine;

/// <summary>
/// The root objects each scene holds, with their components, as the scene files would place
/// them (one line a root: name, components, field=value). The scene files themselves are not
/// written; see DESIGN.md.
/// </summary>
public static class Scenes
{
    public static void Define()
    {
        Host.DefineScene("Bootup",
            "UIManager  UIManager",
            "BootupScene  BootupScene",
            "ZalvanoACTkManager  ZalvanoACTkManager",
            "IAPManager  IAPManager",
            "PermanentUI  PermanentUI DontDestroyOnLoad  textViolet.m_Text=0");
        Host.DefineScene("HomeTop",
            "HomeTopController  HomeTopController  homeTopUI.objBP=5 homeTopUI.textCharaDialog=+SeniaTypewriterEffect");
        Host.DefineScene("Battle");
        Host.DefineScene("Switch");
    }
}
