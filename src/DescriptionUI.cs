using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small title and description window ("UI/ui_description") placed at a given position.
/// </summary>
public class DescriptionUI : ZalvanoUIBase
{
    public Text textTitle;
    public Text textDescription;
    public RectTransform window;

    public void Setup(string title, string description, Vector3 position)
    {
        textTitle.text = title;
        textDescription.text = description;
        window.position = position;
    }
}
