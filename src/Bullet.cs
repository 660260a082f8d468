/*
 * Homing projectile that follows the Transform given to Seek, moving a fixed distance toward it
 * each frame. On arrival it spawns an impact effect tinted with its own color and damages either
 * the target alone or every Enemy-tagged collider within explosionRadius, then removes itself. It
 * also removes itself if the target disappears first.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bullet:MonoBehaviour
{
    private Transform target;
    /// <summary>
    /// Zero means single-target hits; any positive radius switches HitTarget to area damage.
    /// </summary>
    public float explosionRadius = 0f;
    public GameObject impactEffect;

    public float speed = 70f;
    public int damage = 50;

    public void Seek(Transform _target)
    {
        target = _target;
    }

    void Update()
    {
        // A destroyed target compares equal to null, so the bullet removes itself instead of
        // flying on.
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 dir = target.position - transform.position;
        float distanceThisFrame = speed * Time.deltaTime;


        // Hits when this frame's step would reach or pass the target; with speed 70 and a 0.02 s
        // frame the step is 1.4 units.
        if (dir.magnitude <= distanceThisFrame)
        {
            HitTarget();

            return;
        }

        transform.Translate(dir.normalized * distanceThisFrame);

    }
    void HitTarget()
    {
        GameObject effectIns = Instantiate(impactEffect, transform.position, transform.rotation);
        Image[] imageFromEffect = effectIns.GetComponentsInChildren<Image>();
        foreach (var image in imageFromEffect)
        {
            // Every Image in the effect takes this bullet's own Image color.
            image.color = GetComponent<Image>().color;
        }
        effectIns.transform.SetParent(GameObject.Find("Canvas").transform);
        effectIns.transform.position = target.position;
        effectIns.transform.localScale = new Vector3(1, 1, 1);

        Destroy(effectIns, 0.4f);

        if (explosionRadius > 0f)
        {
            Explode();
        }
        else
        {
            Damage(target);
        }

        Destroy(gameObject);
    }

    void Explode()
    {
        // This uses 3D physics, so only enemies with a Collider inside the sphere take damage.
        Collider[] colliders = Physics.OverlapSphere(transform.position, explosionRadius);
        foreach (Collider collider in colliders)
        {
            if (collider.tag == "Enemy")
            {
                Damage(collider.transform);
            }
        }
    }

    /// <summary>
    /// Virtual so subclasses can add effects; an object without an Enemy component takes nothing.
    /// </summary>
    protected virtual void Damage(Transform enemy)
    {
        Enemy e = enemy.GetComponent<Enemy>();

        if (e != null)
        {
            e.TakeDamage(damage);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }

}
