/*
 * Runs one firing point of a slowing tower that sits under an Item, firing SlowBullets that carry
 * both damage and a slow fraction. Every half second it picks the nearest enemy. Each frame it
 * refreshes damage, slow and fire rate from Item.level. A firstPoint fires on a countdown; every
 * other point waits for previousPoint.previousShoot, counts down waitTimer, fires and clears that
 * flag, so the points of one tower shoot one after another. Nothing fires while a DragHandler on
 * the object, its parent or its grandparent reports isBought false.
 */
using UnityEngine;

public class Blue:MonoBehaviour
{
    private Transform target;
    Enemy targetEnemy;
    public int upgradeCost;

    [Header("Unity Setup Fields")]
    public string enemyTag = "Enemy";

    [Header("Use Bullets (default)")]
    public GameObject bulletPrefab;

    /// <summary>
    /// Not set in Start, so it begins at 0 and a first point fires on the first frame that has a
    /// target.
    /// </summary>
    private float fireCountdown;

    public int dmg;

    /// <summary>
    /// Fraction passed to each SlowBullet, from 0.15 at level 1 up to 0.5 at level 6.
    /// </summary>
    public float slowpercent;

    public Transform firePoint;

    Animator anim;

    public float fireRate = 1f;

    public bool firstPoint;
    /// <summary>
    /// Predecessor in the chain; read only when firstPoint is false, so it must be assigned for
    /// every other point.
    /// </summary>
    public Blue previousPoint;
    public float waitTime;
    float waitTimer;
    [HideInInspector]
    public bool previousShoot = false;


    Item item;

    void Start()
    {
        waitTimer = waitTime;
        anim = this.GetComponent<Animator>();
        // Targeting repeats every 0.5 s from the first frame, independent of Update.
        InvokeRepeating("UpdateTarget", 0f, 0.5f);
        // The parent is tried before the grandparent; item.level is read every frame by Update and
        // UpdateStats, so one of them must carry the Item.
        if(transform.parent.GetComponent<Item>() != null)
        {
            item = transform.parent.GetComponent<Item>();
        }
        else if(transform.parent.parent.GetComponent<Item>() != null)
        {
            item = transform.parent.parent.GetComponent<Item>();
        }
    }

    void UpdateTarget()
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag(enemyTag);
        float shortestDistance = Mathf.Infinity;
        GameObject nearestEnemy = null;
        foreach (GameObject enemy in enemies)
        {
            float distanceToEnemy = Vector3.Distance(transform.position, enemy.transform.position);
            // Strict less-than keeps the earlier enemy on equal distances.
            if (distanceToEnemy < shortestDistance)
            {
                shortestDistance = distanceToEnemy;
                nearestEnemy = enemy;
            }
        }

        if (nearestEnemy != null)
        {
            target = nearestEnemy.transform;
            targetEnemy = nearestEnemy.GetComponent<Enemy>();
        }
        else
        {
            target = null;
        }

    }

    void Update()
    {
        // Uses the previous frame's fireRate. Level 3: fireRate 1/3, so waitTime = 1 / (1/3) / 3 =
        // 1 s.
        waitTime = 1f / fireRate / item.level;
        // A DragHandler that is not bought on this object, its parent or its grandparent skips
        // stats and firing for this frame.
        if (GetComponent<DragHandler>() != null )
        {
            if (!GetComponent<DragHandler>().isBought)
            {
                return;
            }
        }
        if (transform.parent.GetComponent<DragHandler>() != null)
        {
            if (!transform.parent.GetComponentInParent<DragHandler>().isBought)
            {
                return;
            }
        }
        if (transform.parent.parent.GetComponent<DragHandler>() != null)
        {
            if (!transform.parent.parent.GetComponentInParent<DragHandler>().isBought)
            {
                return;
            }
        }
        // Stats are refreshed even when there is no target, so upgradeCost is current whenever
        // ItemSlot reads it.
        UpdateStats();




        if (target == null)
        {
            return;
        }

        LockOnTarget();

        if (firstPoint == true)
        {
            if (fireCountdown <= 0f)
            {
                Shoot();
                // fireRate is 1 / level, so the interval is level seconds: one shot per second at
                // level 1, one every 3 s at level 3.
                fireCountdown = 1f / fireRate;
            }
            fireCountdown -= Time.deltaTime;
        }
        else
        {
            if (previousPoint.previousShoot)
            {
                waitTimer -= Time.deltaTime;
                // Fires when waitTimer is within 0.03 s of zero, resets it to waitTime and clears
                // the predecessor's flag, so one predecessor shot yields one shot here.
                if (waitTimer <= 0.03f)
                {
                    Shoot();
                    waitTimer = waitTime;
                    previousPoint.previousShoot = false;
                }
            }

        }
    }

    void LockOnTarget()
    {
        Vector3 dir = target.position - transform.position;
    }

    void Shoot()
    {
        // Without a fire point no bullet is made and previousShoot stays down, so any point
        // chained after this one waits.
        if(firePoint == null)
        {
            return;
        }

        GameObject bulletGO = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);
        SlowBullet bullet = bulletGO.GetComponent<SlowBullet>();

        bulletGO.transform.SetParent(GameObject.Find("Canvas").transform);
        // SetParent keeps world scale by default; local scale is reset to 1 so the bullet matches
        // the Canvas's other children.
        bulletGO.transform.localScale = new Vector3(1, 1, 1);

         bullet.slowpercent = slowpercent;
        bullet.damage = dmg;

        if (bullet != null)
        {
            bullet.Seek(target);
            anim.Play("ShootAnim");
            // Raising the flag lets the next point in the chain begin its countdown.
            previousShoot = true;
        }


    }

    void UpdateStats()
    {
        // Damage rises 1, 2, 4, 6, 8, 11 and slow 0.15 to 0.5 across levels 1 to 6; other levels
        // leave the values unchanged.
        switch (item.level)
        {
            case 1:
                dmg = 1;
                slowpercent = 0.15f;
                fireRate = 1f / item.level;
                break;
            case 2:
                dmg = 2;
                slowpercent = 0.2f;
                fireRate = 1f / item.level;
                break;
            case 3:
                dmg = 4;
                slowpercent = 0.25f;
                fireRate = 1f / item.level;
                break;
            case 4:
                dmg = 6;
                slowpercent = 0.3f;
                fireRate = 1f / item.level;
                break;
            case 5:
                dmg = 8;
                slowpercent = 0.4f;
                fireRate = 1f / item.level;
                break;
            case 6:
                dmg = 11;
                slowpercent = 0.5f;
                fireRate = 1f / item.level;
                break;
        }
        // No case 6, so at level 6 upgradeCost keeps its last value; ItemSlot does not merge past
        // level 6.
        switch (item.level)
        {
            case 1:
                upgradeCost = 100;
                break;
            case 2:
                upgradeCost = 200;
                break;
            case 3:
                upgradeCost = 450;
                break;
            case 4:
                upgradeCost = 900;
                break;
            case 5:
                upgradeCost = 2000;
                break;
        }
    }
}
