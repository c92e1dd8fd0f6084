/// <summary>
/// One story section of a chapter. reqId and reqValue are the partner and rank that open a sub
/// story section; dialog is the dialog category it replays.
/// </summary>
public class SectionData
{
	public int id;
	public int chapterId;
	public string title;
	public string name;
	public string dialog;
	public int reqId;
	public int reqValue;
	public string unlockText;
}
