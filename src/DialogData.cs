/// <summary>
/// Holds one dialog row: id, category, type, note, six generic value columns, and two value columns
/// each for English, Japanese, Simplified Chinese and Korean.
/// </summary>
public class DialogData 
{
    public string id;
    public string category;
    public string type;
    public string note;
    public string value0;
    public string value1;
    public string value2;
    public string value3;
    public string value4;
    public string value5;
    public string english_value0;
    public string english_value1;
    public string japanese_value0;
    public string japanese_value1;
    public string chinese_cn_value0;
    public string chinese_cn_value1;
    public string korean_value0;
    public string korean_value1;
}
