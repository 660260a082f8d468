/*
 * Drives one firing point of a tower that sits under an Item. Every half second it picks the
 * nearest enemy. Each frame it refreshes damage, fire rate and upgrade cost from Item.level, then
 * fires seeking bullets. Points are chained through previousPoint: a firstPoint fires on its own
 * countdown, while any other point waits for its predecessor to raise previousShoot, counts down
 * waitTimer, fires and clears that flag, so shots ripple along the chain. Nothing fires while a
 * DragHandler on the object, its parent or its grandparent reports isBought false.
 */
using UnityEngine;

public class Black:MonoBehaviour
{
    /// <summary>
    /// Nearest enemy from the latest UpdateTarget run, or null when nothing carries enemyTag.
    /// </summary>
    private Transform target;
    Enemy targetEnemy;
    public int upgradeCost;

    [Header("Unity Setup Fields")]
    public string enemyTag = "Enemy";

    [Header("Use Bullets (default)")]
    public GameObject bulletPrefab;

    private float fireCountdown;
    public int dmg;

    public Transform firePoint;

    Animator anim;

    public float fireRate = 1f;

    public bool firstPoint;
    /// <summary>
    /// Predecessor in the firing chain; it is read only when firstPoint is false, so every
    /// non-first point needs one assigned.
    /// </summary>
    public Black previousPoint;
    public float waitTime;
    float waitTimer;
    [HideInInspector]
    public bool previousShoot = false;

    Item item;

    void Start()
    {
        // waitTimer starts from the inspector value; Update recomputes waitTime every frame, but
        // it is copied into waitTimer only after each chained shot.
        waitTimer = waitTime;
        fireCountdown = fireRate;
        anim = this.GetComponent<Animator>();    
        // Targeting runs on its own 0.5 s timer starting now, so Update may see a target up to
        // half a second old.
        InvokeRepeating("UpdateTarget", 0f, 0.5f);
        // The Item is looked up on the parent, then the grandparent; Update and UpdateStats read
        // item.level every frame, so one of them must carry it.
        if (transform.parent.GetComponent<Item>() != null)
        {
            item = transform.parent.GetComponent<Item>();
        }
        else if (transform.parent.parent.GetComponent<Item>() != null)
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
            // Strict less-than keeps the first enemy found when two are equally near.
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
        // Uses the fireRate left by the previous frame's UpdateStats. Level 2: fireRate 0.75, so
        // waitTime = 1 / 0.75 / 2 ≈ 0.67 s.
        waitTime = 1f / fireRate / item.level;
        // The three checks cover this object, its parent and its grandparent; any DragHandler
        // there that is not bought stops stats and firing for this frame.
        if (GetComponent<DragHandler>() != null)
        {
            if (!GetComponent<DragHandler>().isBought )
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
        // Stats are refreshed before the target check, so upgradeCost stays current even when no
        // enemy is present.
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
                // Level 1 gives fireRate 1.5, so one shot every ≈0.67 s; level 2 gives 0.75, so
                // one every ≈1.33 s.
                fireCountdown = 1f / fireRate;
            }
            fireCountdown -= Time.deltaTime;
        }
        else
        {
            // A chained point does nothing until its predecessor has fired; waitTimer then runs
            // down, so this shot follows the predecessor's by about waitTime.
            if (previousPoint.previousShoot) {
                waitTimer -= Time.deltaTime;
                // Fires once waitTimer is within 0.03 s of zero, then resets it and clears the
                // predecessor's flag, so each predecessor shot triggers one shot here.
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
        GameObject bulletGO = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);
        Bullet bullet = bulletGO.GetComponent<Bullet>();

        // SetParent keeps world scale by default, so local scale is set back to 1 to sit under the
        // Canvas like its other children.
        bulletGO.transform.SetParent(GameObject.Find("Canvas").transform);
        bulletGO.transform.localScale = new Vector3(1, 1, 1);


        bullet.damage = dmg;


        if (bullet != null)
        {
            // Raising the flag lets the next point in the chain start its waitTimer.
            previousShoot = true;
            bullet.Seek(target);
            anim.Play("ShootAnim");
        }
    }

    void UpdateStats()
    {
        // Levels outside 1 to 6 leave dmg and fireRate at their previous values.
        switch (item.level)
        {
            case 1:
                dmg = 1;
                fireRate = 1.5f / item.level;
                break;
            case 2:
                dmg = 3;
                fireRate = 1.5f / item.level;
                break;
            case 3:
                dmg = 6;
                fireRate = 2f / item.level;
                break;
            case 4:
                dmg = 10;
                fireRate = 2.5f / item.level;
                break;
            case 5:
                dmg = 16;
                fireRate = 3f / item.level;
                break;
            case 6:
                dmg = 25;
                fireRate = 3f / item.level;
                break;
        }
        // There is no case 6, so at level 6 upgradeCost keeps whatever it held; ItemSlot refuses
        // merges at that level anyway.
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
