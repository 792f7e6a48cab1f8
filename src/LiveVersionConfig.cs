/// <summary>
/// Configuration: the newest released version; a higher number than the bundle version means
/// this build is out of date.
/// </summary>
public class LiveVersionConfig
{

    [JsonSerializable("versionNumber")]
    public int VersionNumber { get; set; }
}
