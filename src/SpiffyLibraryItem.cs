using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One part of the layered animation's library: its sprite name, the frame names when it is
/// animated (null for a static sprite), the properties its poses tween, and its offset from the
/// pose origin.
/// </summary>
public class SpiffyLibraryItem {
	public string name;
	public ArrayList frames;
	public List<string> tweenedProperties = new List<string>();
	public float xOffset;
	public float yOffset;
}
