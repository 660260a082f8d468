using UnityEngine;

/// <summary>
/// The Blue tower's bullet: a Bullet that also slows the enemy it damages.
/// </summary>
public class SlowBullet:Bullet
{
    public float slowpercent;

    protected override void Damage(Transform enemy)
    {
        base.Damage(enemy);
        Enemy e = enemy.GetComponent<Enemy>();
        if (e != null)
        {
            e.Slow(slowpercent);
        }
    }
}
