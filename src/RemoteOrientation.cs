/// <summary>
/// How the Apple TV remote is held; stored as an int in PlayerPrefs, 0 when none is stored.
/// </summary>
public enum RemoteOrientation
{
    Native,
    Left,
    Right
}
