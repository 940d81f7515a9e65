/// <summary>
/// Video zone kinds with explicit values, so their numbers stay fixed even if members are
/// reordered.
/// </summary>
public enum ADCVideoZoneType
{ 
    None = 0,
    Interstitial = 1,
    V4VC = 2
}
