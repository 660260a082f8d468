using UnityEngine;

/// <summary>
/// An enemy that walks the way point by point. A kill pays its worth; getting past the last point
/// ends the game.
/// </summary>
public class Enemy:MonoBehaviour
{
    public float hp;
    public float startSpeed;
    [HideInInspector]
    public float speed;
    public int worth;

    Transform way;
    int wavepointIndex = 0;

    void Start()
    {
        speed = startSpeed;
        way = FindObjectOfType<WaveSpawner>().wayAnim.transform;
    }

    void Update()
    {
        Transform target = way.GetChild(wavepointIndex);
        Vector3 dir = target.position - transform.position;
        float distanceThisFrame = speed * Time.deltaTime;

        if (dir.magnitude > distanceThisFrame)
        {
            transform.Translate(dir.normalized * distanceThisFrame);
            return;
        }

        transform.position = target.position;
        wavepointIndex++;
        if (wavepointIndex >= way.childCount)
        {
            FindObjectOfType<WaveSpawner>().EnemiesAlive--;
            FindObjectOfType<GameManager>().EndScreen();
            Destroy(gameObject);
        }
    }

    public void TakeDamage(int amount)
    {
        // Destroy takes effect at the end of the frame, so a second hit in the same frame finds hp
        // already at zero and must not pay again.
        if (hp <= 0)
        {
            return;
        }
        hp -= amount;
        if (hp <= 0)
        {
            FindObjectOfType<CurrencyManager>().coins += worth;
            FindObjectOfType<WaveSpawner>().EnemiesAlive--;
            Destroy(gameObject);
        }
    }

    public void Slow(float pct)
    {
        speed = startSpeed * (1f - pct);
    }
}
