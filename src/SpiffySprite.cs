/*
 * Builds and drives one sprite of a library item. SpiffySprite creates a child GameObject holding
 * either a static tk2dSkewSprite or, when the item lists frames, a tk2dAnimatedSkewSprite playing
 * a 30 fps clip built from those frame names. Its appearance field holds position, rotation,
 * scale, alpha, skew and visibility, and RenderAppearance pushes those values onto this transform,
 * the child's renderer and collider, and its mesh. SpiffySpriteAppearance reads those values from
 * XML attributes, with the defaults applied first, and offers copying, blending and interpolation
 * between appearances. Callers change appearance, then call RenderAppearance, optionally limited
 * to the item's tweened properties.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;
using System.Globalization;

/// <summary>
/// Init sets either _sprite or _animatedSprite, never both, depending on whether the library item
/// has frames; every other method branches on which one exists.
/// </summary>
public class SpiffySprite : MonoBehaviour {
	// Every time we activate a new sprite, make it known whether or not it should
	// be controlled by Easy Tween, or if we want to manage it on our own
	public bool overrideControl;

	/// <summary>
	/// After Init this is the same object as initialAppearance, so edits to appearance also change
	/// initialAppearance; the appearance passed to Init is copied, so the caller's instance is not
	/// shared.
	/// </summary>
	public SpiffySpriteAppearance appearance;
	private SpiffyLibraryItem _libraryItem;

	private SpiffySpriteAppearance initialAppearance;

	/// <summary>
	/// Holds the collection's inst, which the static sprite and every animation frame built in Init
	/// refer to.
	/// </summary>
	private tk2dSpriteCollectionData sourceSpriteCollectionData;
	private tk2dSkewSprite _sprite;
	private tk2dAnimatedSkewSprite _animatedSprite;
	private tk2dSpriteAnimationClip _spriteAnimationClip;

	/// <summary>
	/// The renderer is enabled only when alpha is above this value, so at 0 any alpha of 0 or below
	/// hides the sprite.
	/// </summary>
	private float visibleAlphaThreshold = 0f;
	/// <summary>
	/// None means no override, so PlayAnimation falls back to appearance.animationMode.
	/// </summary>
	private SpiffySpriteAppearance.AnimationMode animationOverrideMode = SpiffySpriteAppearance.AnimationMode.None;

	public float skewProgress = 0f;

	public tk2dAnimatedSkewSprite animatedSprite { get { return _animatedSprite; } }
	public tk2dSkewSprite sprite { get { return _sprite; } }
	public SpiffyLibraryItem libraryItem { get { return _libraryItem; } }

	/// <summary>
	/// Must run before any other method, since they all read _libraryItem or the sprite component
	/// created here. It copies the given appearance, builds the child under this transform, and
	/// ends with a full render.
	/// </summary>
	public void Init(SpiffyLibraryItem libraryItem, tk2dSpriteCollectionData spriteCollectionData, SpiffySpriteAppearance spriteAppearance) {
		_libraryItem = libraryItem;
		initialAppearance = spriteAppearance.GetCopy();
		sourceSpriteCollectionData = spriteCollectionData.inst;
		appearance = initialAppearance;

		GameObject child = new GameObject();
		child.name = "sprite";
		child.transform.parent = transform;
		// The child starts at the item's offsets; RenderAppearance later rescales this offset by
		// the appearance's scale.
		child.transform.localPosition = new Vector3(
			_libraryItem.xOffset,
			_libraryItem.yOffset,
			0
		);

		// A frame list means an animated sprite; otherwise the item's own name is looked up as a
		// single sprite id.
		if(_libraryItem.frames != null) {
			_spriteAnimationClip = new tk2dSpriteAnimationClip();
			_spriteAnimationClip.name = _libraryItem.name;
			// GotoAnimationTime converts seconds to frames at this rate.
			_spriteAnimationClip.fps = 30;
			int frameCount = _libraryItem.frames.Count;
			_spriteAnimationClip.frames = new tk2dSpriteAnimationFrame[frameCount];

			for(int frameIndex = 0; frameIndex < frameCount; frameIndex++) {
				tk2dSpriteAnimationFrame frame = new tk2dSpriteAnimationFrame();
				// Frame names are resolved to ids in the same collection, and list order becomes
				// playback order.
				string frameName = (string)_libraryItem.frames[frameIndex];

				frame.spriteCollection = sourceSpriteCollectionData;
				frame.spriteId = sourceSpriteCollectionData.GetSpriteIdByName(frameName);

				_spriteAnimationClip.frames[frameIndex] = frame;
			}

			// The clip is wrapped in a one-clip animation library on the child, so the animator
			// can only ever play this clip.
			tk2dSpriteAnimation anim = child.AddComponent<tk2dSpriteAnimation>();
			anim.clips = new tk2dSpriteAnimationClip[]{_spriteAnimationClip};
			_animatedSprite = child.AddComponent<tk2dAnimatedSkewSprite>();
			_animatedSprite.anim = anim;
			// Play followed by Stop makes this clip the current one without leaving it running;
			// PlayAnimation starts it later.
			_animatedSprite.Play(_spriteAnimationClip, 0);
			_animatedSprite.Stop();
		} else {
			// A static sprite is attached to the child using the id found under the item's name.
			_sprite = tk2dSkewSprite.AddComponent(
				child,
				sourceSpriteCollectionData,
				sourceSpriteCollectionData.GetSpriteIdByName(_libraryItem.name)
			);
		}

		// A full render, not limited to tweened properties, so every value of the initial
		// appearance is applied once.
		RenderAppearance();
	}

	/// <summary>
	/// The override persists and wins over appearance.animationMode on every later PlayAnimation
	/// until it is set back to None.
	/// </summary>
	public void OverrideAnimation(SpiffySpriteAppearance.AnimationMode overrideMode) {
		animationOverrideMode = overrideMode;
		PlayAnimation();
	}

	public void PlayAnimation() {
		SpiffySpriteAppearance.AnimationMode m;
		// Does nothing for a static sprite, or while appearance.visible is anything but 1.
		if(_animatedSprite && appearance.visible == 1) {
			m = animationOverrideMode;
			if(m == SpiffySpriteAppearance.AnimationMode.None) {
				m = appearance.animationMode;
			}

			// Continue and None match no case, so playback is left exactly as it is.
			switch(m) {
				case SpiffySpriteAppearance.AnimationMode.SingleFrame:
					_animatedSprite.Stop();
					break;
				case SpiffySpriteAppearance.AnimationMode.PlayOnce:
					// An ongoing play is only resumed if paused, so repeated calls do not rewind
					// it; a stopped clip is resumed first to clear any pause, then restarted from
					// frame 0.
					_spriteAnimationClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;

					if(_animatedSprite.Playing) {
						if(_animatedSprite.Paused) {
							_animatedSprite.Resume();
						}
					}
					else {
						_animatedSprite.Resume();
						_animatedSprite.PlayFromFrame(0);
					}
					break;
				case SpiffySpriteAppearance.AnimationMode.Loop:
					// Loop wraps the clip and starts it only when it is not already playing, so
					// repeated calls keep the current frame.
					_spriteAnimationClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;
					_animatedSprite.Resume();

					if(!_animatedSprite.Playing) {
						_animatedSprite.Play();
					}
					break;
			}
		}
	}

	public void GotoAnimationTime(float time) {
		if(_animatedSprite) {
			// Dividing by the frame length is time times fps, floored; e.g. 0.25 s at 30 fps gives
			// 7.5, so frame 7. Static sprites ignore the call.
			int frame = Mathf.FloorToInt(time / (1f / _spriteAnimationClip.fps));
			_animatedSprite.SetFrame(frame);
		}
	}

	/// <summary>
	/// Forwards the target appearance to whichever sprite component exists.
	/// </summary>
	public void SetTargetSkewPositions(SpiffySpriteAppearance targetAppearance) {
		if(_sprite) {
			_sprite.SetTargetSkewPositions(targetAppearance);
		}

		if(_animatedSprite) {
			_animatedSprite.SetTargetSkewPositions(targetAppearance);
		}
	}

	/// <summary>
	/// Forwards the current appearance to whichever sprite component exists.
	/// </summary>
	public void SetCurrentSkewPositions(SpiffySpriteAppearance currentAppearance) {
		if(_sprite) {
			_sprite.SetCurrentSkewPositions(currentAppearance);
		}

		if(_animatedSprite) {
			_animatedSprite.SetCurrentSkewPositions(currentAppearance);
		}
	}

	public void RenderAppearance() {
		// Shorthand for a render of every property.
		RenderAppearance(false);
	}

	/// <summary>
	/// With onlyTweenedProperties true, only the properties named in the item's tweenedProperties
	/// are reapplied, and scale or skew set the mesh dirty only when their values changed; with
	/// false, everything is applied and the mesh is always rebuilt.
	/// </summary>
	public void RenderAppearance(bool onlyTweenedProperties) {
		bool meshNeedsRebuild = false;
		// Starts from the renderer's current state, so a tweened-only call on an item that does
		// not tween "visible" still applies its other properties while the sprite shows.
		bool spriteIsVisible = _sprite ? _sprite.GetComponent<Renderer>().enabled : _animatedSprite && _animatedSprite.GetComponent<Renderer>().enabled;

		// visible and alpha together decide the renderer: it is shown only when visible is nonzero
		// and alpha exceeds the threshold; e.g. visible 1 with alpha 0 stays hidden.
		if(_libraryItem.tweenedProperties.Contains("visible") || !onlyTweenedProperties) {
			if(_sprite) {
				_sprite.GetComponent<Renderer>().enabled = appearance.visible != 0 && appearance.alpha > visibleAlphaThreshold;
				spriteIsVisible = _sprite.GetComponent<Renderer>().enabled;
			}
			else if(_animatedSprite) {
				_animatedSprite.GetComponent<Renderer>().enabled = appearance.visible != 0 && appearance.alpha > visibleAlphaThreshold;
				spriteIsVisible = _animatedSprite.GetComponent<Renderer>().enabled;
			}
		}

		// A hidden sprite skips all remaining work, including collider syncing and mesh rebuild,
		// so its transform and mesh stay as they were until it is rendered while shown.
		if(spriteIsVisible) {
			if(_libraryItem.tweenedProperties.Contains("alpha") || !onlyTweenedProperties) {
				if(_sprite) {
					_sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b, appearance.alpha);
					// Alpha is checked again here because it can be tweened without visible; an
					// alpha at or below the threshold hides the renderer even when visible is 1.
					_sprite.GetComponent<Renderer>().enabled = appearance.alpha > visibleAlphaThreshold;
					spriteIsVisible = _sprite.GetComponent<Renderer>().enabled;
				}
				else if(_animatedSprite) {
					_animatedSprite.color = new Color(_animatedSprite.color.r, _animatedSprite.color.g, _animatedSprite.color.b, appearance.alpha);
					_animatedSprite.GetComponent<Renderer>().enabled = appearance.alpha > visibleAlphaThreshold;
					spriteIsVisible = _animatedSprite.GetComponent<Renderer>().enabled;
				}
			}

			if(_libraryItem.tweenedProperties.Contains("rotation") || !onlyTweenedProperties) {
				// Rotation and position go on this object's transform, not the child's, so the
				// child's offset turns and moves with it.
				transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, appearance.rotation));
			}

			if(_libraryItem.tweenedProperties.Contains("x") || _libraryItem.tweenedProperties.Contains("y") || _libraryItem.tweenedProperties.Contains("z") || !onlyTweenedProperties) {
				// Tweening any one of x, y or z rewrites all three.
				transform.localPosition = new Vector3(appearance.x, appearance.y, appearance.z);
			}

			if(_libraryItem.tweenedProperties.Contains("scaleX") || _libraryItem.tweenedProperties.Contains("scaleY") || !onlyTweenedProperties) {
				Vector3 scaledPosition;
				Vector3 localScale;

				if(_sprite) {
					// The child's offset is scaled along with the sprite, so the item scales about
					// this object's origin; e.g. xOffset 10 at scaleX 2 puts the child at x 20.
					scaledPosition = new Vector3(_libraryItem.xOffset * appearance.scaleX, _libraryItem.yOffset * appearance.scaleY, 0);
					localScale = new Vector3(appearance.scaleX, appearance.scaleY, 1);

					// In tweened-only mode the assignment and rebuild are skipped when neither
					// offset nor scale changed, avoiding needless mesh rebuilds.
					if(!onlyTweenedProperties || _sprite.transform.localPosition != scaledPosition || _sprite.scale != localScale) {
						_sprite.transform.localPosition = scaledPosition;
						_sprite.scale = localScale;
						meshNeedsRebuild = true;
					}
				}
				else if(_animatedSprite) {
					scaledPosition = new Vector3(_libraryItem.xOffset * appearance.scaleX, _libraryItem.yOffset * appearance.scaleY, 0);
					localScale = new Vector3(appearance.scaleX, appearance.scaleY, 1);

					if(!onlyTweenedProperties || _animatedSprite.transform.localPosition != scaledPosition || _animatedSprite.scale != localScale) {
						_animatedSprite.transform.localPosition = scaledPosition;
						_animatedSprite.scale = localScale;
						meshNeedsRebuild = true;
					}
				}
			}

			// Skew values are copied straight from appearance and, like scale, trigger a rebuild
			// in tweened-only mode only when they differ.
			if(_libraryItem.tweenedProperties.Contains("skewX") || _libraryItem.tweenedProperties.Contains("skewY") || !onlyTweenedProperties) {
				float skewX	= appearance.skewX;
				float skewY	= appearance.skewY;

				if(_sprite) {
					if(!onlyTweenedProperties || _sprite.skewX != skewX || _sprite.skewY != skewY) {
						_sprite.skewX = skewX;
						_sprite.skewY = skewY;
						meshNeedsRebuild = true;
					}
				}
				else if(_animatedSprite) {
					if(!onlyTweenedProperties || _animatedSprite.skewX != skewX || _animatedSprite.skewY != skewY) {
						_animatedSprite.skewX = skewX;
						_animatedSprite.skewY = skewY;
						meshNeedsRebuild = true;
					}
				}
			}

			// A collider, if present, follows the renderer: enabled while shown and a trigger
			// otherwise. This block was entered before alpha was applied, so a sprite just hidden
			// by alpha still gets its collider disabled here.
			if(_sprite) {
				if(_sprite.GetComponent<Collider>()) {
					_sprite.GetComponent<Collider>().enabled = _sprite.GetComponent<Renderer>().enabled;
					_sprite.GetComponent<Collider>().isTrigger = !_sprite.GetComponent<Renderer>().enabled;
				}
			}
			else if(_animatedSprite && _animatedSprite.GetComponent<Collider>()) {
				_animatedSprite.GetComponent<Collider>().enabled = _animatedSprite.GetComponent<Renderer>().enabled;
				_animatedSprite.GetComponent<Collider>().isTrigger = !_animatedSprite.GetComponent<Renderer>().enabled;
			}

			if(meshNeedsRebuild) {
				// In tweened-only mode the rebuild also waits for appearance.visible to be
				// nonzero; skewProgress and the item offsets are set on the component before
				// RebuildMesh is called.
				if(!onlyTweenedProperties || appearance.visible != 0) {
					if(_sprite) {
						_sprite.skewProgress = appearance.skewProgress;
						_sprite.offsetX = _libraryItem.xOffset;
						_sprite.offsetY = _libraryItem.yOffset;
						_sprite.RebuildMesh();
					}
					else if(_animatedSprite) {
						_animatedSprite.skewProgress = appearance.skewProgress;
						_animatedSprite.offsetX = _libraryItem.xOffset;
						_animatedSprite.offsetY = _libraryItem.yOffset;
						_animatedSprite.RebuildMesh();
					}
				}
			}
		}
	}
}

/// <summary>
/// Holds a plain set of values; GetCopy makes an independent copy, while MatchAppearance,
/// BlendAppearance and InterpolateAppearance overwrite this instance in place.
/// </summary>
public class SpiffySpriteAppearance {
	/// <summary>
	/// Init's parsing only produces Loop, PlayOnce and SingleFrame; Continue and None come only
	/// from code that assigns them.
	/// </summary>
	public enum AnimationMode {
		Loop,
		PlayOnce,
		SingleFrame,
		Continue,
		None
	}

	public string itemName = "itemName";
	public string spriteName = "spiffySprite";
	public float rotation = 0f;
	public float x = 0;
	public float y = 0;
	public float z = 0;
	public float scaleX = 1f;
	public float scaleY = 1f;
	public float alpha = 1f;
	public float skewX = 0f;
	public float skewY = 0f;
	public float skewProgress = 0f;
	public int visible = 1;
	/// <summary>
	/// Left at Loop, the enum's first value, when no XML attribute sets it.
	/// </summary>
	public AnimationMode animationMode;

	/// <summary>
	/// Kept so this appearance can serve as defaultAppearance for another Init; GetCopy does not
	/// carry it over.
	/// </summary>
	public XmlNode xmlNode;

	/// <summary>
	/// Attributes are read from defaultAppearance first and then from config, so config wins and
	/// anything missing falls back to the default and then to the field initializer. float.Parse
	/// throws on bad text and reads the XML's numbers in the invariant culture.
	/// </summary>
	public void Init(XmlNode config, List<string> tweenedProperties, SpiffySpriteAppearance defaultAppearance) {
		xmlNode = config;

		// The default's values come from its xmlNode, not its fields, so a default whose xmlNode
		// is null, such as one made by GetCopy, adds nothing.
		if(defaultAppearance != null && defaultAppearance.xmlNode != null) {
			if(defaultAppearance.xmlNode.Attributes["item"] != null) {
				itemName = defaultAppearance.xmlNode.Attributes["item"].Value;
			}
			if(defaultAppearance.xmlNode.Attributes["name"] != null) {
				spriteName = defaultAppearance.xmlNode.Attributes["name"].Value;
			}

			if(defaultAppearance.xmlNode.Attributes["rotation"] != null) {
				// rotation, y and skewY are negated on reading; e.g. rotation="30" stores -30 and
				// y="20" stores -20.
				rotation = -float.Parse(defaultAppearance.xmlNode.Attributes["rotation"].Value, CultureInfo.InvariantCulture);
			}

			if(defaultAppearance.xmlNode.Attributes["x"] != null) {
				x = float.Parse(defaultAppearance.xmlNode.Attributes["x"].Value, CultureInfo.InvariantCulture);
			}

			if(defaultAppearance.xmlNode.Attributes["y"] != null) {
				y = -float.Parse(defaultAppearance.xmlNode.Attributes["y"].Value, CultureInfo.InvariantCulture);
			}

			if(defaultAppearance.xmlNode.Attributes["z"] != null) {
				z = float.Parse(defaultAppearance.xmlNode.Attributes["z"].Value, CultureInfo.InvariantCulture);
			}

			if(defaultAppearance.xmlNode.Attributes["scaleX"] != null) {
				scaleX = float.Parse(defaultAppearance.xmlNode.Attributes["scaleX"].Value, CultureInfo.InvariantCulture);
			}

			if(defaultAppearance.xmlNode.Attributes["scaleY"] != null) {
				scaleY = float.Parse(defaultAppearance.xmlNode.Attributes["scaleY"].Value, CultureInfo.InvariantCulture);
			}

			if(defaultAppearance.xmlNode.Attributes["alpha"] != null) {
				alpha = float.Parse(defaultAppearance.xmlNode.Attributes["alpha"].Value, CultureInfo.InvariantCulture);
			}

			if(defaultAppearance.xmlNode.Attributes["skewX"] != null) {
				skewX = float.Parse(defaultAppearance.xmlNode.Attributes["skewX"].Value, CultureInfo.InvariantCulture);
			}

			if(defaultAppearance.xmlNode.Attributes["skewY"] != null) {
				skewY = -float.Parse(defaultAppearance.xmlNode.Attributes["skewY"].Value, CultureInfo.InvariantCulture);
			}

			if(defaultAppearance.xmlNode.Attributes["visible"] != null) {
				// Only the exact text true gives 1; True, 1 or any other text gives 0.
				visible = (defaultAppearance.xmlNode.Attributes["visible"].Value == "true") ? 1 : 0;
			}

			// Text other than loop, playOnce or singleFrame leaves the previous mode in place.
			if(defaultAppearance.xmlNode.Attributes["animationMode"] != null) {
				if(defaultAppearance.xmlNode.Attributes["animationMode"].Value == "loop") {

					animationMode = AnimationMode.Loop;
				}
				if(defaultAppearance.xmlNode.Attributes["animationMode"].Value == "playOnce") {

					animationMode = AnimationMode.PlayOnce;
				}
				if(defaultAppearance.xmlNode.Attributes["animationMode"].Value == "singleFrame") {

					animationMode = AnimationMode.SingleFrame;
				}
			}
		}

		if(xmlNode.Attributes["item"] != null) {
			itemName = xmlNode.Attributes["item"].Value;
		}
		if(xmlNode.Attributes["name"] != null) {
			spriteName = xmlNode.Attributes["name"].Value;
		}

		if(xmlNode.Attributes["rotation"] != null) {
			rotation = -float.Parse(xmlNode.Attributes["rotation"].Value, CultureInfo.InvariantCulture);
		}

		if(xmlNode.Attributes["x"] != null) {
			x = float.Parse(xmlNode.Attributes["x"].Value, CultureInfo.InvariantCulture);
		}

		if(xmlNode.Attributes["y"] != null) {
			y = -float.Parse(xmlNode.Attributes["y"].Value, CultureInfo.InvariantCulture);
		}

		if(xmlNode.Attributes["z"] != null) {
			z = float.Parse(xmlNode.Attributes["z"].Value, CultureInfo.InvariantCulture);
		}

		if(xmlNode.Attributes["scaleX"] != null) {
			scaleX = float.Parse(xmlNode.Attributes["scaleX"].Value, CultureInfo.InvariantCulture);
		}

		if(xmlNode.Attributes["scaleY"] != null) {
			scaleY = float.Parse(xmlNode.Attributes["scaleY"].Value, CultureInfo.InvariantCulture);
		}

		if(xmlNode.Attributes["alpha"] != null) {
			alpha = float.Parse(xmlNode.Attributes["alpha"].Value, CultureInfo.InvariantCulture);
		}

		if(xmlNode.Attributes["skewX"] != null) {
			skewX = float.Parse(xmlNode.Attributes["skewX"].Value, CultureInfo.InvariantCulture);
		}

		if(xmlNode.Attributes["skewY"] != null) {
			skewY = -float.Parse(xmlNode.Attributes["skewY"].Value, CultureInfo.InvariantCulture);
		}

		if(xmlNode.Attributes["visible"] != null) {
			visible = (xmlNode.Attributes["visible"].Value == "true") ? 1 : 0;
		}

		if(xmlNode.Attributes["animationMode"] != null) {
			if(xmlNode.Attributes["animationMode"].Value == "loop") {

				animationMode = AnimationMode.Loop;
			}
			if(xmlNode.Attributes["animationMode"].Value == "playOnce") {

				animationMode = AnimationMode.PlayOnce;
			}
			if(xmlNode.Attributes["animationMode"].Value == "singleFrame") {

				animationMode = AnimationMode.SingleFrame;
			}
		}

		// Find simple rotations by having equal values of skew
		if(skewX == -skewY && skewX == -rotation) {
			// e.g. skewX 30, skewY -30 and rotation -30 satisfy both tests, so the skew only
			// restates the rotation and is zeroed, leaving rotation alone.
			skewX = 0f;
			skewY = 0f;
		}

		// If this is a double-skewed sprite and it tweens a skew property,
		// simplify the skew into a rotation. 
		if(skewX != 0f && skewY != 0f) {
			// e.g. rotation -10, skewX 20 and skewY 5 become rotation -5, skewX 25 and skewY 0.
			// tweenedProperties is read only when both skews are nonzero.
			if(tweenedProperties.Contains("skewX") || tweenedProperties.Contains("skewY")) {
				rotation = rotation + skewY;
				skewX = skewX + skewY;
				skewY = 0f;
			}
		}
	}

	public SpiffySpriteAppearance GetCopy() {
		// Every field but xmlNode is copied; they are numbers, enums and strings, so the copy
		// shares no mutable state with this one.
		return new SpiffySpriteAppearance() {
			itemName = this.itemName,
			spriteName = this.spriteName,
			rotation = this.rotation,
			x = this.x,
			y = this.y,
			z = this.z,
			scaleX = this.scaleX,
			scaleY = this.scaleY,
			alpha = this.alpha,
			skewX = this.skewX,
			skewY = this.skewY,
			skewProgress = this.skewProgress,
			visible = this.visible,
			animationMode = this.animationMode
		};
	}

	public void MatchAppearance(SpiffySpriteAppearance appearance) {
		// Copies every value except z and xmlNode, so this instance keeps its own z.
		this.itemName = appearance.itemName;
		this.spriteName = appearance.spriteName;
		this.rotation = appearance.rotation;
		this.x = appearance.x;
		this.y = appearance.y;
		this.scaleX = appearance.scaleX;
		this.scaleY = appearance.scaleY;
		this.alpha = appearance.alpha;
		this.skewX = appearance.skewX;
		this.skewY = appearance.skewY;
		this.skewProgress = appearance.skewProgress;
		this.visible = appearance.visible;
		this.animationMode = appearance.animationMode;
	}

	public void BlendAppearance(SpiffySpriteAppearance appearance, float factor) {
		this.itemName = appearance.itemName;
		this.spriteName = appearance.spriteName;
		// Each number moves a fraction factor of the way toward the target; e.g. x 0 toward 10 at
		// factor 0.25 gives 2.5, and a second call gives 4.375. skewProgress moves toward 1,
		// visible changes only at factor exactly 1, names and animationMode switch at once, and z
		// is left alone.
		this.rotation += (appearance.rotation - this.rotation) * factor;
		this.x += (appearance.x - this.x) * factor;
		this.y += (appearance.y - this.y) * factor;
		this.scaleX += (appearance.scaleX - this.scaleX) * factor;
		this.scaleY += (appearance.scaleY - this.scaleY) * factor;
		this.alpha += (appearance.alpha - this.alpha) * factor;
		this.skewX += (appearance.skewX - this.skewX) * factor;
		this.skewY += (appearance.skewY - this.skewY) * factor;
		this.skewProgress += (1f - this.skewProgress) * factor;
		this.visible = (factor == 1f) ? appearance.visible : this.visible;
		this.animationMode = appearance.animationMode;
	}

	public void InterpolateAppearance(SpiffySpriteAppearance appearanceA, SpiffySpriteAppearance appearanceB, float factor) {
		// Unlike BlendAppearance, the result depends only on A, B and factor: 0 gives A, 1 gives
		// B, 0.5 the midpoint. skewProgress is set to factor itself, visible and animationMode
		// take A's values until factor reaches 1, and names and z are left unchanged.
		this.rotation = appearanceA.rotation + (appearanceB.rotation - appearanceA.rotation) * factor;
		this.x = appearanceA.x + (appearanceB.x - appearanceA.x) * factor;
		this.y = appearanceA.y + (appearanceB.y - appearanceA.y) * factor;
		this.scaleX = appearanceA.scaleX + (appearanceB.scaleX - appearanceA.scaleX) * factor;
		this.scaleY = appearanceA.scaleY + (appearanceB.scaleY - appearanceA.scaleY) * factor;
		this.alpha = appearanceA.alpha + (appearanceB.alpha - appearanceA.alpha) * factor;
		this.skewX = appearanceA.skewX + (appearanceB.skewX - appearanceA.skewX) * factor;
		this.skewY = appearanceA.skewY + (appearanceB.skewY - appearanceA.skewY) * factor;
		this.skewProgress = factor;
		this.visible = (factor < 1f) ? appearanceA.visible : appearanceB.visible;
		this.animationMode = (factor < 1f) ? appearanceA.animationMode : appearanceB.animationMode;
	}
}
