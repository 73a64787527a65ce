/*
 * Holds the data for one named sequence: its poses, start pose, duration, looping and follow-on
 * sequence.
 */
using System.Collections.Generic;

public class SpiffySequenceDef {
	public string name;
	public bool loop;
	public string nextSequence;
	public string startPose;
	public List<SpiffySequencePose> sequencePoses;
	public float duration;
}
