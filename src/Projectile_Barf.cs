/*
 * Fires a single barf blob from a grid tile and resolves its hit when the flight ends.
 * StartMovement builds the sprite, a deep trigger collider and a kinematic body at run time, then
 * tweens the blob for a quarter second along a straight or arcing path while its scale swells and
 * shrinks. When the move tween completes, HOTween calls CheckDamage with the direction as a
 * parameter. CheckDamage first raycasts through the blob for creatures, Hank and tiles, then
 * damages a collidable tile two cells away, and finally destroys the blob with an impact effect.
 * Grid cells are 128 units, and positions are the cell centre plus a muzzle offset for each
 * facing.
 */
using UnityEngine;
using Holoville.HOTween;

public class Projectile_Barf : MonoBehaviour
{
    int x, y;
    /// <summary>
    /// Read from the static weapon table when the component is created, so the table must be filled
    /// before this component is added; range counts tiles of 128 units.
    /// </summary>
    int range = LevelLoader.weaponData[3].range;
    /// <summary>
    /// Vertical lift of the sideways arc, in units: the path rises this far at its midpoint and
    /// ends this far below its start.
    /// </summary>
    float height = 48;
    float offsetx;
    float offsety;
    LevelLoader levelLoader;
    tk2dSprite sprite;

	/// <summary>
	/// Direction 1 to 4 picks the facing, and posx and posy are the tile the shot starts from. A
	/// value outside 1 to 4 leaves the offsets at zero and starts no tween, so CheckDamage never
	/// runs and the blob stays where it was placed.
	/// </summary>
	public void StartMovement(int Direction, int posx, int posy)
    {
        levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;

        gameObject.AddComponent<tk2dSprite>();
        sprite = GetComponent<tk2dSprite>();

        x = posx;
        y = posy;

        if (Direction == 1)
        {
            offsetx = 32;
            offsety = 0;
        }
        else if (Direction == 2)
        {
            offsetx = 25;
            offsety = -22;
        }
        else if (Direction == 3)
        {
            offsetx = -40;
            offsety = -15;
        }
        else if (Direction == 4)
        {
            offsetx = -25;
            offsety = -22;
        }

        gameObject.AddComponent<BoxCollider>();
        BoxCollider collider = GetComponent<BoxCollider>();
        collider.isTrigger = true;
        // A centre at local z 512 with a depth of 512 makes the trigger box span local z 256 to
        // 768, ahead of the blob along +z.
        collider.center = new Vector3(0, 0, 512);
		collider.size = new Vector3(32, 32, 512);
        // A kinematic, gravity-free Rigidbody lets the trigger take part in physics events while
        // only the tweens move it.
        gameObject.AddComponent<Rigidbody>();
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Rigidbody>().useGravity = false;

        sprite.SetSprite(levelLoader.GameCollection, "Barf Particle_SmallRound3");
        sprite.scale = new Vector3(.75f, .75f, 1);

        // Example: tile (3, 2) facing 2 gives (3*128+64+25, 2*128+64-22) = (473, 298), at z -512.
        Vector3 start = new Vector3(x * 128 + 64 + offsetx, y * 128 + 64 + offsety, -512.0f);
        transform.localPosition = start;

        // The sprite grows from 0.75 to this scale over the first 0.125 s and settles at 1 over
        // the second, matching the 0.25 s move.
        float extrascale = 1.25f;

        if (Direction == 2)
        {
            TweenParms parms = new TweenParms();
            parms.AutoKill(true);
            parms.Ease(EaseType.Linear);
            // Three-point path for sideways shots, walked linearly in 0.25 s. With range 2 the
            // points are the start, then 128 across and 48 up, then 256 across and 48 below the
            // start.
            Vector3[] verts = new Vector3[]
            {
                transform.localPosition,
                transform.localPosition + (Vector3.right * ((range * 128) / 2) + Vector3.up * height),
                transform.localPosition + (Vector3.right * (range * 128)) + Vector3.down * height,
                    
            };
            parms.Prop("localPosition", new PlugVector3Path(verts, PathType.Linear));
            // The direction rides along as the tween's parameter, and CheckDamage reads it back
            // from e.parms[0].
            parms.OnComplete(CheckDamage, 2);
            HOTween.To(transform, 0.25f, parms);
            HOTween.To(sprite, .125f, new TweenParms().AutoKill(true).Ease(EaseType.Linear).Prop("scale", new Vector3(extrascale, extrascale, 1)));
            HOTween.To(sprite, .125f, new TweenParms().Delay(.125f).AutoKill(true).Ease(EaseType.Linear).Prop("scale", new Vector3(1, 1, 1)));
        }
        else if (Direction == 4)
        {
            TweenParms parms = new TweenParms();
            parms.AutoKill(true);
            parms.Ease(EaseType.Linear);
            Vector3[] verts = new Vector3[]
            {
                transform.localPosition,
                transform.localPosition + (Vector3.left * ((range * 128) / 2) + Vector3.up * height),
                transform.localPosition + (Vector3.left * (range * 128)) + Vector3.down * height,
                    
            };
            parms.Prop("localPosition", new PlugVector3Path(verts, PathType.Linear));
            parms.OnComplete(CheckDamage, 4);
            HOTween.To(transform, 0.25f, parms);
            HOTween.To(sprite, .125f, new TweenParms().AutoKill(true).Ease(EaseType.Linear).Prop("scale", new Vector3(extrascale, extrascale, 1)));
            HOTween.To(sprite, .125f, new TweenParms().Delay(.125f).AutoKill(true).Ease(EaseType.Linear).Prop("scale", new Vector3(1, 1, 1)));
        }

        if (Direction == 1)
        {
            TweenParms parms = new TweenParms();
            parms.AutoKill(true);
            parms.Ease(EaseType.Linear);
            // Straight up by range*128 - (64 - height). Because 128 / 2 is integer 64, range 2
            // with height 48 gives a rise of 240 units.
            Vector3[] verts = new Vector3[]
            {
                transform.localPosition,
                transform.localPosition + (Vector3.up * (range * 128 - ((128 / 2) - height))),
            };
            
            parms.Prop("localPosition", new PlugVector3Path(verts, PathType.Linear));
            parms.OnComplete(CheckDamage, 1);
            HOTween.To(transform, 0.25f, parms);
            HOTween.To(sprite, .125f, new TweenParms().AutoKill(true).Ease(EaseType.Linear).Prop("scale", new Vector3(extrascale, extrascale, 1)));
            HOTween.To(sprite, .125f, new TweenParms().Delay(.125f).AutoKill(true).Ease(EaseType.Linear).Prop("scale", new Vector3(1, 1, 1)));
        }
        else if (Direction == 3)
        {
            TweenParms parms = new TweenParms();
            parms.AutoKill(true);
            parms.Ease(EaseType.Linear);
            // Straight down by range*128 + 8, for example 264 units at range 2, so a down shot
            // travels 24 units further than an up shot.
            Vector3[] verts = new Vector3[]
            {
                transform.localPosition,
                transform.localPosition + (Vector3.down * (range * 128 + 8)),
            };
            parms.Prop("localPosition", new PlugVector3Path(verts, PathType.Linear));
            parms.OnComplete(CheckDamage, 3);
            HOTween.To(transform, 0.25f, parms);
            HOTween.To(sprite, .125f, new TweenParms().AutoKill(true).Ease(EaseType.Linear).Prop("scale", new Vector3(extrascale, extrascale, 1)));
            HOTween.To(sprite, .125f, new TweenParms().Delay(.125f).AutoKill(true).Ease(EaseType.Linear).Prop("scale", new Vector3(1, 1, 1)));
        }
    }

