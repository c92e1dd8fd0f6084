/// <summary>
/// Holds one index dialog line: its set, the area needed to unlock it, weight, text and animation
/// names.
/// </summary>
public class IndexDialogData
{
    public int id;
    public int indexSetId;
    public int reqAreaId;
    public int weight;
    public string text;
    public string anim_mouth_speak;
    public string anim_mouth;
    public string anim_eye;
}
