/// <summary>
/// Loop points, in seconds of the track, for one phase of a phased music track. Once playback
/// reaches maxloop it jumps back to minLoop, so the phase repeats until the phase changes.
/// </summary>
[System.Serializable]
public class BattleMusicPhase
{
    public float minLoop;
    public float maxloop;
}
