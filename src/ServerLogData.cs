/// <summary>
/// Pairs a user id with a line of log text.
/// </summary>
public class ServerLogData
{
    public string uid;
    public string log;
}