    /// <summary>
    /// Runs once, when the movement tween completes. The raycast comes first so that targets under
    /// the blob are hit before the blob is destroyed at the end.
    /// </summary>
    void CheckDamage(TweenEvent e)
    {
        TriggerCheck();

        int Direction = (int)e.parms[0];
        int[] colliders = levelLoader.collidable;
        tk2dSprite sprite = null;

        // The checked tile is fixed at two cells from the start tile, whatever range is. Only the
        // axis of travel is bounds-checked, so the other coordinate must already lie on the map.
        if (Direction == 1)
        {
            if (y + 2 < levelLoader.mapHeight)
            {
                // Scans every collidable layer id. If the tile's object layer matches any of them,
                // that tile's object sprite is taken; a duplicate id just assigns the same sprite
                // again.
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x, y + 2].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x, y + 2].objectSprite;
                    }
                }
            }
        }
        else if (Direction == 2)
        {
            if (x + 2 < levelLoader.mapWidth)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x + 2, y].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x + 2, y].objectSprite;
                    }
                }
            }
        }
        else if (Direction == 3)
        {
            if (y - 2 >= 0)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x, y - 2].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x, y - 2].objectSprite;
                    }
                }
            }
        }
        else if (Direction == 4)
        {
            if (x - 2 >= 0)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x - 2, y].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x - 2, y].objectSprite;
                    }
                }
            }
        }
        
        // Only a tile whose object sprite carries a Block takes damage: 1 point here, against 3
        // from the raycast.
        if (sprite != null)
        {
            Block check = sprite.GetComponent<Block>();
            
            if (check != null)
            {
                check.CalcDamage(1);
            }
        }

        // The impact effect always spawns here, even when TriggerCheck has already killed the blob
        // without one.
        KillProjectile(true);
    }

    void KillProjectile(bool particle = true)
    {
        if (particle)
        {
            // Both effects are placed one unit lower on z than the blob; indices 4 and 12 of the
            // loader's particle list must exist.
            GameObject obj = (GameObject)Instantiate(levelLoader.particles[4]);
            obj.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1.0f);
            GameObject obj2 = (GameObject)Instantiate(levelLoader.particles[12]);
            obj2.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1.0f);
        }

        Destroy(gameObject);
    }

    void TriggerCheck()
    {
        // Casts along +z from the blob, through the deep collider space. Several hits in one cast
        // each call KillProjectile. Destroy is deferred to the end of the frame, so all of them
        // still get damaged; the impact effect is left to CheckDamage's own KillProjectile.
        foreach (RaycastHit m in Physics.RaycastAll(transform.position, Vector3.forward * 64))
        {
            GameObject g = m.collider.gameObject;
            
            // Matches go by collider name. The checks are separate ifs, but no name can satisfy
            // more than one of them.
            if (m.collider.name == "Stenchling" || m.collider.name == "Slug")
            {
                g.GetComponent<Boid>().CalcDamage(3, 0);
                KillProjectile(false);
            }

            // A worm is hit only while its Boid reports isBreaching; any other worm is passed
            // over.
            if (m.collider.name == "Worm" && g.GetComponent<Boid>().isBreaching)
            {
                g.GetComponent<Boid>().CalcDamage(3, 0);
                KillProjectile(false);
            }

            if (m.collider.name == "Hank")
            {
                // Hank takes 3 through UpdateHealth rather than through a CalcDamage call.
                g.GetComponent<Hank>().UpdateHealth(3);
                KillProjectile(false);
            }

            // Any collider whose name contains "Tile" is considered, but it takes damage only if
            // it has a Block.
            if (m.collider.name.IndexOf("Tile") != -1)
            {
                if (g.GetComponent<Block>())
                {
                    g.GetComponent<Block>().CalcDamage(3);
                    KillProjectile(false);
                }
            }
        }
    }
}
