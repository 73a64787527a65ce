/// <summary>
/// One slime or stink trail cell left by an enemy; ParticleTrail copies it out, counts its duration
/// down and writes it back.
/// </summary>
public struct TrailDuration
{
    public float duration;
    public string type;
    public int x;
    public int y;
}
