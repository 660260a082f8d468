/*
 * Plays the game scene through xUnit facts. Each fact gets a freshly built scene and drives it
 * with the same drags, wave starts and menu calls a player would make, then checks coins, shop
 * cards, towers, enemies, menus and saved keys. Small helpers find the item under a cell or shop
 * slot and the enemies under the spawner, and advance the scene by one frame or several seconds.
 * All facts share one static scene, so each relies on the constructor's reset running first.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scene that the start builds, through the same calls that its commands make.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so this reset runs before every test; the
    /// one-frame wait lets the loaded scene run its first frame before a fact acts.
    /// </summary>
    public GameTests()
    {
        // Removes the delete and CellN keys that earlier facts write, so no fact starts with
        // another fact's board or game-over flag.
        PlayerPrefs.DeleteAll();
        // SpeedUp and Resume can leave the scale at 2, which would make Wait cover twice the game
        // time.
        Time.timeScale = 1f;
        Scene.Load();
        Scene.Wait(Scene.FrameTime);
    }

    /// <summary>
    /// Returns null for an empty cell, which the facts use to assert that a cell is empty.
    /// </summary>
    static Item Tower(int cell) { return Scene.cells[cell].GetComponentInChildren<Item>(); }
    static Item ShopCard(int slot) { return Scene.shop[slot].GetComponentInChildren<Item>(); }
    static Enemy[] Enemies() { return Scene.spawner.GetComponentsInChildren<Enemy>(); }

    /// <summary>
    /// The frame after the drop lets shop refills and coin changes show before the asserts.
    /// </summary>
    static void Drag(Item card, int cell)
    {
        Scene.Drag(card.gameObject, Scene.cells[cell]);
        Scene.Wait(Scene.FrameTime);
    }

    // Starts wave number `wave` and runs until its first enemy is out.
    static void PlayWave(int wave)
    {
        // Setting the index one below makes NextWave run wave `wave`; for example, PlayWave(3)
        // gives the "3 / 3" count.
        Scene.spawner.waveIndex = wave - 1;
        Scene.spawner.NextWave();
        // Waits past the one-second gap that WaveBrings... shows before the first enemy appears.
        Scene.Wait(1.1f);
    }

    // Runs frames until the condition holds, for at most ten seconds.
    static void WaitUntil(System.Func<bool> condition)
    {
        // Stops as soon as the condition holds; if it never does, the loop just ends and the
        // fact's later asserts report it.
        for (int i = 0; i < 300 && !condition(); i++)
            Scene.Wait(Scene.FrameTime);
    }

    [Fact]
    public void StartHidesTheMainMenu()
    {
        Scene.gm.GameStart();
        Assert.False(Scene.gm.mainMenu.activeSelf);
    }

    [Fact]
    public void BuyingPaysAndRefillsTheShop()
    {
        // Card 0 costs 50 of the 150 starting coins, and slot 0 refills with a fresh, unbought
        // Black card.
        Drag(ShopCard(0), 0);
        Assert.Equal("Black", Tower(0).type);
        Assert.True(Tower(0).GetComponent<DragHandler>().isBought);
        Assert.Equal(100, Scene.currency.coins);
        Assert.Equal("Black", ShopCard(0).type);
        Assert.False(ShopCard(0).GetComponent<DragHandler>().isBought);

        // Dropping onto an occupied cell is refused: the Black tower stays, no coins are spent and
        // the card stays in the shop.
        Drag(ShopCard(1), 0);
        Assert.Equal("Black", Tower(0).type);
        Assert.Equal(100, Scene.currency.coins);
        Assert.False(ShopCard(1).GetComponent<DragHandler>().isBought);
    }

    [Fact]
    public void ShopGreysOutWhatCoinsCannotBuyAndTakesItBack()
    {
        // With 55 coins, card 0 (cost 50) keeps its base colour and card 1 turns grey, so card 1
        // costs more than 55; the frame wait lets the shop repaint.
        Scene.currency.coins = 55;
        Scene.Wait(Scene.FrameTime);
        Assert.Equal(ShopCard(0).baseColor, ShopCard(0).GetComponent<Image>().color);
        Assert.Equal(new Color(0.6f, 0.6f, 0.6f), ShopCard(1).GetComponent<Image>().color);
        Drag(ShopCard(1), 0);
        Assert.Null(Tower(0));
        Assert.Equal(55, Scene.currency.coins);
        Assert.False(ShopCard(1).GetComponent<DragHandler>().isBought);
    }

    [Fact]
    public void TowerMovesToAnEmptyCellOnly()
    {
        // A move to an empty cell works, but a move onto a different tower leaves both towers
        // where they were.
        Drag(ShopCard(0), 0);
        Drag(ShopCard(1), 1);
        Drag(Tower(0), 2);
        Assert.Null(Tower(0));
        Assert.Equal("Black", Tower(2).type);
        Drag(Tower(2), 1);
        Assert.Equal("Black", Tower(2).type);
        Assert.Equal("Blue", Tower(1).type);
    }

    [Fact]
    public void MergingPaysTheUpgradeCostOrPlaysNotEnoughMoney()
    {
        // Two buys of card 2 leave 10 of 150 coins, so card 2 costs 70. The later merge with 100
        // coins ends at 0, so a level-1 merge costs 100.
        Drag(ShopCard(2), 0);
        Drag(ShopCard(2), 1);
        Assert.Equal(10, Scene.currency.coins);
        Drag(Tower(0), 1);
        Assert.Equal("NotEnoughMoney", Scene.cells[1].anim.state);
        Assert.Equal(1, Tower(0).level);
        Assert.Equal(1, Tower(1).level);

        Scene.currency.coins = 100;
        Drag(Tower(0), 1);
        Assert.Null(Tower(0));
        Assert.Equal(2, Tower(1).level);
        Assert.Equal(0, Scene.currency.coins);
        Assert.Single(Scene.cells, c => c.GetComponentInChildren<Item>() != null);
    }

    [Fact]
    public void MergingIsRefusedAtLevelSixAndBetweenDifferentTowers()
    {
        // The three buys cost 50 each, which gives the 150 checked at the end. The Upgrade calls
        // and the refused drags spend nothing. Dropping Yellow onto Black, level 1 onto level 2,
        // and level 6 onto level 6 are all refused.
        Scene.currency.coins = 10000;
        Drag(ShopCard(3), 0);
        Drag(ShopCard(0), 1);
        Drag(ShopCard(3), 2);
        Drag(Tower(0), 1);
        Tower(2).Upgrade();
        Drag(Tower(0), 2);
        for (int i = 0; i < 4; i++)
        {
            Tower(0).Upgrade();
            Tower(2).Upgrade();
        }
        Tower(0).Upgrade();
        Drag(Tower(0), 2);
        Assert.Equal(new[] { "Yellow6", "Black1", "Yellow6" }, Enumerable.Range(0, 3).Select(i => Tower(i).type + Tower(i).level));
        Assert.Equal(10000 - 150, Scene.currency.coins);
    }

    [Fact]
    public void WaveBringsEnemiesOneASecondAndEndsWhenTheyAreGone()
    {
        // On a fresh scene the first wave has one enemy, which appears only after about a second.
        // Killing it ends the wave, shows the next-wave button and sets "Round 2".
        Scene.spawner.NextWave();
        Scene.Wait(Scene.FrameTime);
        Assert.False(Scene.gm.nextWave.activeSelf);
        Assert.Equal("1 / 1", Scene.spawner.alivePerAllText.text);
        Assert.Empty(Enemies());
        Scene.Wait(1.1f);
        Enemies()[0].TakeDamage(1);
        Scene.Wait(Scene.FrameTime);
        Assert.Empty(Enemies());
        Assert.True(Scene.gm.nextWave.activeSelf);
        Assert.True(Scene.spawner.whichWaveText.gameObject.activeSelf);
        Assert.Equal("Round 2", Scene.spawner.whichWaveText.text);
    }

    [Fact]
    public void WaveSizeAndHpFollowTheWaveAndEveryTenthIsABoss()
    {
        // Wave 3 brings three enemies with 3 hp each, one per second. Killing one drops the count
        // to "2 / 3".
        PlayWave(3);
        Assert.Equal("3 / 3", Scene.spawner.alivePerAllText.text);
        Assert.Single(Enemies());
        Scene.Wait(2.5f);
        Assert.Equal(new[] { 3f, 3f, 3f }, Enemies().Select(e => e.hp));
        Enemies()[0].TakeDamage(3);
        Scene.Wait(Scene.FrameTime);
        Assert.Equal("2 / 3", Scene.spawner.alivePerAllText.text);

        // Restart clears wave 3's enemies, so wave 40 shows a single enemy with 1454 hp and the
        // Red sprite.
        Scene.gm.Restart();
        PlayWave(40);
        Assert.Equal(1454f, Enemies().Single().hp);
        Assert.Same(Scene.spawner.Red, Enemies()[0].GetComponent<Image>().sprite);
    }

    [Fact]
    public void TowerKillsForCoins()
    {
        // Coins go 150 - 50 + 10 = 110, so a kill pays 10, and the game does not end.
        Drag(ShopCard(3), 0);
        PlayWave(1);
        WaitUntil(() => Scene.spawner.EnemiesAlive == 0);
        Assert.Equal(100 + 10, Scene.currency.coins);
        Assert.False(Scene.gm.overMenu.activeSelf);
    }

    [Fact]
    public void TowerInTheShopDoesNotFire()
    {
        // No tower is on the board, only cards in the shop, so no bullet appears and the enemy
        // keeps its 1 hp.
        PlayWave(1);
        Scene.Wait(3f);
        Assert.Empty(Object.FindObjectsOfType<Bullet>());
        Assert.Equal(1f, Enemies()[0].hp);
    }

    [Fact]
    public void PointsOfALevelFireInAChain()
    {
        // A level-2 Black has two points; the second point's animator has no state until after the
        // first one fires.
        Drag(ShopCard(0), 0);
        Tower(0).Upgrade();
        PlayWave(9);
        Black[] points = Tower(0).GetComponentsInChildren<Black>();
        WaitUntil(() => points[0].GetComponent<Animator>().state != null);
        Assert.Null(points[1].GetComponent<Animator>().state);
        WaitUntil(() => points[1].GetComponent<Animator>().state != null);
        Assert.Equal("ShootAnim", points[1].GetComponent<Animator>().state);
    }

    [Fact]
    public void BlueBulletsSlow()
    {
        // A Blue hit takes a wave-5 enemy from 5 hp to 4 and its speed from 40 to 34 (×0.85),
        // compared to three decimals.
        Drag(ShopCard(1), 0);
        PlayWave(5);
        WaitUntil(() => Enemies().Any(e => e.hp < 5));
        Enemy hit = Enemies().Single(e => e.hp < 5);
        Assert.Equal(4f, hit.hp);
        Assert.Equal(40f * 0.85f, hit.speed, 3);
    }

    [Fact]
    public void RedBulletsSplash()
    {
        // A single Red hit already leaves two of the three 3-hp enemies at 2 hp.
        Drag(ShopCard(2), 0);
        PlayWave(3);
        WaitUntil(() => Enemies().Any(e => e.hp < 3));
        Assert.Equal(2, Enemies().Count(e => e.hp == 2));
    }

    [Fact]
    public void EnemyHitTwiceInAFrameDiesOnce()
    {
        // Two kills in one frame pay only once (150 + 10 = 160), and the alive count does not go
        // below zero.
        PlayWave(1);
        Enemy enemy = Enemies().Single();
        enemy.TakeDamage(1);
        enemy.TakeDamage(1);
        Scene.Wait(Scene.FrameTime);
        Assert.Equal(160, Scene.currency.coins);
        Assert.Equal(0, Scene.spawner.EnemiesAlive);
    }

    [Fact]
    public void SpeedUpCyclesAndGoesBackToOneWhenTheWaveEnds()
    {
        // SpeedUp cycles the scale 2, 3, 1 and shows the matching text for 2 and 3.
        PlayWave(1);
        Scene.gm.SpeedUp();
        Assert.Equal(2f, Time.timeScale);
        Assert.True(Scene.gm.speedUpTxt.activeSelf);
        Scene.gm.SpeedUp();
        Assert.Equal(3f, Time.timeScale);
        Assert.True(Scene.gm.speedUp2Txt.activeSelf);
        Scene.gm.SpeedUp();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Scene.gm.speedUpTxt.activeSelf || Scene.gm.speedUp2Txt.activeSelf);

        // A wave that ends at 2× puts the scale back to 1 and hides the text.
        Scene.gm.SpeedUp();
        Enemies()[0].TakeDamage(1);
        Scene.Wait(Scene.FrameTime);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Scene.gm.speedUpTxt.activeSelf);
    }

    [Fact]
    public void PauseStopsTimeAndResumeGoesBackToTheSpeedBefore()
    {
        // While paused the enemy stays in place for a full second. The menu is checked as hidden
        // only after a second wait following Resume.
        PlayWave(1);
        Scene.gm.SpeedUp();
        Scene.gm.Pause();
        Assert.True(Scene.gm.pauseMenu.activeSelf);
        Vector3 before = Enemies()[0].transform.position;
        Scene.Wait(1f);
        Assert.Equal(before, Enemies()[0].transform.position);
        Scene.gm.Resume();
        Assert.Equal(2f, Time.timeScale);
        Scene.Wait(1f);
        Assert.False(Scene.gm.pauseMenu.activeSelf);
    }

    [Fact]
    public void EnemyThroughTheWayEndsTheGame()
    {
        // Sixty seconds lets the unhindered enemy get through: the game-over menu shows, "delete"
        // is saved as "yes" and no enemy is left alive.
        PlayWave(1);
        Scene.Wait(60f);
        Assert.True(Scene.gm.overMenu.activeSelf);
        Assert.Equal("yes", PlayerPrefs.GetString("delete"));
        Assert.Equal(0, Scene.spawner.EnemiesAlive);
    }

    [Fact]
    public void RestartClearsTheSaveAndBuildsTheSceneAfresh()
    {
        // After EndScreen, Restart clears "delete" back to an empty string, empties the board,
        // resets coins to 150 and shows only the main menu.
        Drag(ShopCard(0), 0);
        Scene.gm.EndScreen();
        Scene.gm.Restart();
        Scene.Wait(Scene.FrameTime);
        Assert.Equal("", PlayerPrefs.GetString("delete"));
        Assert.Null(Tower(0));
        Assert.Equal(150, Scene.currency.coins);
        Assert.True(Scene.gm.mainMenu.activeSelf && !Scene.gm.overMenu.activeSelf);
    }

    [Fact]
    public void BoardIsSavedWhenAWaveEnds()
    {
        // The keys are one-based, so cell 0 is saved as Cell1 and cell 4 as Cell5. Cell1 is still
        // 0 before the wave, so the save happens only when the wave ends. An empty cell such as
        // Cell2 reads 0.
        Drag(ShopCard(0), 0);
        Drag(ShopCard(2), 4);
        Tower(0).Upgrade();
        Assert.Equal(0, PlayerPrefs.GetInt("Cell1"));
        PlayWave(1);
        WaitUntil(() => Scene.spawner.EnemiesAlive == 0);
        Scene.Wait(Scene.FrameTime);
        Assert.Equal(new[] { 1, 2, 0, 2, 1 }, new[] { "Cell1", "Cell1lvl", "Cell2", "Cell5", "Cell5lvl" }.Select(k => PlayerPrefs.GetInt(k)));
    }
}
