/// <summary>
/// Holds one index set row: name, order, visibility, type, requirement, auto-switch area, image
/// with offset, and background music.
/// </summary>
public class IndexSetData
{
    public int id;
    public string name;
    public int order;
    public int visible;
    public IndexSetTable.IndexSetType type;
    public IndexSetTable.ReqType reqType;
    public int reqId;
    public int autoSwitchByAreaId;
    public string icon;
    public string image;
    public UnityEngine.Vector2 imageOffset;
    public string bgm;
}
