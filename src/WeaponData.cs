/// <summary>
/// One row of LevelLoader's weapon table: damage by block kind and to enemies, range in tiles,
/// cooldown and rooted time in seconds, and ammo.
/// </summary>
public class WeaponData
{
    public int damageDirt;
    public int damageWood;
    public int damageStone;
    public int damageEnemies;
    public int range;
    public float cooldown;
    public float rooted;
    public int ammo;
}
