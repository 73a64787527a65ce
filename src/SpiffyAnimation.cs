/*
 * Awake fills its tables in a fixed order (library, parts with their defaults, groups, poses,
 * sequences), and each stage looks up earlier ones by name, so a name missing from an earlier
 * stage throws KeyNotFoundException. StartSequence resets the clock and points each part's skew
 * from its current look toward the first key pose. Update then either runs the blend-in or
 * advances the clock and calls ShowTime. keyIndex remembers the last key shown, so skew endpoints
 * and part animations restart only when the key changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// The player's layered animation. Awake reads the data (a TextAsset of XML: library items, the
/// sprite parts with their default look, groups of parts, poses and sequences), makes one
/// SpiffySprite child per part and starts startSequence. Each frame the current sequence moves
/// every part from one key pose toward the next; a sequence that does not loop moves on to its
/// nextSequence when it ends.
/// </summary>
public class SpiffyAnimation : MonoBehaviour {
	/// <summary>
	/// Passed to Resources.Load, so it is relative to a Resources folder and has no file extension.
	/// </summary>
	public string dataPath = "Spiffy/Phil";
	public tk2dSpriteCollectionData spriteCollection;
	public string startSequence = "Idle";
	/// <summary>Seconds a sequence started without a blend time takes to blend in.</summary>
	public float defaultBlendTime = 0.1f;

	public SpiffySequenceDef currentSequence;
	/// <summary>Built by Awake; not copied by Instantiate, so each player has its own.</summary>
	[System.NonSerialized]
	public Dictionary<string, SpiffyGroup> groups = new Dictionary<string, SpiffyGroup>();

	private Dictionary<string, SpiffySprite> parts = new Dictionary<string, SpiffySprite>();
	private Dictionary<string, Dictionary<string, SpiffySpriteAppearance>> poses = new Dictionary<string, Dictionary<string, SpiffySpriteAppearance>>();
	private Dictionary<string, SpiffySequenceDef> sequences = new Dictionary<string, SpiffySequenceDef>();
	private float sequenceTime;
	/// <summary>
	/// -1 means no key shown yet, so the next ShowTime treats its key as new.
	/// </summary>
	private int keyIndex = -1;
	/// <summary>
	/// Seconds of blend-in left; while above zero, Update blends instead of advancing sequenceTime.
	/// </summary>
	private float blendLeft;
	private bool paused;

	void Awake() {
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(((TextAsset)Resources.Load(dataPath)).text);
		XmlElement root = doc.DocumentElement;

		Dictionary<string, SpiffyLibraryItem> library = new Dictionary<string, SpiffyLibraryItem>();
		foreach (XmlElement node in root.SelectNodes("library/item")) {
			SpiffyLibraryItem item = new SpiffyLibraryItem();
			item.name = node.GetAttribute("name");
			item.xOffset = Number(node, "xOffset");
			item.yOffset = Number(node, "yOffset");
			// GetAttribute gives an empty string for a missing attribute, so such items keep an
			// empty tweened list.
			if (node.GetAttribute("tweened") != string.Empty)
				item.tweenedProperties.AddRange(node.GetAttribute("tweened").Split(','));
			XmlNodeList frames = node.SelectNodes("frame");
			if (frames.Count > 0) {
				item.frames = new ArrayList();
				foreach (XmlElement frame in frames)
					item.frames.Add(frame.GetAttribute("name"));
			}
			library[item.name] = item;
		}

		Dictionary<string, SpiffySpriteAppearance> defaults = new Dictionary<string, SpiffySpriteAppearance>();
		foreach (XmlElement node in root.SelectNodes("sprites/sprite")) {
			SpiffySpriteAppearance look = new SpiffySpriteAppearance();
			// The item must already be in the library read above.
			SpiffyLibraryItem item = library[node.GetAttribute("item")];
			look.Init(node, item.tweenedProperties, null);
			defaults[look.spriteName] = look;

			GameObject obj = new GameObject(look.spriteName);
			obj.transform.parent = transform;
			obj.transform.localPosition = Vector3.zero;
			SpiffySprite part = obj.AddComponent<SpiffySprite>();
			part.Init(item, spriteCollection, look);
			parts[look.spriteName] = part;
		}

		foreach (XmlElement node in root.SelectNodes("groups/group")) {
			SpiffyGroup group = new SpiffyGroup();
			// Trim allows names listed as "a, b"; each must name a part built above.
			foreach (string name in node.GetAttribute("sprites").Split(','))
				group.sprites.Add(parts[name.Trim()]);
			groups[node.GetAttribute("name")] = group;
		}

		foreach (XmlElement node in root.SelectNodes("poses/pose")) {
			Dictionary<string, SpiffySpriteAppearance> pose = new Dictionary<string, SpiffySpriteAppearance>();
			// Each pose starts from every default look, so a pose need only list the sprites that
			// differ from it.
			foreach (KeyValuePair<string, SpiffySpriteAppearance> look in defaults)
				pose[look.Key] = look.Value;
			foreach (XmlElement spriteNode in node.SelectNodes("sprite")) {
				SpiffySpriteAppearance fallback = defaults[spriteNode.GetAttribute("name")];
				SpiffySpriteAppearance look = new SpiffySpriteAppearance();
				look.Init(spriteNode, parts[fallback.spriteName].libraryItem.tweenedProperties, fallback);
				pose[look.spriteName] = look;
			}
			poses[node.GetAttribute("name")] = pose;
		}

		foreach (XmlElement node in root.SelectNodes("sequences/sequence")) {
			SpiffySequenceDef sequence = new SpiffySequenceDef();
			sequence.name = node.GetAttribute("name");
			// Only the exact text "true" loops; "True" does not.
			sequence.loop = node.GetAttribute("loop") == "true";
			sequence.nextSequence = node.GetAttribute("nextSequence");
			sequence.startPose = node.GetAttribute("startPose");
			sequence.duration = Number(node, "duration");
			sequence.sequencePoses = new List<SpiffySequencePose>();
			foreach (XmlElement key in node.SelectNodes("key")) {
				SpiffySequencePose sequencePose = new SpiffySequencePose();
				sequencePose.pose = key.GetAttribute("pose");
				sequencePose.time = Number(key, "time");
				sequence.sequencePoses.Add(sequencePose);
			}
			sequences[sequence.name] = sequence;
		}

		// Blend time 0, so the parts snap to the first pose at start.
		StartSequence(startSequence, 0);
	}

	private static float Number(XmlElement node, string attribute) {
		string value = node.GetAttribute(attribute);
		// Invariant culture parses "0.5" the same under any locale; a missing attribute gives 0,
		// and non-numeric text throws FormatException.
		return value == string.Empty ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
	}

	public void StartSequence(string name) {
		StartSequence(name, defaultBlendTime);
	}

	/// <summary>
	/// Starts the named sequence from its start. With a blend time the parts ease from how they
	/// look now to the sequence's first pose; with 0 they snap to it.
	/// </summary>
	public void StartSequence(string name, float blendTime) {
		SpiffySequenceDef sequence;
		// An unknown name leaves the current sequence playing.
		if (!sequences.TryGetValue(name, out sequence)) {
			Debug.LogWarning("SpiffyAnimation: no sequence named " + name);
			return;
		}
		currentSequence = sequence;
		sequenceTime = 0f;
		keyIndex = -1;
		blendLeft = blendTime;
		paused = false;

		// The first key's pose, or startPose when the sequence has no keys.
		Dictionary<string, SpiffySpriteAppearance> first = PoseAt(0);
		foreach (SpiffySprite part in parts.Values) {
			SpiffySpriteAppearance target = first[part.appearance.spriteName];
			// The skew runs from the part's look now to the first pose's.
			part.SetCurrentSkewPositions(part.appearance);
			part.SetTargetSkewPositions(target);
			if (blendTime <= 0f)
				part.appearance.BlendAppearance(target, 1f);
			part.RenderAppearance();
			part.PlayAnimation();
		}
	}

	public void PauseSequence() {
		paused = true;
	}

	public void ShowGroup(string name) {
		SetGroupActive(name, true);
	}

	public void HideGroup(string name) {
		SetGroupActive(name, false);
	}

	private void SetGroupActive(string name, bool active) {
		// An unknown group name throws KeyNotFoundException.
		foreach (SpiffySprite part in groups[name].sprites)
			part.gameObject.SetActive(active);
	}

	private Dictionary<string, SpiffySpriteAppearance> PoseAt(int key) {
		List<SpiffySequencePose> keys = currentSequence.sequencePoses;
		// The key is clamped to the list, e.g. with 3 keys, 5 reads index 2 and -1 reads index 0.
		string poseName = keys.Count > 0 ? keys[System.Math.Max(0, System.Math.Min(key, keys.Count - 1))].pose : currentSequence.startPose;
		return poses[poseName];
	}

	void Update() {
		if (paused || currentSequence == null)
			return;

		float dt = Time.deltaTime;
		if (blendLeft > 0f) {
			// The share of the remaining blend time this frame uses: with blendLeft 0.1 and dt
			// 0.02 the factor is 0.2, then 0.02/0.08 = 0.25 on the next frame.
			float factor = Mathf.Clamp01(dt / blendLeft);
			blendLeft -= dt;
			Dictionary<string, SpiffySpriteAppearance> first = PoseAt(0);
			foreach (SpiffySprite part in parts.Values) {
				// Once the time runs out the factor is 1, so the blend ends exactly on the pose.
				part.appearance.BlendAppearance(first[part.appearance.spriteName], blendLeft > 0f ? factor : 1f);
				part.skewProgress = part.appearance.skewProgress;
				part.RenderAppearance(true);
			}
			// The sequence clock stays at 0 until the blend is done.
			return;
		}

		sequenceTime += dt;
		if (sequenceTime >= currentSequence.duration) {
			// The duration check avoids a float modulo by zero, which gives NaN; e.g. duration 1
			// and time 1.25 wrap to 0.25, and keyIndex is reset so the first key counts as new.
			if (currentSequence.loop && currentSequence.duration > 0f) {
				sequenceTime %= currentSequence.duration;
				keyIndex = -1;
			} else {
				// Without a nextSequence the last pose is shown again each frame while
				// sequenceTime keeps growing.
				ShowTime(currentSequence.duration);
				if (currentSequence.nextSequence != string.Empty)
					StartSequence(currentSequence.nextSequence, 0);
				return;
			}
		}
		ShowTime(sequenceTime);
	}

	/// <summary>
	/// Puts every part where the sequence has it at this time, between the key before and the
	/// key after.
	/// </summary>
	private void ShowTime(float time) {
		List<SpiffySequencePose> keys = currentSequence.sequencePoses;
		int key = 0;
		// Finds the last key at or before the time: keys at 0, 0.5 and 1.0 with time 0.7 give key
		// 1, next 2, span 0.5, factor 0.4.
		while (key + 1 < keys.Count && keys[key + 1].time <= time)
			key++;
		// On the last key, next equals key, so span is 0 and factor 1. With no keys, next is -1
		// and both PoseAt calls give startPose.
		int next = System.Math.Min(key + 1, keys.Count - 1);
		float span = next > key ? keys[next].time - keys[key].time : 0f;
		float factor = span > 0f ? Mathf.Clamp01((time - keys[key].time) / span) : 1f;

		Dictionary<string, SpiffySpriteAppearance> from = PoseAt(key), to = PoseAt(next);
		foreach (SpiffySprite part in parts.Values) {
			string name = part.appearance.spriteName;
			// Skew endpoints are reset, and part animations restarted, only when a new key begins;
			// between keys only the factor moves.
			if (key != keyIndex) {
				part.SetCurrentSkewPositions(from[name]);
				part.SetTargetSkewPositions(to[name]);
			}
			part.appearance.InterpolateAppearance(from[name], to[name], factor);
			part.skewProgress = factor;
			part.RenderAppearance(true);
			if (key != keyIndex)
				part.PlayAnimation();
		}
		keyIndex = key;
	}
}

/// <summary>
/// A named set of the animation's parts that the game shows or hides together.
/// </summary>
public class SpiffyGroup {
	public List<SpiffySprite> sprites = new List<SpiffySprite>();
}
