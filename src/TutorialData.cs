/*
 * Holds one tutorial entry: target name, arrow type, arrow and window positions, and text.
 */
using UnityEngine;

/// <summary> 튜토리얼 데이터 </summary>
public class TutorialData
{
    public int id;
    public string targetname;
    public TutorialTable.ArrowType arrow;
    public Vector2 arrowPosition;
    public Vector2 windowsPosition;
    public string text;
}
