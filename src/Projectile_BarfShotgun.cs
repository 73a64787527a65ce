/*
 * Moves one pellet of a curving barf spread tile by tile across the grid, paired with a visible
 * decoy. StartMovement makes the real object invisible, gives it a small trigger collider, and
 * creates a separate sprite that slides straight from the start tile to where the pellet should
 * end up. Movement steps the invisible pellet one tile every eighth of a second. It uses
 * CheckPotential to stop at walls or the map edge and CheckDamage to hurt the blocking tile, and
 * it turns to the facing after curveDistance steps. Trigger events damage the creatures and tiles
 * the pellet passes, and KillProjectile removes both objects together.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Projectile_BarfShotgun : MonoBehaviour
{
    int x, y;
    /// <summary>
    /// Read from the same weapon table entry as the single barf shot; it sets both the number of
    /// steps and the decoy's travel.
    /// </summary>
    int range = LevelLoader.weaponData[3].range;
    /// <summary>
    /// Steps finished so far; it starts at 0, and the pellet dies when it reaches range.
    /// </summary>
    int currRange;
    float offsetx;
    float offsety;
    /// <summary>
    /// Steps taken in the passed Direction before switching to the facing; never counts past
    /// curveDistance.
    /// </summary>
    int currentCurve = 0;
    int curveDistance;
    /// <summary>
    /// The facing, used for every step after the curve.
    /// </summary>
    int origDir;
    /// <summary>
    /// The visible sprite. The pellet itself is transparent, so this object is what shows on
    /// screen.
    /// </summary>
    GameObject fake;
    Vector3 fakeStartPos;
    Vector3 fakeEndPos;
    LevelLoader levelLoader;
    tk2dSprite sprite;
    // Set once the blob is killed; Destroy waits for the frame's end.
    bool killed = false;

    /// <summary>
    /// Direction is the step direction used during the curve (1 to 4 straight, 5 to 8 diagonal).
    /// CurveDistance is the signed sideways offset in tiles, and CurrentFacing is the straight
    /// direction, 1 to 4.
    /// </summary>
    public void StartMovement(int Direction, int CurveDistance, int CurrentFacing, int posx, int posy)
    {
        levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;

        gameObject.AddComponent<tk2dSprite>();
        sprite = GetComponent<tk2dSprite>();

        currentCurve = 0;
        // Only the size is kept for counting steps; the sign matters only for the decoy's end
        // tile.
        curveDistance = Mathf.Abs(CurveDistance);

        x = posx;
        y = posy;

        int fakex = 0;
        int fakey = 0;
        origDir = CurrentFacing;

        if (CurrentFacing == 1)
        {
            offsetx = 32;
            offsety = 0;
            // Example: facing 1, CurveDistance -2 and range 4 from tile (5, 5) send the decoy to
            // tile (3, 9).
            fakex = posx + CurveDistance;
            fakey = posy + range;
        }
        else if (CurrentFacing == 2)
        {
            offsetx = 25;
            offsety = -22;
            fakex = posx + range;
            fakey = posy + CurveDistance;
        }
        else if (CurrentFacing == 3)
        {
            offsetx = -40;
            offsety = -15;
            fakex = posx + CurveDistance;
            fakey = posy - range;
        }
        else if (CurrentFacing == 4)
        {
            offsetx = -25;
            offsety = -22;
            fakex = posx - range;
            fakey = posy + CurveDistance;
        }

        gameObject.AddComponent<BoxCollider>();
        BoxCollider collider = GetComponent<BoxCollider>();
        collider.isTrigger = true;
        // 16 by 16 across and 512 deep, centred on the pellet's origin, since no centre is set.
        collider.size = new Vector3(16, 16, 512);
        gameObject.AddComponent<Rigidbody>();
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Rigidbody>().useGravity = false;

        // Alpha 0 hides the real pellet, so its motion only drives collisions and the impact
        // point.
        sprite.color = new Color(1, 1, 1, 0);
        sprite.SetSprite(levelLoader.GameCollection, "Barf Particle_SmallRound3");

        // The decoy takes the tile row as its z, as Movement does for the pellet.
        fakeStartPos = new Vector3(posx * 128 + 64 + offsetx, posy * 128 + 64 + offsety, posy);
        fakeEndPos = new Vector3(fakex * 128 + 64 + offsetx, fakey * 128 + 64 + offsety, fakey);
        fake = new GameObject("Fake Barf");
        // Parented to the level loader rather than the pellet, so the pellet's moves do not carry
        // it, and KillProjectile must destroy it separately.
        fake.transform.parent = levelLoader.transform;
        // FakeMovement runs its first pass as soon as it is started, so this position is
        // overwritten within the same call.
        fake.transform.position = transform.position;
        fake.AddComponent<tk2dSprite>();
        tk2dSprite fakesprite = fake.GetComponent<tk2dSprite>();
        fakesprite.SetSprite(levelLoader.GameCollection, "Barf Particle_SmallRound3");

        // Both coroutines run up to their first yield immediately, the pellet first.
        StartCoroutine(Movement(Direction));
        StartCoroutine(FakeMovement());
    }

    /// <summary>
    /// Advances at 8 / range per second, so it takes range / 8 seconds, the same time as range
    /// pellet steps of 1/8 s each; with range 4 that is half a second. If the pellet stops early,
    /// KillProjectile destroys the decoy with it.
    /// </summary>
    IEnumerator FakeMovement()
    {
        float t = 0.0f;

        while (t < 1.0f)
        {
            t += Time.deltaTime * (8.0f / range);
            if (t > 1.0f)
            {
                t = 1.0f;
            }

            fake.transform.localPosition = Vector3.Lerp(fakeStartPos, fakeEndPos, t);
            yield return null;

            // The fake waits out a pause, as the real mover does between its steps.
            while (levelLoader.player.GetComponent<Player>().gamePaused)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Called only when CheckPotential reports the next tile as blocked, and it looks at that same
    /// neighbour; an off-map neighbour damages nothing. Direction codes: 1 up, 2 right, 3 down, 4
    /// left, 5 up-right, 6 down-right, 7 down-left, 8 up-left, with y growing upward.
    /// </summary>
    void CheckDamage(int Direction)
    {
        int[] colliders = levelLoader.collidable;
        tk2dSprite sprite = null;

        if (Direction == 1)
        {
            if (y + 1 < levelLoader.mapHeight)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x, y + 1].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x, y + 1].objectSprite;
                    }
                }
            }
        }
        else if (Direction == 2)
        {
            if (x + 1 < levelLoader.mapWidth)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x + 1, y].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x + 1, y].objectSprite;
                    }
                }
            }
        }
        else if (Direction == 3)
        {
            if (y - 1 >= 0)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x, y - 1].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x, y - 1].objectSprite;
                    }
                }
            }
        }
        else if (Direction == 4)
        {
            if (x - 1 >= 0)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x - 1, y].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x - 1, y].objectSprite;
                    }
                }
            }
        }
        else if (Direction == 5)
        {
            if (x + 1 < levelLoader.mapWidth && y + 1 < levelLoader.mapHeight)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x + 1, y + 1].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x + 1, y + 1].objectSprite;
                    }
                }
            }
        }
        else if (Direction == 6)
        {
            if (x + 1 < levelLoader.mapWidth && y - 1 >= 0)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x + 1, y - 1].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x + 1, y - 1].objectSprite;
                    }
                }
            }
        }
        else if (Direction == 7)
        {
            if (x - 1 >= 0 && y - 1 >= 0)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x - 1, y - 1].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x - 1, y - 1].objectSprite;
                    }
                }
            }
        }
        else if (Direction == 8)
        {
            if (x - 1 >= 0 && y + 1 < levelLoader.mapHeight)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x - 1, y + 1].objectLayer == collider)
                    {
                        sprite = levelLoader.tileMap[x - 1, y + 1].objectSprite;
                    }
                }
            }
        }

        // The blocking tile takes 1 point. A pellet that enters a block's trigger instead deals 3
        // through TriggerCheck.
        if (sprite != null)
        {
            Block check = sprite.GetComponent<Block>();
            
            if (check != null)
            {
                check.CalcDamage(1);
            }
        }
    }

    /// <summary>
    /// One step of flight. Each step ends by starting a new Movement coroutine for the next one, so
    /// a flight of range tiles is a chain of coroutines that each live for one step.
    /// </summary>
    IEnumerator Movement(int Direction)
    {
        // A pause holds the step before it begins.
        while (levelLoader.player.GetComponent<Player>().gamePaused)
        {
            yield return null;
        }

        // Snaps to the current tile at the start of each step. Because x and y moved at the
        // previous step's midpoint, this equals the previous step's end point.
        Vector3 start = new Vector3(x * 128 + 64 + offsetx, y * 128 + 64 + offsety, y);
        transform.localPosition = start;

        int tempx = x;
        int tempy = y;

        // A blocked or off-map next tile ends the flight on the spot, damaging that tile and
        // spawning the impact effect. A Direction outside 1 to 8 is never blocked and leaves the
        // target equal to the current tile.
        if (!CheckPotential(Direction))
        {
            if (Direction == 1)
            {
                tempy += 1;
            }
            else if (Direction == 2)
            {
                tempx += 1;
            }
            else if (Direction == 3)
            {
                tempy -= 1;
            }
            else if (Direction == 4)
            {
                tempx -= 1;
            }
            else if (Direction == 5)
            {
                tempx += 1;
                tempy += 1;
            }
            else if (Direction == 6)
            {
                tempx += 1;
                tempy -= 1;
            }
            else if (Direction == 7)
            {
                tempx -= 1;
                tempy -= 1;
            }
            else if (Direction == 8)
            {
                tempx -= 1;
                tempy += 1;
            }
        }
        else
        {
            CheckDamage(Direction);
            KillProjectile(true);
            yield break;
        }

        // Ensures the grid coordinates move once per step.
        bool changed = false;
        float t = 0.0f;
        Vector3 end = new Vector3(tempx * 128 + 64 + offsetx, tempy * 128 + 64 + offsety, tempy);

        while (t < 1.0f)
        {
            // Eight steps per second: each tile takes 1/8 s whatever the frame rate, and t is
            // clamped so the last frame lands exactly on end.
            t += Time.deltaTime * 8.0f;
            if (t > 1.0f)
            {
                t = 1.0f;
            }

            // x and y switch to the target tile halfway through, so from the midpoint on the
            // pellet counts as being in that tile; the next step's checks start from there.
            if (t > .5f && !changed)
            {
                changed = true;

                if (Direction == 1)
                {
                    y += 1;
                }
                else if (Direction == 2)
                {
                    x += 1;
                }
                else if (Direction == 3)
                {
                    y -= 1;
                }
                else if (Direction == 4)
                {
                    x -= 1;
                }
                else if (Direction == 5)
                {
                    x += 1;
                    y += 1;
                }
                else if (Direction == 6)
                {
                    x += 1;
                    y -= 1;
                }
                else if (Direction == 7)
                {
                    x -= 1;
                    y -= 1;
                }
                else if (Direction == 8)
                {
                    x -= 1;
                    y += 1;
                }
            }

            transform.localPosition = Vector3.Lerp(start, end, t);
            yield return null;
        }

        // Example: curveDistance 2, Direction 5 and facing 1 send steps one and two up-right; then
        // currentCurve reaches 2, and every later step goes up. With range 4 the pellet ends two
        // tiles right and four up, where the decoy ends. With curveDistance 0 the first step still
        // uses the passed Direction.
        if (currentCurve < curveDistance)
        {
            currentCurve += 1;
        }

        if (currentCurve >= curveDistance)
        {
            Direction = origDir;
        }

        // Range 4 gives four steps before the pellet dies with an impact effect.
        currRange += 1;

        if (currRange < range)
        {
            StartCoroutine(Movement(Direction));
        }
        else
        {
            KillProjectile(true);
            yield break;
        }
    }

    /// <summary>
    /// True when the next tile in Direction is off the map, or when its object layer equals any
    /// collidable id. Any other Direction value returns false.
    /// </summary>
    bool CheckPotential(int Direction)
    {
        int[] colliders = levelLoader.collidable;
        bool check = false;

        if (Direction == 1)
        {
            if (y + 1 < levelLoader.mapHeight)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x, y + 1].objectLayer == collider)
                    {
                        check = true;
                    }
                }
            }
            else
            {
                check = true;
            }
        }
        else if (Direction == 2)
        {
            if (x + 1 < levelLoader.mapWidth)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x + 1, y].objectLayer == collider)
                    {
                        check = true;
                    }
                }
            }
            else
            {
                check = true;
            }
        }
        else if (Direction == 3)
        {
            if (y - 1 >= 0)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x, y - 1].objectLayer == collider)
                    {
                        check = true;
                    }
                }
            }
            else
            {
                check = true;
            }
        }
        else if (Direction == 4)
        {
            if (x - 1 >= 0)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x - 1, y].objectLayer == collider)
                    {
                        check = true;
                    }
                }
            }
            else
            {
                check = true;
            }
        }
        else if (Direction == 5)
        {
            if (x + 1 < levelLoader.mapWidth && y + 1 < levelLoader.mapHeight)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x + 1, y + 1].objectLayer == collider)
                    {
                        check = true;
                    }
                }
            }
            else
            {
                check = true;
            }
        }
        else if (Direction == 6)
        {
            if (x + 1 < levelLoader.mapWidth && y - 1 >= 0)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x + 1, y - 1].objectLayer == collider)
                    {
                        check = true;
                    }
                }
            }
            else
            {
                check = true;
            }
        }
        else if (Direction == 7)
        {
            if (x - 1 >= 0 && y - 1 >= 0)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x - 1, y - 1].objectLayer == collider)
                    {
                        check = true;
                    }
                }
            }
            else
            {
                check = true;
            }
        }
        else if (Direction == 8)
        {
            if (x - 1 >= 0 && y + 1 < levelLoader.mapHeight)
            {
                foreach (int collider in colliders)
                {
                    if (levelLoader.tileMap[x - 1, y + 1].objectLayer == collider)
                    {
                        check = true;
                    }
                }
            }
            else
            {
                check = true;
            }
        }

        return check;
    }

    /// <summary>
    /// Reached from walls, from the end of range and from trigger hits. The decoy goes with the
    /// pellet, and both effects spawn one unit lower on z than the pellet.
    /// </summary>
    void KillProjectile(bool particle = true)
    {
        killed = true;
        if (particle)
        {
            GameObject obj = (GameObject)Instantiate(levelLoader.particles[4]);
            obj.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1.0f);
            GameObject obj2 = (GameObject)Instantiate(levelLoader.particles[12]);
            obj2.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1.0f);
        }
        Destroy(fake);
        Destroy(gameObject);
    }

    /// <summary>
    /// Shared by enter and stay events, so a target that already overlaps keeps being tested on
    /// every physics step while the pellet lives. The killed guard stops any target from taking
    /// damage after the first hit, even before Destroy takes effect.
    /// </summary>
    void TriggerCheck(Collider collide)
    {
        if (killed)
        {
            return;
        }
        string name = collide.name;

        // Creatures take 3 and end the pellet with an impact effect; a worm counts only while
        // breaching.
        if (name == "Stenchling" || name == "Slug")
        {
            collide.GetComponent<Boid>().CalcDamage(3, 0);
            KillProjectile(true);
        }

        if (name == "Worm" && collide.GetComponent<Boid>().isBreaching)
        {
            collide.GetComponent<Boid>().CalcDamage(3, 0);
            KillProjectile(true);
        }

        // A collider whose name contains "Tile" and that has a Block takes 3, which ends the
        // pellet.
        if (name.IndexOf("Tile") != -1)
        {
            if (collide.GetComponent<Block>())
            {
                collide.GetComponent<Block>().CalcDamage(3);
                KillProjectile(true);
            }
        }
    }

    void OnTriggerEnter(Collider collide)
    {
        TriggerCheck(collide);
    }

    void OnTriggerStay(Collider collide)
    {
        TriggerCheck(collide);
    }
}
