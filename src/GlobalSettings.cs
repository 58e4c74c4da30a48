/// <summary>
/// Holds the volume multiplier shared by LevelManager and AudioControl.
/// </summary>
public abstract class GlobalSettings
{
    public static float VolumeMultiplier;
}
