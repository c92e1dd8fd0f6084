/// <summary>
/// Strength of a camera shake; each has its amounts and time in SeniaDefineScriptableObject.
/// </summary>
public enum ShakeCameraParam
{
    Low,
    Medium,
    High,
}
