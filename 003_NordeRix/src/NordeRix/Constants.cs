/// <summary>
/// Declares launch modes, with OOBE sharing value 0 with DIRECT, plus fixed decoder identifier and
/// module-name strings.
/// </summary>
public enum eLaunchModeType
{
    LAUNCHMODE_DIRECT = 0,
    LAUNCHMODE_OOBE = LAUNCHMODE_DIRECT,
    LAUNCHMODE_SIMCHANGE,
    LAUNCHMODE_MANUAL
};

public class Constants
{
    public const string CCSDecoderGUID = "2F714B2C-4EA5-4eea-A854-454FCBDE95A2";
    public const string CCSDecoderModuleName = @"CSDecoder.dll";
}
