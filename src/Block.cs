/*
 * Runs one grid block that can be set up as a static breakable block, as a block the player
 * pushes, or as a block that patrols back and forth on its own. The start methods rebuild the
 * block's child decorations (shadows, slime, spikes), clear its cell's object layer in the level
 * loader's tileMap, and add a trigger collider with a kinematic rigidbody. Pushes and patrol steps
 * each move one cell per coroutine. Each step tests the next cell against a list of blocking
 * object-layer values and against raycasts, lerps the transform for about half a second, updates x
 * and y at the halfway point, then checks whether the new cell is a switch. CalcDamage lowers hp
 * by a per-material weapon value, updates a crack sprite and calls KillBlock once hp reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour {
	
	// General
	[System.NonSerialized, HideInInspector] public int x;
	[System.NonSerialized, HideInInspector] public int y;
	[System.NonSerialized, HideInInspector] public string objectType;
	[System.NonSerialized, HideInInspector] public bool pushable;
	[System.NonSerialized, HideInInspector] public bool isMoving;
	/// <summary>
	/// Direction codes used throughout: 1 is y+1, 2 is x+1, 3 is y-1 and 4 is x-1. TravelDirection
	/// stays 0 unless StartMovement sets it, and KillBlock uses that 0 to recognise a static block.
	/// </summary>
	[System.NonSerialized, HideInInspector] public int TravelDirection;
	[System.NonSerialized, HideInInspector] public int CurrentDirection;
	/// <summary>
	/// Opposite of TravelDirection, set in StartMovement and used when a patrolling block turns
	/// around.
	/// </summary>
	private int ReturnDirection;
	/// <summary>
	/// hp of -1 makes CalcDamage skip hp tracking, except for zero-damage hits on Wood.
	/// </summary>
	[System.NonSerialized, HideInInspector] public int maxhp = -1;
	[System.NonSerialized, HideInInspector] public int hp = -1;
	[System.NonSerialized, HideInInspector] public bool isPushing;
	/// <summary>
	/// Trigger box added to the "PreCollider" child only for vertical moves. It is shrunk every
	/// frame of the slide and destroyed when the step ends or is refused.
	/// </summary>
	private BoxCollider preCollider;
	/// <summary>
	/// Number of cells in the patrol path. A value of -1 makes Movement reverse only when blocked,
	/// with no fixed end points.
	/// </summary>
	private int TravelLength;
	private int startX;
	private int startY;
	private int endX;
	private int endY;
	/// <summary>
	/// Seconds Movement waits before starting the step that follows a turn or a blocked attempt.
	/// </summary>
	private float changeDelay = 1f;
	/// <summary>
	/// Index Direction-1 is set to 1 once a spike child exists on that face, so StartMovement does
	/// not add a second one.
	/// </summary>
	private int[] CreatedSpikes = new int[4];
	
	[System.NonSerialized, HideInInspector] public Scoring scoring;
	[System.NonSerialized, HideInInspector] public LevelLoader levelLoader;
	
	/// <summary>
	/// Turns the block into a pushable one at cell (posx, posy). It needs a LevelLoader in the
	/// scene and a tk2dSprite on this object.
	/// </summary>
	public void StartPushable(int posx, int posy) {
		
		levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;
		isPushing = false;
		pushable = true;
		x = posx;
		y = posy;
		if (GetComponent<tk2dSprite>().GetCurrentSpriteDef().name.IndexOf("Steel") != -1) {
			GetComponent<tk2dSprite>().SetSprite("Steel_"+levelLoader.tileSet+"_38");
		}
		else if (GetComponent<tk2dSprite>().GetCurrentSpriteDef().name.IndexOf("Grass") != -1) {
			GetComponent<tk2dSprite>().SetSprite("Grass_1_1");
		}
		// Destroy takes effect at the end of the frame, so the old children are still listed
		// during these loops. The new "Shadow" children are created afterwards and are not
		// affected.
		foreach (Transform child in transform) {
			if (child.name == "Shadow") {
				Destroy(child.gameObject);
			}
		}
		foreach (Transform child in transform) {
			if (child.name.IndexOf("Spike") != -1) {
				Destroy(child.gameObject);
			}
		}
		
		// Empty child that PushMovement and Movement later give a BoxCollider for vertical moves.
		GameObject precoll = new GameObject("PreCollider");
		precoll.transform.parent = transform;
		precoll.transform.localPosition = Vector3.zero;
		precoll.layer = 13;
		
		GameObject shadow;
		tk2dSprite sprite;
		int shadowX = 8;
		int shadowY = -70;
		// One tile (128 units) below the upper shadow, giving -198.
		int lowerShadowY = shadowY - 128;
		
		shadow = new GameObject("Shadow");
		shadow.transform.parent = transform;
		shadow.transform.localPosition = new Vector3(shadowX, shadowY, 512);
		shadow.AddComponent<tk2dSprite>();
		sprite = shadow.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "shadows_01");
		sprite.SortingOrder = 0;

		shadow = new GameObject("Shadow");
		shadow.transform.parent = transform;
		shadow.transform.localPosition = new Vector3(shadowX, lowerShadowY, 512);
		shadow.AddComponent<tk2dSprite>();
		sprite = shadow.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "shadows_03");
		sprite.SortingOrder = 0;

		shadow = new GameObject("Shadow");
		shadow.transform.parent = transform;
		shadow.transform.localPosition = new Vector3(shadowX, lowerShadowY, 512);
		shadow.AddComponent<tk2dSprite>();
		sprite = shadow.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "shadows_07");
		sprite.SortingOrder = 0;
		
		GameObject slime = new GameObject("Slime");
		slime.transform.parent = transform;
		// 192/3 is integer division giving 64, which centres the slime horizontally on a 128-wide
		// tile. Random.Range with ints excludes the upper bound, so the sprite is Slime_1 to
		// Slime_4.
		slime.transform.localPosition = new Vector3(192/3, -180, -0.1f);
		slime.AddComponent<tk2dSprite>();
		sprite = slime.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "Slime_" + Random.Range(1,5));
		sprite.SortingOrder = 0;

		slime = new GameObject("Slime");
		slime.transform.parent = transform;
		slime.transform.localPosition = new Vector3(192/3, -135, 0.1f);
		slime.AddComponent<tk2dSprite>();
		sprite = slime.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "Slime_Back_wider");
		sprite.SortingOrder = 0;
		
		// The block's start cell is cleared in the tile map. From here on the block's position
		// lives only in x and y and in its transform.
		levelLoader.tileMap[x, y].objectLayer = 0;
		levelLoader.tileMap[x, y].objectSprite = null;
		
		// Spike faces come from the background tile under the block at its start cell.
		CalculateSpikes();
		
		// The box is a trigger covering 124 by 180 units. Unity only sends trigger events when one
		// of the two colliders has a rigidbody, so one is added here as kinematic and without
		// gravity, and the transform moves it.
		gameObject.AddComponent<BoxCollider>();
		BoxCollider bc = GetComponent<BoxCollider>();
		bc.isTrigger = true;
		bc.size = new Vector3(124, 180, 512);
		
		gameObject.AddComponent<Rigidbody>();
		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Rigidbody>().useGravity = false;
	}
	
	/// <summary>
	/// Only replaces the three shadow children. It uses the levelLoader field, which must already
	/// be assigned; within this class only StartPushable and StartMovement assign it.
	/// </summary>
	public void StartStenchman() {
		foreach (Transform child in transform) {
			if (child.name == "Shadow") {
				Destroy(child.gameObject);
			}
		}
		
		GameObject shadow;
		tk2dSprite sprite;
		int shadowX = 8;
		int shadowY = -70;
		int lowerShadowY = shadowY - 128;
		
		shadow = new GameObject("Shadow");
		shadow.transform.parent = transform;
		shadow.transform.localPosition = new Vector3(shadowX, shadowY, 512);
		shadow.AddComponent<tk2dSprite>();
		sprite = shadow.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "shadows_01");
		sprite.SortingOrder = 0;

		shadow = new GameObject("Shadow");
		shadow.transform.parent = transform;
		shadow.transform.localPosition = new Vector3(shadowX, lowerShadowY, 512);
		shadow.AddComponent<tk2dSprite>();
		sprite = shadow.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "shadows_03");
		sprite.SortingOrder = 0;

		shadow = new GameObject("Shadow");
		shadow.transform.parent = transform;
		shadow.transform.localPosition = new Vector3(shadowX, lowerShadowY, 512);
		shadow.AddComponent<tk2dSprite>();
		sprite = shadow.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "shadows_07");
		sprite.SortingOrder = 0;
	}
	
	/// <summary>
	/// Sets up a patrolling block at (posx, posy) that moves Amount cells in Direction and back,
	/// and starts the first step immediately.
	/// </summary>
	public void StartMovement(int posx, int posy, int Direction, int Amount) {
		
		levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;
		isPushing = false;
		pushable = false;
		x = posx;
		y = posy;
		TravelDirection = Direction;
		TravelLength = Amount;
		startX = posx;
		startY = posy;
		if (GetComponent<tk2dSprite>().GetCurrentSpriteDef().name.IndexOf("Steel") != -1) {
			GetComponent<tk2dSprite>().SetSprite("Steel_"+levelLoader.tileSet+"_38");
		}
		else if (GetComponent<tk2dSprite>().GetCurrentSpriteDef().name.IndexOf("Grass") != -1) {
			GetComponent<tk2dSprite>().SetSprite("Grass_1_1");
		}
		foreach (Transform child in transform) {
			if (child.name == "Shadow") {
				Destroy(child.gameObject);
			}
		}
		foreach (Transform child in transform) {
			if (child.name.IndexOf("Spike") != -1) {
				Destroy(child.gameObject);
			}
		}
		
		GameObject precoll = new GameObject("PreCollider");
		precoll.transform.parent = transform;
		precoll.transform.localPosition = Vector3.zero;
		precoll.layer = 13;
		
		GameObject shadow;
		tk2dSprite sprite;
		int shadowX = 8;
		int shadowY = -70;
		int lowerShadowY = shadowY - 128;
		
		shadow = new GameObject("Shadow");
		shadow.transform.parent = transform;
		shadow.transform.localPosition = new Vector3(shadowX, shadowY, 512);
		shadow.AddComponent<tk2dSprite>();
		sprite = shadow.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "shadows_01");
		sprite.SortingOrder = 0;

		shadow = new GameObject("Shadow");
		shadow.transform.parent = transform;
		shadow.transform.localPosition = new Vector3(shadowX, lowerShadowY, 512);
		shadow.AddComponent<tk2dSprite>();
		sprite = shadow.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "shadows_03");
		sprite.SortingOrder = 0;

		shadow = new GameObject("Shadow");
		shadow.transform.parent = transform;
		shadow.transform.localPosition = new Vector3(shadowX, lowerShadowY, 512);
		shadow.AddComponent<tk2dSprite>();
		sprite = shadow.GetComponent<tk2dSprite>();
		sprite.SetSprite(levelLoader.GameCollection, "shadows_07");
		sprite.SortingOrder = 0;
		
		// Computes the far end of the path and the reverse direction. For example, start (5,4),
		// Direction 2 and Amount 3 give end (8,4) with ReturnDirection 4.
		if (TravelDirection == 1) {
			ReturnDirection = 3;
			endX = startX;
			endY = startY+TravelLength;
		}
		else if (TravelDirection == 2) {
			ReturnDirection = 4;
			endX = startX+TravelLength;
			endY = startY;
		}
		else if (TravelDirection == 3) {
			ReturnDirection = 1;
			endX = startX;
			endY = startY-TravelLength;
		}
		else if (TravelDirection == 4) {
			ReturnDirection = 2;
			endX = startX-TravelLength;
			endY = startY;
		}
		
		levelLoader.tileMap[x, y].objectLayer = 0;
		levelLoader.tileMap[x, y].objectSprite = null;
		
		CalculateSpikes();
		
		// Makes sure the moving block has spikes on both faces along its travel axis. A vertical
		// mover gets up and down spikes and a horizontal mover gets right and left spikes, unless
		// the background already produced them.
		if (TravelDirection == 1 || TravelDirection == 3) {
			if (CreatedSpikes[0] == 0) { CreateSpikes(1); }
			if (CreatedSpikes[2] == 0) { CreateSpikes(3); }
		}
		else if (TravelDirection == 2 || TravelDirection == 4) {
			if (CreatedSpikes[1] == 0) { CreateSpikes(2); }
			if (CreatedSpikes[3] == 0) { CreateSpikes(4); }
		}
		
		gameObject.AddComponent<BoxCollider>();
		BoxCollider bc = GetComponent<BoxCollider>();
		bc.isTrigger = true;
		bc.size = new Vector3(124, 180, 512);
		
		gameObject.AddComponent<Rigidbody>();
		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Rigidbody>().useGravity = false;
		
		StartCoroutine(Movement(TravelDirection));
	}
	
	/// <summary>
	/// Maps the background layer of the current cell to the set of faces that get spikes. Any value
	/// not listed produces no spikes.
	/// </summary>
	private void CalculateSpikes() {
		bool Up = false;
		bool Right = false;
		bool Down = false;
		bool Left = false;
		
		if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeAll) { // All
			Up = true;
			Right = true;
			Down = true;
			Left = true;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeD) {
			Up = false;
			Right = false;
			Down = true;
			Left = false;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeDL) {
			Up = false;
			Right = false;
			Down = true;
			Left = true;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeL) {
			Up = false;
			Right = false;
			Down = false;
			Left = true;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeR) {
			Up = false;
			Right = true;
			Down = false;
			Left = false;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeRD) {
			Up = false;
			Right = true;
			Down = true;
			Left = false;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeRDL) { // Down Left Right
			Up = false;
			Right = true;
			Down = true;
			Left = true;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeRL) {
			Up = false;
			Right = true;
			Down = false;
			Left = true;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeU) {
			Up = true;
			Right = false;
			Down = false;
			Left = false;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeUD) {
			Up = true;
			Right = false;
			Down = true;
			Left = false;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeUDL) { // All except right
			Up = true;
			Right = false;
			Down = true;
			Left = true;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeUL) {
			Up = true;
			Right = false;
			Down = false;
			Left = true;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeUR) {
			Up = true;
			Right = true;
			Down = false;
			Left = false;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeURD) {
			Up = true;
			Right = true;
			Down = true;
			Left = false;
		}
		else if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tSpikeURL) { // All except Down
			Up = true;
			Right = true;
			Down = false;
			Left = true;
		}
		
		if (Up)    { CreateSpikes(1); }
		if (Right) { CreateSpikes(2); }
		if (Down)  { CreateSpikes(3); }
		if (Left)  { CreateSpikes(4); }
	}
	
	/// <summary>
	/// Adds one spike child on the face given by Direction, which must be 1 to 4 because it indexes
	/// CreatedSpikes at Direction-1. Each spike carries its own trigger box sized from the sprite
	/// bounds.
	/// </summary>
	private void CreateSpikes(int Direction) {
		GameObject spike;
		tk2dSprite sprite;
		BoxCollider bc;
		int scale = 1;
		
		switch (Direction) {
			case 1:
				spike = new GameObject("Spike");
				spike.transform.parent = transform;
				spike.transform.localPosition = new Vector3(192/3, -24/3, 0);
				spike.AddComponent<tk2dSprite>();
				sprite = spike.GetComponent<tk2dSprite>();
				sprite.SetSprite(levelLoader.GameCollection, "spikes_1");
				sprite.SortingOrder = -1;
				spike.AddComponent<BoxCollider>();
				bc = spike.GetComponent<BoxCollider>();
				bc.isTrigger = true;
				bc.center = new Vector3(0, -30, 0);
				// extents are half-sizes. With scale 1 the up and down boxes are half the sprite
				// width wide and 2.5 half-heights tall, while the side boxes below use the full
				// width.
				bc.size = new Vector3(sprite.GetBounds().extents.x*scale, sprite.GetBounds().extents.y*2.5f, 512);
			break;
				
			case 2:
				spike = new GameObject("Spike");
				spike.transform.parent = transform;
				spike.transform.localPosition = new Vector3(372/3, -105, 0);
				spike.AddComponent<tk2dSprite>();
				sprite = spike.GetComponent<tk2dSprite>();
				sprite.SetSprite(levelLoader.GameCollection, "spikes_2");
				sprite.SortingOrder = -1;
				spike.AddComponent<BoxCollider>();
				bc = spike.GetComponent<BoxCollider>();
				bc.isTrigger = true;
				bc.center = new Vector3(-20, 0, 0);
				bc.size = new Vector3(sprite.GetBounds().extents.x*2, sprite.GetBounds().extents.y*scale, 512);
			break;
				
			case 3:
				spike = new GameObject("Spike");
				spike.transform.parent = transform;
				spike.transform.localPosition = new Vector3(192/3, -172, 0);
				spike.AddComponent<tk2dSprite>();
				sprite = spike.GetComponent<tk2dSprite>();
				sprite.SetSprite(levelLoader.GameCollection, "spikes_3");
				// Only the bottom spike draws in front of the block (order 1); the other three sit
				// behind it at -1.
				sprite.SortingOrder = 1;
				spike.AddComponent<BoxCollider>();
				bc = spike.GetComponent<BoxCollider>();
				bc.isTrigger = true;
				bc.center = new Vector3(0, 20, 0);
				bc.size = new Vector3(sprite.GetBounds().extents.x*scale, sprite.GetBounds().extents.y*2.5f, 512);
			break;
				
			case 4:
				spike = new GameObject("Spike");
				spike.transform.parent = transform;
				spike.transform.localPosition = new Vector3(4, -105, 0);
				spike.AddComponent<tk2dSprite>();
				sprite = spike.GetComponent<tk2dSprite>();
				sprite.SetSprite(levelLoader.GameCollection, "spikes_4");
				sprite.SortingOrder = -1;
				spike.AddComponent<BoxCollider>();
				bc = spike.GetComponent<BoxCollider>();
				bc.isTrigger = true;
				bc.center = new Vector3(20, 0, 0);
				bc.size = new Vector3(sprite.GetBounds().extents.x*2, sprite.GetBounds().extents.y*scale, 512);
			break;
		}
		
		CreatedSpikes[Direction-1] = 1;
	}
	
	/// <summary>
	/// Starts a one-cell push. If a push is already running, the new coroutine returns at once
	/// because of the isPushing guard.
	/// </summary>
	public void Push(int Direction) {
		StartCoroutine(PushMovement(Direction));
	}
	
	private IEnumerator PushMovement(int Direction) {
		if (isPushing) { yield break; }
		isPushing = true;
		// Only vertical pushes get a pre-collider: at the top edge (y 0) for up and one tile below
		// (y -196) for down, 124 wide and 64 tall.
		if (Direction == 1) {
			preCollider = transform.Find("PreCollider").gameObject.AddComponent<BoxCollider>();
			preCollider.isTrigger = true;
			preCollider.center = new Vector3(192/3, 0, preCollider.center.z);
			preCollider.size = new Vector3(124, 64, 512);
		} else if (Direction == 3) {
			preCollider = transform.Find("PreCollider").gameObject.AddComponent<BoxCollider>();
			preCollider.isTrigger = true;
			preCollider.center = new Vector3(192/3, -196, preCollider.center.z);
			preCollider.size = new Vector3(124, 64, 512);
		}
		
		Vector3 start = new Vector3(x*128, y*128+128, y);
		CurrentDirection = Direction;
		int tempx = x;
		int tempy = y;
		
		// CheckPotential returns true when the move is blocked. In that case the pre-collider is
		// removed and isPushing cleared, so the block stays where it is and can be pushed again.
		if (!CheckPotential(Direction, levelLoader.collidablePush)) {
			if (Direction == 1) { tempy++; }
			else if (Direction == 2) { tempx++; }
			else if (Direction == 3) { tempy--; }
			else if (Direction == 4) { tempx--; }
		} else {
			isPushing = false;
			Destroy(preCollider);
			preCollider = null;
			yield break;
		}
		
		// The sliding sound is played only once the move has been accepted.
		SoundManager.PlaySound("sliding_blocks", true, true, 0);
		
		bool changed = false;
		float t = 0;
		Vector3 end = new Vector3(tempx*128, tempy*128+128, tempy);
		// t grows by twice the frame time, so a step lasts about 0.5 s (about 30 frames at 60 fps)
		// and is clamped to exactly 1 on the last frame.
		while (t < 1) {
			t += (Time.deltaTime)*2;
			if (t > 1) { t = 1; }
			
			// x and y switch to the target cell once, on the first frame past halfway. Before that
			// they still name the old cell.
			if (t > 0.5f && !changed) {
				changed = true;
				if (Direction == 1) { y++; }
				else if (Direction == 2) { x++; }
				else if (Direction == 3) { y--; }
				else if (Direction == 4) { x--; }
			}
			
			transform.localPosition = Vector3.Lerp(start, end, t);
			
			// The pre-collider height drops by 10% per frame. Over 30 frames 64 shrinks to about
			// 2.7 units.
			if (preCollider != null) { preCollider.size = new Vector3(preCollider.size.x, preCollider.size.y*0.9f, preCollider.size.z); }
			
			yield return null;
		}
		Destroy(preCollider);
		preCollider = null;
		
		// Runs the switch and door check on the cell the block has arrived in.
		CheckCurrentTile();
		
		isPushing = false;
	}
	
	/// <summary>
	/// One patrol step. Each step ends by starting the next Movement coroutine, so the chain runs
	/// until the GameObject is destroyed, which stops its coroutines.
	/// </summary>
	private IEnumerator Movement(int Direction, float delay = 0) {
		if (levelLoader.player != null) {
			while (levelLoader.player.GetComponent<Player>().gamePaused) {
				yield return null;
			}
		}
		// Pausing is honoured before the delay starts. The delay is changeDelay after a turn or a
		// refused step, and 0 between ordinary steps.
		yield return new WaitForSeconds(delay);
		if (Direction == 1) {
			preCollider = transform.Find("PreCollider").gameObject.AddComponent<BoxCollider>();
			preCollider.isTrigger = true;
			preCollider.center = new Vector3(192/3, 0, preCollider.center.z);
			preCollider.size = new Vector3(124, 64, 512);
		} else if (Direction == 3) {
			preCollider = transform.Find("PreCollider").gameObject.AddComponent<BoxCollider>();
			preCollider.isTrigger = true;
			preCollider.center = new Vector3(192/3, -196, preCollider.center.z);
			preCollider.size = new Vector3(124, 64, 512);
		}
		
		Vector3 start = new Vector3(x*128, y*128+128, y);
		CurrentDirection = Direction;
		int tempx = x;
		int tempy = y;
		
		// Patrol steps test against collidableMoving, not the collidablePush list used by pushes.
		if (!CheckPotential(Direction, levelLoader.collidableMoving)) {
			if (Direction == 1) { tempy++; }
			else if (Direction == 2) { tempx++; }
			else if (Direction == 3) { tempy--; }
			else if (Direction == 4) { tempx--; }
		} else {
			// A blocked step always schedules another attempt after changeDelay. On a fixed path
			// it turns back only when standing on the far end heading outward; otherwise it
			// retries in TravelDirection. For example, on path (5,4) to (8,4), a block stopped at
			// (6,4) while heading 4 tries heading 2 again one second later.
			if (TravelLength != -1) {
				if (x == endX && y == endY && Direction == TravelDirection) { // Reached end of path
					StartCoroutine(Movement(ReturnDirection, changeDelay));
				} else {
					StartCoroutine(Movement(TravelDirection, changeDelay));
				}
			} else {
				// With no fixed length, any blocked step flips between TravelDirection and
				// ReturnDirection.
				if (Direction == TravelDirection) {
					StartCoroutine(Movement(ReturnDirection, changeDelay));
				} else {
					StartCoroutine(Movement(TravelDirection, changeDelay));
				}
			}
			Destroy(preCollider);
			preCollider = null;
			yield break;
		}
		
		// isMoving is true only while the block is actually sliding, not during waits or refused
		// steps.
		isMoving = true;
		
		bool changed = false;
		float t = 0;
		Vector3 end = new Vector3(tempx*128, tempy*128+128, tempy);
		while (t < 1) {
			t += Time.deltaTime*2;
			if (t > 1) { t = 1; }
			
			if (t > 0.5f && !changed) {
				changed = true;
				if (Direction == 1) { y++; }
				else if (Direction == 2) { x++; }
				else if (Direction == 3) { y--; }
				else if (Direction == 4) { x--; }
			}
			
			transform.localPosition = Vector3.Lerp(start, end, t);
			
			if (preCollider != null) { preCollider.size = new Vector3(preCollider.size.x, preCollider.size.y*0.9f, preCollider.size.z); }
			
			// While the game is paused the lerp freezes on its current frame and resumes from the
			// same t.
			while (levelLoader.player != null && levelLoader.player.GetComponent<Player>().gamePaused) {
				yield return null;
			}
			
			yield return null;
		}
		Destroy(preCollider);
		preCollider = null;
		
		CheckCurrentTile();
		
		isMoving = false;
		// At either end of a fixed path the block reverses after changeDelay. Arriving at (8,4)
		// heading 2 gives heading 4, and arriving back at (5,4) heading 4 gives heading 2. Between
		// the ends the next step starts at once in the same direction.
		if (TravelLength != -1) {
			if ((x == endX && y == endY) || (x == startX && y == startY)) {
				if (Direction == TravelDirection) {
					StartCoroutine(Movement(ReturnDirection, changeDelay));
				} else {
					StartCoroutine(Movement(TravelDirection, changeDelay));
				}
			} else {
				StartCoroutine(Movement(Direction));
			}
		} else {
			StartCoroutine(Movement(Direction));
		}
	}
	
	/// <summary>
	/// If the block now rests on a switch, every door tile elsewhere whose valueLayer matches the
	/// switch's valueLayer is opened. This removes its hum AudioSource, hides its laser, shows the
	/// switch's "off" child and clears the door's object data. It returns false in every case.
	/// </summary>
	private bool CheckCurrentTile() {
		if (levelLoader.tileMap[x, y].objectLayer == LevelLoader.tSwitch) { // PressurePlateDown
			// foreach over the 2D tileMap visits every cell, so several matching doors can open at
			// once, each playing the switch sound.
			foreach (TileData tile in levelLoader.tileMap) {
				if (tile.x == x && tile.y == y) { continue; }
				if (tile.objectLayer == LevelLoader.tDoorHorizontal || tile.objectLayer == LevelLoader.tDoorVertical) { // Laser
					if (levelLoader.tileMap[x, y].valueLayer == tile.valueLayer) { // Correct Color!!
						if (tile.objectSprite.transform.Find("laserhum").GetComponent<AudioSource>()) { Destroy(tile.objectSprite.transform.Find("laserhum").GetComponent<AudioSource>()); }
						SoundManager.PlaySound("gate_switch", true, true, 0);
						tile.objectSprite.transform.Find("laser").gameObject.SetActive(false);
						levelLoader.tileMap[x, y].objectSprite.transform.Find("on").gameObject.SetActive(false);
						levelLoader.tileMap[x, y].objectSprite.transform.Find("off").gameObject.SetActive(true);
						
						levelLoader.tileMap[tile.x, tile.y].objectLayer = 0;
						levelLoader.tileMap[tile.x, tile.y].objectSprite = null;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns true when the neighbour cell in Direction blocks the move. A neighbour outside the
	/// map counts as blocking, and otherwise blocking means its object layer equals any value in
	/// tiles.
	/// </summary>
	private bool CheckPotential(int Direction, int[] tiles) {
		bool collide = false;

		if (Direction == 1) {
			if (y+1 < levelLoader.mapHeight) {
				foreach (int tile in tiles) {
					if (levelLoader.tileMap[x, y+1].objectLayer == tile) {
						collide = true;
					}
				}
			} else { collide = true; }
		} else if (Direction == 2) {
			if (x+1 < levelLoader.mapWidth) {
				foreach (int tile in tiles) {
					if (levelLoader.tileMap[x+1, y].objectLayer == tile) {
						collide = true;
					}
				}
			} else { collide = true; }
		} else if (Direction == 3) {
			if (y-1 >= 0) {
				foreach (int tile in tiles) {
					if (levelLoader.tileMap[x, y-1].objectLayer == tile) {
						collide = true;
					}
				}
			} else { collide = true; }
		} else if (Direction == 4) {
			if (x-1 >= 0) {
				foreach (int tile in tiles) {
					if (levelLoader.tileMap[x-1, y].objectLayer == tile) {
						collide = true;
					}
				}
			} else { collide = true; }
		}

		// Raycasts run even when the tile test has already found a block, so coins in front of the
		// block are still collected by HitRay.
		if (CheckHitRay(Direction)) { collide = true; }
		
		return collide;
	}
	
	/// <summary>
	/// Casts one ray and reports whether any hit counts as an obstacle. Hits on Coin sprites spawn
	/// particles[14] and destroy the coin instead of blocking.
	/// </summary>
	private bool HitRay(int Direction, Vector3 source, Vector3 dir, float range, Vector3 offset) {
		
		float distanceToLook = 0;
		// Sideways offset of the ray origin: 58 units left or right for vertical moves; for
		// horizontal moves 28 units up, or 40 units down.
		if (Direction == 1 || Direction == 3) { distanceToLook = 58; }
		else { if (offset == Vector3.up) { distanceToLook = 28; } else { distanceToLook = 40; } }
		
		// Visible only in the Scene view, for half a second.
		Debug.DrawRay(source+offset*distanceToLook, dir * range, Color.magenta, 0.5f);
		RaycastHit[] allHits;
		allHits = Physics.RaycastAll(source+offset*distanceToLook, dir, range);
		foreach(RaycastHit ray in allHits) {
			// Hits on the block itself or on its own children (spikes, shadows, triggers) are
			// skipped; a collider at the scene root has no parent to compare.
			if (ray.collider.gameObject != this.gameObject && (ray.collider.transform.parent == null || ray.collider.transform.parent.gameObject != this.gameObject)) {

				if (ray.collider.GetComponent<tk2dSprite>() && ray.collider.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name == "Coin")
				{
					GameObject effect = (GameObject)Instantiate(levelLoader.particles[14]);
					effect.transform.position = new Vector3(ray.collider.transform.position.x, ray.collider.transform.position.y, ray.collider.transform.position.z - 1);
					Destroy(ray.collider.gameObject);
				}
				else if (ray.collider.name != "Player" && ray.collider.name != "Bomb" && !ray.collider.GetComponent<Boid>() && !ray.collider.GetComponent<Projectile_Pea>() && !ray.collider.GetComponent<Projectile_Missile>() && !ray.collider.GetComponent<Projectile_Barf>() && ray.collider.gameObject.layer == 0) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Casts three parallel rays in the move direction, one from the origin and one on each side of
	/// it. The first obstacle found returns true.
	/// </summary>
	private bool CheckHitRay(int Direction) {
		// The ray origin is the block's transform shifted 64 right and 96 down.
		Vector3 pos = transform.position + Vector3.right*64 + Vector3.down*96;
		
		// Rays reach 180 units for horizontal moves and 150 for vertical ones.
		float range = 60*3;
		if (Direction == 1 || Direction == 3) { range = 50*3; }
		if (Direction == 1) {
			if (HitRay(Direction, pos, Vector3.up, range, Vector3.zero)) { return true; }
			if (HitRay(Direction, pos, Vector3.up, range, Vector3.left)) { return true; }
			if (HitRay(Direction, pos, Vector3.up, range, Vector3.right)) { return true; }
		} else if (Direction == 2) {
			if (HitRay(Direction, pos, Vector3.right, range, Vector3.zero)) { return true; }
			if (HitRay(Direction, pos, Vector3.right, range, Vector3.up)) { return true; }
			if (HitRay(Direction, pos, Vector3.right, range, Vector3.down)) { return true; }
		} else if (Direction == 3) {
			if (HitRay(Direction, pos, Vector3.down, range, Vector3.zero)) { return true; }
			if (HitRay(Direction, pos, Vector3.down, range, Vector3.left)) { return true; }
			if (HitRay(Direction, pos, Vector3.down, range, Vector3.right)) { return true; }
		} else if (Direction == 4) {
			if (HitRay(Direction, pos, Vector3.left, range, Vector3.zero)) { return true; }
			if (HitRay(Direction, pos, Vector3.left, range, Vector3.up)) { return true; }
			if (HitRay(Direction, pos, Vector3.left, range, Vector3.down)) { return true; }
		}
		
		return false;
	}
	
	/// <summary>
	/// Applies one hit from weapon index weapon and returns true when it dealt damage. Damage comes
	/// from weaponData by objectType, and any type other than Grass, Wood and Stone, such as Steel,
	/// deals 0.
	/// </summary>
	public bool CalcDamage(int weapon) {
		int damage = 0;
		switch (objectType) {
			case "Grass": damage = LevelLoader.weaponData[weapon].damageDirt; break;
			case "Wood": damage = LevelLoader.weaponData[weapon].damageWood; break;
			case "Stone": damage = LevelLoader.weaponData[weapon].damageStone; break;
		}
		
		int particle = -1;
		if (objectType == "Grass") {
			particle = 0;
			// Grass and Wood choose the louder break sound when this hit will bring hp to zero or
			// below. Weapon 0 plays its punch sound further down instead.
			if (weapon != 0) { SoundManager.PlaySound(((hp-damage)<=0)?"small_break":"small_break2", true, true, 0); }
		} else if (objectType == "Wood") {
			particle = 1;
			if (weapon != 0) { SoundManager.PlaySound(((hp-damage)<=0)?"small_break":"small_break2", true, true, 0); }
		} else if (objectType == "Stone") {
			particle = 2;
			SoundManager.PlaySound("break_rock", true, true, 0);
		} else if (objectType == "Steel") {
			string[] Steel = {"metal_hit_1", "metal_hit_2"};
			SoundManager.PlaySound(Steel[Random.Range(0,Steel.Length)], true, true, 0);
		}
		// Particle 0, 1 or 2 matches Grass, Wood or Stone and is placed 64 right and 64 down from
		// the transform, one unit closer in z.
		if (particle != -1) {
			GameObject effect = (GameObject)Instantiate(levelLoader.particles[particle]);
			effect.transform.position = new Vector3(transform.position.x + 64, transform.position.y - 64, transform.position.z - 1);
		}
		
		// && binds tighter than ||, so this reads as (hp tracked and damage > 0) or (zero damage
		// on Wood). A zero-damage punch on Wood therefore still plays the punch sound and then
		// returns false.
		if (hp != -1 && damage > 0 || damage == 0 && objectType == "Wood") {
			if (weapon == 0) {
				Player player = FindObjectOfType(typeof(Player)) as Player;
				SoundManager.PlaySound("punch_"+player.punchCycle, true, true, 0);
				// The punch sound cycles through punch_1 to punch_5 and wraps back to 1.
				player.punchCycle++;
				if (player.punchCycle > 5) { player.punchCycle = 1; }
			}

			if (damage == 0) { return false; }
			
			hp -= damage;
			
			// Crack stage comes from the hp fraction: at least .66 gives stage 1, at least .33
			// stage 2, and anything lower stage 3. With maxhp 3, hp 2 gives 0.667 (stage 1) and hp
			// 1 gives 0.333 (stage 2).
			float hpFloat = hp;
			hpFloat /= (float)maxhp;
			if (transform.Find("Crack")) {
				tk2dSprite crack_sprite = transform.Find("Crack").GetComponent<tk2dSprite>();
				if (hpFloat >= .66f) {
					crack_sprite.SetSprite(objectType + "-Cracks_1");
				} else if (hpFloat >= .33f) {
					crack_sprite.SetSprite(objectType + "-Cracks_2");
				} else {
					crack_sprite.SetSprite(objectType + "-Cracks_3");
				}
			}
			else {
				// The first damaging hit creates the crack child at stage 1 whatever the remaining
				// fraction; later hits update it through the branch above.
				GameObject crack = new GameObject("Crack");
				crack.transform.parent = transform;
				crack.transform.localPosition = new Vector3(192/3, -105, 0);
				crack.AddComponent<tk2dSprite>();
				tk2dSprite sprite = crack.GetComponent<tk2dSprite>();
				sprite.SetSprite(levelLoader.GameCollection, objectType + "-Cracks_1");
				sprite.SortingOrder = 1;
			}
			
			// At zero hp an achievement flag and points are recorded for Grass, Wood or Stone, and
			// then the block is removed.
			if (hp <= 0) {
				if (objectType == "Grass") {
					SaveManager.Save(SaveManager.CurrentSlot, "AchievementDirt", 1, true);
					scoring.AddPoints("BreakGrass");
				} else if (objectType == "Wood") {
					SaveManager.Save(SaveManager.CurrentSlot, "AchievementWood", 1, true);
					scoring.AddPoints("BreakWood");
				} else if (objectType == "Stone") {
					SaveManager.Save(SaveManager.CurrentSlot, "AchievementRock", 1, true);
					scoring.AddPoints("BreakStone");
				}
				
				KillBlock();
			}
		}

		// A damaging hit on a block with hp -1 skips all hp handling but still returns true.
		return damage > 0;
	}
	
	/// <summary>
	/// Removes the block. It needs a Player in the scene, because the player's position is read
	/// without a null check.
	/// </summary>
	public void KillBlock() {
		bool stench = false;
		// On a stenchman background with a sprite, the stenchman plays its death and the cell's
		// object layer is left unchanged.
		if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tStenchman && levelLoader.tileMap[x, y].backgroundSprite != null) {
			stench = true;
			levelLoader.tileMap[x, y].backgroundSprite.GetComponent<Stenchman>().PlayDeath();
		}
		if (!stench) {
			levelLoader.tileMap[x, y].objectLayer = 0;
		}
		
		Player player = FindObjectOfType(typeof(Player)) as Player;
		// If the player is directly beside the block horizontally or vertically, the conveyor
		// check runs for that axis. Diagonal or distant players are not affected.
		if (Mathf.Abs(player.x - x) == 1 && player.y - y == 0) {
			player.CheckConveyor("LeftRight");
		} else if (Mathf.Abs(player.y - y) == 1 && player.x - x == 0) {
			player.CheckConveyor("UpDown");
		}
		
		GameObject effect = (GameObject)Instantiate(levelLoader.particles[3]);
		effect.transform.position = new Vector3(transform.position.x + 64, transform.position.y - 64, transform.position.z - 1);
		
		// Static blocks go through the level loader along with the stench flag. Pushable and
		// moving blocks, whose cells were already cleared at start, just destroy their own
		// GameObject.
		if (TravelDirection == 0 && !pushable) {
			levelLoader.DestroyBlock(x, y, stench);
		}
		else {
			Destroy(gameObject);
		}
	}
}
