/// <summary>
/// A key of a sequence: the pose shown at that time (seconds from the sequence's start).
/// </summary>
public class SpiffySequencePose {
	public string pose;
	public float time;
}
