/*
 * Starts waves, spawns their enemies over time, and keeps the alive-count and round texts current.
 * NextWave either runs PlayNextWave at once or, when GameManagerCtrl.instance.IsCanPlayAds() is
 * true, adds it to onGetReward to be run from there. Each wave sets allEnemy and EnemiesAlive to
 * the wave's size, and every tenth wave spawns a single boss instead. GameManager and ItemSlot
 * read EnemiesAlive to tell a running wave from the gap between waves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WaveSpawner:MonoBehaviour
{
    public int EnemiesAlive = 0;
    /// <summary>
    /// Wave size kept for the "alive / all" text; EnemiesAlive counts down against it.
    /// </summary>
    private int allEnemy;
    public Transform spawnPoint;
    public GameObject enemy;
    public GameObject enemiesComing;
    /// <summary>
    /// Incremented before each wave, so the first wave is 1; a multiple of 10 makes a boss wave.
    /// </summary>
    public int waveIndex = 0;

    public Text alivePerAllText;
    public Text whichWaveText;
    public Animator wayAnim;

    public Sprite Red;
    public Sprite Green;
    public Sprite Gray;
    

    public void NextWave()
    {
        GameManagerCtrl.instance.AdloadTimes++;
        if(GameManagerCtrl.instance.IsCanPlayAds())
        {
            GameManagerCtrl.instance.onGetReward += PlayNextWave;
            GameManagerCtrl.instance.UpdateTimesEvent();
        }
        else
        {
            PlayNextWave();
        }
    }

    public void PlayNextWave()
    {
        wayAnim.Play("WayFadeIn");
        waveIndex++;
        alivePerAllText.gameObject.SetActive(true);
        whichWaveText.gameObject.SetActive(false);

        enemiesComing.SetActive(true);
        StartCoroutine(ShowWarning());
        // Shows the next round number, waveIndex + 1, because this text becomes visible again only
        // once the wave is over.
        whichWaveText.text = I2.Loc.ScriptLocalization.txtRound + (waveIndex+1).ToString();
        if (waveIndex % 10 == 0)
        {
            allEnemy = EnemiesAlive = 1;
            SpawnBoss();
        }
        else
        {

            // Integer Random.Range excludes its upper bound: wave 25 gives 23 to 26 enemies. Below
            // wave 10 both bounds are equal, so the count is exactly waveIndex.
            allEnemy = EnemiesAlive = UnityEngine.Random.Range(waveIndex - waveIndex / 10, waveIndex + waveIndex / 10);
            StartCoroutine(SpawnWave());
        }
    }

    private void Start()
    {

    }

    private void Update()
    {
        if(EnemiesAlive > 0)
        {
            // Shown as alive over total, for example 12 / 23.
            alivePerAllText.text = EnemiesAlive.ToString() + " / " + allEnemy.ToString();
        }
        else
        {
            alivePerAllText.gameObject.SetActive(false);
            whichWaveText.gameObject.SetActive(true);
        }
    }

    IEnumerator SpawnWave()
    {
        // One second before the first spawn, then one enemy per second, so a wave of 23 takes
        // about 23 s to spawn.
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < allEnemy; i++)
        {
            SpawnEnemy(i);
            yield return new WaitForSeconds(1f);
        }
        enemiesComing.SetActive(false);
    }

    IEnumerator ShowWarning()
    {
        yield return new WaitForSeconds(3f);
        enemiesComing.SetActive(false);
    }

    private void SpawnBoss()
    {
        GameObject bigEnemy = Instantiate(enemy, spawnPoint.position, spawnPoint.rotation);
        bigEnemy.GetComponent<Enemy>().hp = CalculateBossHp();
        bigEnemy.GetComponent<UnityEngine.UI.Image>().sprite = Red;
        // GetComponentsInChildren lists the root's own Image first, so index 1 is the first Image
        // below it.
        bigEnemy.GetComponentsInChildren<UnityEngine.UI.Image>()[1].sprite = Red;
        bigEnemy.transform.SetParent(this.transform);
        // The boss is 1.4 times the spawner's scale; ordinary enemies copy that scale unchanged.
        bigEnemy.transform.localScale = this.transform.localScale * 1.4f;
    }

    private void SpawnEnemy(int num)
    {
        GameObject newEnemy = Instantiate(enemy, spawnPoint.position, spawnPoint.rotation);
        // Hit points come from the same range as the wave size, so enemies get tougher as
        // waveIndex grows.
        newEnemy.GetComponent<Enemy>().hp = UnityEngine.Random.Range(waveIndex - waveIndex / 10, waveIndex + waveIndex / 10);

        newEnemy.transform.SetParent(this.transform);
        newEnemy.transform.localScale = this.transform.localScale;

        if(waveIndex > 10)
        {
            // Range(1, 100) yields 1 to 99, so rng < 15 gives 14 chances in 99 of a faster green
            // enemy.
            int rng = UnityEngine.Random.Range(1, 100);
            if(rng < 15)
            {
                newEnemy.GetComponent<Enemy>().startSpeed *= 1.4f;
                newEnemy.GetComponent<UnityEngine.UI.Image>().sprite = Green;
                newEnemy.GetComponentsInChildren<UnityEngine.UI.Image>()[1].sprite = Green;
            }

        }
        if(waveIndex > 50)
        {
            // A separate roll from wave 51: 9 in 99 for a faster green enemy, 7 in 99 for a gray
            // one with 1.75 to 2 times the hp range; at wave 60 that hp lies between 94.5 and 132.
            int rng = UnityEngine.Random.Range(1, 100);
            if(rng < 10)
            {
                newEnemy.GetComponent<Enemy>().speed *= 1.3f;
                newEnemy.GetComponent<UnityEngine.UI.Image>().sprite = Green;
                newEnemy.GetComponentsInChildren<UnityEngine.UI.Image>()[1].sprite = Green;

            }
            else if(rng < 17)
            {
                newEnemy.GetComponent<Enemy>().hp = UnityEngine.Random.Range((waveIndex - waveIndex / 10)*1.75f, (waveIndex + waveIndex / 10)*2f);
                newEnemy.GetComponent<UnityEngine.UI.Image>().sprite = Gray;
                newEnemy.GetComponentsInChildren<UnityEngine.UI.Image>()[1].sprite = Gray;
            }
        }
    }

    private int CalculateBossHp()
    {
        float div = 1f;
        if (waveIndex >= 30)
            div += (waveIndex - 30) / 100f;

        // Wave 10 gives 100 hp and wave 30 gives 900; from wave 30 on the divisor grows by 0.01
        // per wave, so wave 50 gives 2500 / 1.2 ≈ 2083.
        return (int)((waveIndex * waveIndex) / div);
    }
}
