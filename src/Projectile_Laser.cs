/*
 * Fires an instant beam: StartMovement builds the visual, deals all its damage at once and then
 * schedules its own removal. The beam is a parent object at the muzzle with range segment sprites
 * laid out tile by tile and an animated corona at the origin. Damage comes from CheckPotential on
 * the tile map plus the player's CheckHitRay, and their sum is saved under an achievement key.
 * After a quarter second the beam collapses over another quarter second, and KillProjectile
 * destroys it.
 */
using UnityEngine;
using Holoville.HOTween;

public class Projectile_Laser : MonoBehaviour
{
    int x, y;
    float offsetx;
    float offsety;
    /// <summary>
    /// Read from the weapon table at creation; it sets both how many segments are drawn and how
    /// many tiles take damage.
    /// </summary>
    int range = LevelLoader.weaponData[2].range;
    LevelLoader levelLoader;
    tk2dSprite sprite;

	/// <summary>
	/// Direction 1 to 4 is up, right, down, left. A value outside that range leaves zero offsets
	/// and stacks every segment at the origin, but the damage checks still run.
	/// </summary>
	public void StartMovement(int Direction, int posx, int posy)
    {
        levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;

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

        Vector3 start = new Vector3(x * 128 + 64 + offsetx, y * 128 + 64 + offsety, -512.0f);
        transform.localPosition = start;

        // Segments start 96 units out and are 128 apart, one per tile, so with range 3 facing up
        // they sit at y 96, 224 and 352. Sideways segments are turned 90 degrees so the same
        // sprite runs horizontally.
        for (int i = 0; i < range; i++)
        {
            GameObject obj = new GameObject("Rainbow");
            obj.transform.parent = transform;

            if (Direction == 1)
            {
                obj.transform.localPosition = new Vector3(0, 96 + (i * 128), 1);
            }
            else if (Direction == 2)
            {
                obj.transform.Rotate(0, 0, 90);
                obj.transform.localPosition = new Vector3(96 + (i * 128), 0, 1);
            }
            else if (Direction == 3)
            {
                obj.transform.localPosition = new Vector3(0, -96 + (i * -128), 1);
            }
            else if (Direction == 4)
            {
                obj.transform.Rotate(0, 0, 90);
                obj.transform.localPosition = new Vector3(-96 + (i * -128), 0, 1);
            }

            tk2dSprite spr = obj.AddComponent<tk2dSprite>();
            spr.SetSprite(levelLoader.GameCollection, "rainbow-small");
        }

        GameObject corona = new GameObject("Corona");
        corona.transform.parent = transform;
        corona.transform.localPosition = new Vector3(0, 0, 0);
        tk2dSprite spr2 = corona.AddComponent<tk2dSprite>();
        spr2.SetSprite(levelLoader.PhilCollection, "rainbowsmall-down-0001");
        tk2dSpriteAnimator anim = corona.AddComponent<tk2dSpriteAnimator>();
        anim.Library = levelLoader.CoronaAnimation;
        // The animator plays the clip named after the direction number, such as "2", from the
        // corona animation library.
        anim.Play(Direction.ToString());

        if (Direction == 4)
        {
            // Left shots also flip the corona horizontally.
            corona.transform.localScale = new Vector3(-1, 1, 1);
        }

        int hitCount = 0;
        hitCount += CheckPotential(Direction);
        // Adds the count returned by the player's ray check, cast from the player's position, to
        // the tile count.
        hitCount += levelLoader.player.GetComponent<Player>().CheckHitRay(levelLoader.player.transform.position, Direction, 2, true);
        print("Laser hit " + hitCount + " things.");
        // The combined count is saved to the current slot under this key on every shot.
        SaveManager.Save(SaveManager.CurrentSlot, "AchievementLaser", hitCount, false);

        // Vertical beams shrink in x and horizontal ones in y, the axis across the beam, so the
        // beam thins to nothing rather than shortening; z goes to 0 as well.
        if (Direction == 1 || Direction == 3)
            HOTween.To(transform, 0.25f, new TweenParms().Delay(0.25f).Ease(EaseType.EaseInExpo).Prop("localScale", new Vector3(0, 1, 0)).OnComplete(KillProjectile));
        else
            HOTween.To(transform, 0.25f, new TweenParms().Delay(0.25f).Ease(EaseType.EaseInExpo).Prop("localScale", new Vector3(1, 0, 0)).OnComplete(KillProjectile));
    }

    /// <summary>
    /// Called by HOTween when the collapse completes. The event argument is unused, and the
    /// segments and corona are destroyed with their parent.
    /// </summary>
    void KillProjectile(TweenEvent e)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Starts at i = 1, so the player's own tile is skipped and the range tiles that the beam's
    /// segments cover are damaged. The beam is not stopped by blocks; every block in line takes 2
    /// damage.
    /// </summary>
    int CheckPotential(int Direction)
    {
        int[] colliders = levelLoader.collidable;
        // Counts only blocks whose CalcDamage(2) returns true. Each matching entry in collidable
        // calls CalcDamage, so a layer id listed twice damages the tile twice.
        int hitCount = 0;

        if (Direction == 1)
        {
            for (int i = 1; i <= range; i++)
            {
                // A tile past the map edge is skipped rather than ending the loop, so all range
                // steps are still checked.
                if (y + i < levelLoader.mapHeight)
                {
                    foreach (int collider in colliders)
                    {
                        if (levelLoader.tileMap[x, y + i].objectLayer == collider)
                        {
                            if (levelLoader.tileMap[x, y + i].objectSprite != null)
                            {
                                if (levelLoader.tileMap[x, y + i].objectSprite.GetComponent<Block>())
                                {
                                    if (levelLoader.tileMap[x, y + i].objectSprite.GetComponent<Block>().CalcDamage(2))
                                    {
                                        hitCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (Direction == 2)
        {
            for (int i = 1; i <= range; i++)
            {
                if (x + i < levelLoader.mapWidth)
                {
                    foreach (int collider in colliders)
                    {
                        if (levelLoader.tileMap[x + i, y].objectLayer == collider)
                        {
                            if (levelLoader.tileMap[x + i, y].objectSprite != null)
                            {
                                if (levelLoader.tileMap[x + i, y].objectSprite.GetComponent<Block>())
                                {
                                    if (levelLoader.tileMap[x + i, y].objectSprite.GetComponent<Block>().CalcDamage(2))
                                    {
                                        hitCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (Direction == 3)
        {
            for (int i = 1; i <= range; i++)
            {
                if (y - i >= 0)
                {
                    foreach (int collider in colliders)
                    {
                        if (levelLoader.tileMap[x, y - i].objectLayer == collider)
                        {
                            if (levelLoader.tileMap[x, y - i].objectSprite != null)
                            {
                                if (levelLoader.tileMap[x, y - i].objectSprite.GetComponent<Block>())
                                {
                                    if (levelLoader.tileMap[x, y - i].objectSprite.GetComponent<Block>().CalcDamage(2))
                                    {
                                        hitCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (Direction == 4)
        {
            for (int i = 1; i <= range; i++)
            {
                if (x - i >= 0)
                {
                    foreach (int collider in colliders)
                    {
                        if (levelLoader.tileMap[x - i, y].objectLayer == collider)
                        {
                            if (levelLoader.tileMap[x - i, y].objectSprite != null)
                            {
                                if (levelLoader.tileMap[x - i, y].objectSprite.GetComponent<Block>())
                                {
                                    if (levelLoader.tileMap[x - i, y].objectSprite.GetComponent<Block>().CalcDamage(2))
                                    {
                                        hitCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return hitCount;
    }
}
