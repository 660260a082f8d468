/*
 * Handles game speed, pausing and the menus. While enemies are alive it shows the speed button;
 * otherwise it shows the next-wave button, and SpeedUp cycles Time.timeScale through gameSpeed.
 * Pause stops time, Resume fades the menu out and restores the current speed index, and Restart
 * wipes saved prefs and reloads the first scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager:MonoBehaviour
{
    /// <summary>
    /// Time scales cycled by SpeedUp; index 0 is the one Resume falls back to after a wave has
    /// reset the index.
    /// </summary>
    public int[] gameSpeed;
    int currentSpeedIterator;

    public WaveSpawner waveSpawner;
    public GameObject nextWave;
    public GameObject speedUp;
    public GameObject pauseMenu;
    public GameObject overMenu;

    public GameObject mainMenu;

    public GameObject speedUpTxt;
    public GameObject speedUp2Txt;
    private void Start()
    {
        waveSpawner = FindObjectOfType<WaveSpawner>();
    }

    /// <summary>
    /// Every frame with no enemies alive puts time back to 1x, unless the game is paused, and clears
    /// the speed index, so the chosen speed lasts only for one wave.
    /// </summary>
    private void Update()
    {
        if (waveSpawner.EnemiesAlive > 0)
        {
            speedUp.SetActive(true);
            nextWave.SetActive(false);
        }
        else
        {
            speedUp.SetActive(false);
            nextWave.SetActive(true);
            speedUpTxt.SetActive(false);
            speedUp2Txt.SetActive(false);
            if (!pauseMenu.activeSelf)
                Time.timeScale = 1;
            currentSpeedIterator = 0;
        }
    }

    public void SpeedUp()
    {

        currentSpeedIterator++;

        // Wraps around: if gameSpeed were {1, 2, 3}, presses would give 2x, 3x, then index 0 and
        // 1x again.
        int currIterMod = currentSpeedIterator % gameSpeed.Length;

        Time.timeScale = gameSpeed[currIterMod];

        // Only indices 1 and 2 have a label; any other index hides both.
        if (currIterMod == 1)
        {
            speedUpTxt.SetActive(true);
            speedUp2Txt.SetActive(false);
        }
        else if (currIterMod == 2)
        {
            speedUpTxt.SetActive(false);
            speedUp2Txt.SetActive(true);
        }
        else
        {
            speedUpTxt.SetActive(false);
            speedUp2Txt.SetActive(false);
        }
    }
    public void EndScreen()
    {
        PlayerPrefs.SetString("delete", "yes");
        overMenu.SetActive(true);
    }

    public void Pause()
    {
        pauseMenu.SetActive(true);
        pauseMenu.GetComponent<Animator>().Play("PauseFadeIn");
        // A time scale of zero also halts the spawner's WaitForSeconds coroutines and every
        // Time.deltaTime-based timer.
        Time.timeScale = 0f;
    }

    public void Resume()
    {
        pauseMenu.GetComponent<Animator>().Play("PauseFadeOut");
        // HidePauseMenu runs after 0.5 s of scaled time, measured at the speed restored on the
        // next line.
        Invoke("HidePauseMenu", 0.5f);
        Time.timeScale = gameSpeed[currentSpeedIterator % gameSpeed.Length];
    }

    void HidePauseMenu()
    {
        pauseMenu.SetActive(false);
    }

    public void Restart()
    {
        // Deletes every PlayerPrefs key, including the per-cell board entries written by ItemSlot.
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene(0);
    }

    public void GameStart()
    {
        mainMenu.SetActive(false);
    }
}
