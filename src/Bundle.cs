/// <summary>
/// Holds fixed app metadata: display name, version string, per-platform build numbers and the
/// bundle identifier.
/// </summary>
public static class Bundle
{
    public static readonly string name = "Flat Army";
    public static readonly string version = "3.6.0";
    public static readonly int buildNuimberiOs = 5;
    public static readonly int buildNuimberAndroid = 121;
    public static readonly string identifier = "net.dalrivex.flatarmy";
}
