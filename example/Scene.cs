// The host building the game's one scene in code, as Unity would load it: the GameObjects and
// components it holds, with their inspector values. Art is blank: sprites are empty placeholders.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Each stepped frame covers 1/30 of a second of unscaled time.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    public static GameManager gm;
    public static WaveSpawner spawner;
    public static CurrencyManager currency;
    public static ItemSlot[] cells;
    public static Transform[] shop;

    public static void Load()
    {
        // The builder is registered under build index 0. LoadScene then clears whatever scene was
        // there and runs Build.
        Engine.AddScene(0, Build);
        SceneManager.LoadScene(0);
    }

    // Runs frames of FrameTime for that many seconds.
    public static void Wait(float seconds)
    {
        // The frame count is rounded. For example, 1 second gives 30 frames, while 0.01 seconds
        // rounds to 0 frames and does nothing.
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
            Engine.Step(FrameTime);
    }

    // The event system's part of a drag that ends over a cell.
    public static void Drag(GameObject card, ItemSlot cell)
    {
        // The mouse is set to the cell's position so that OnDrag moves the card onto it. OnDrop
        // must come before OnEndDrag, because OnEndDrag judges by the card's parent whether a cell
        // took it. No event data is passed.
        DragHandler drag = card.GetComponent<DragHandler>();
        Input.mousePosition = cell.transform.position;
        drag.OnBeginDrag(null);
        drag.OnDrag(null);
        cell.OnDrop(null);
        drag.OnEndDrag(null);
    }

    static void Build()
    {
        Transform canvas = new GameObject("Canvas").transform;
        Transform prefabs = new GameObject("Prefabs").transform;
        // Prefabs sit under an inactive parent, so their behaviours never Start or Update and Find
        // calls skip them. Copies keep their own active flag, which is true, so they run once
        // placed elsewhere.
        prefabs.gameObject.SetActive(false);

        gm = Child(canvas, "GameManager", 0, 0).AddComponent<GameManager>();
        gm.gameSpeed = new[] { 1, 2, 3 };
        // The next-wave and speed-up buttons share one position.
        gm.nextWave = Child(canvas, "NextWave", 700, 500);
        gm.speedUp = Child(canvas, "SpeedUp", 700, 500);
        gm.speedUpTxt = Label(canvas, "SpeedUpTxt", "2x");
        gm.speedUp2Txt = Label(canvas, "SpeedUp2Txt", "3x");
        gm.pauseMenu = Child(canvas, "PauseMenu", 0, 0);
        gm.pauseMenu.AddComponent<Animator>();
        // Hidden menus are left out of the printed menu line.
        gm.pauseMenu.SetActive(false);
        gm.overMenu = Child(canvas, "GameOverMenu", 0, 0);
        gm.overMenu.SetActive(false);
        gm.mainMenu = Child(canvas, "MainMenu", 0, 0);

        // The way runs around the board: in at the top left, out at the bottom left.
        spawner = Child(canvas, "WaveSpawner", 0, 0).AddComponent<WaveSpawner>();
        // Enemies walk the children of the Way object in order. From the spawn point (0,400) the
        // walk is 700+400+700 = 1800 units, which at the prefab's start speed of 40 takes 45
        // seconds of scaled time.
        spawner.spawnPoint = Child(canvas, "SpawnPoint", 0, 400).transform;
        spawner.enemiesComing = Label(canvas, "EnemiesComing", "Enemies coming!");
        spawner.enemiesComing.SetActive(false);
        spawner.alivePerAllText = Label(canvas, "AlivePerAll", "").GetComponent<Text>();
        spawner.whichWaveText = Label(canvas, "WhichWave", "Round 1").GetComponent<Text>();
        GameObject way = Child(canvas, "Way", 0, 0);
        spawner.wayAnim = way.AddComponent<Animator>();
        Child(way.transform, "Point1", 700, 400);
        Child(way.transform, "Point2", 700, 0);
        Child(way.transform, "Point3", 0, 0);
        spawner.Red = new Sprite { name = "Red" };
        spawner.Green = new Sprite { name = "Green" };
        spawner.Gray = new Sprite { name = "Gray" };

        // The Enemy tag and the Collider let bullets find the enemy through Physics.OverlapSphere.
        GameObject enemy = Picture(prefabs, "Enemy", new Color(0.5f, 0.3f, 0.1f));
        enemy.tag = "Enemy";
        enemy.AddComponent<Collider>();
        Enemy stats = enemy.AddComponent<Enemy>();
        stats.startSpeed = 40f;
        stats.worth = 10;
        spawner.enemy = enemy;

        currency = Child(canvas, "CurrencyManager", 0, 0).AddComponent<CurrencyManager>();
        // 150 coins are enough for three Black cards, or one Black and one Blue with 40 left.
        currency.coins = 150;

        // All cells share one animator for the not-enough-money cue.
        Animator notEnoughMoney = Child(canvas, "NotEnoughMoney", 0, 0).AddComponent<Animator>();
        cells = new ItemSlot[15];
        for (int i = 0; i < cells.Length; i++)
        {
            // Cells form 5 columns by 3 rows. For example, i = 7 (Cell8) sits at x = 150 + 2*100 =
            // 350 and y = 100 + 1*100 = 200. The Cell tag is how DragHandler finds them.
            GameObject cell = Child(canvas, "Cell" + (i + 1), 150 + i % 5 * 100, 100 + i / 5 * 100);
            cell.tag = "Cell";
            cells[i] = cell.AddComponent<ItemSlot>();
            cells[i].anim = notEnoughMoney;
        }

        GameObject impact = Picture(prefabs, "ImpactEffect", new Color(1f, 1f, 1f));
        Color black = new Color(0.2f, 0.2f, 0.2f), blue = new Color(0.2f, 0.4f, 1f), red = new Color(1f, 0.2f, 0.2f), yellow = new Color(1f, 0.9f, 0.2f);
        // The slots are 150 apart at y = -100. Only Red's bullet has a blast radius (60), and only
        // Blue's is a SlowBullet.
        shop = new[]
        {
            Card(canvas, 150, "Black", 50, black, typeof(Black), Bullet<Bullet>(prefabs, "BlackBullet", black, 0f, impact)),
            Card(canvas, 300, "Blue", 60, blue, typeof(Blue), Bullet<SlowBullet>(prefabs, "BlueBullet", blue, 0f, impact)),
            Card(canvas, 450, "Red", 70, red, typeof(Red), Bullet<Bullet>(prefabs, "RedBullet", red, 60f, impact)),
            Card(canvas, 600, "Yellow", 50, yellow, typeof(Yellow), Bullet<Bullet>(prefabs, "YellowBullet", yellow, 0f, impact)),
        };
    }

    // A shop slot with its price label and a card; level n of the card holds n firing points.
    static Transform Card(Transform canvas, float x, string type, int cost, Color color, Type point, GameObject bullet)
    {
        // The "Shop" + type name is what Program looks up for the buy command.
        Transform slot = Child(canvas, "Shop" + type, x, -100).transform;
        Label(slot, "Price", "");
        GameObject card = Child(slot, type, slot.position.x, slot.position.y);
        Item item = card.AddComponent<Item>();
        item.type = type;
        item.level = 1;
        item.cost = cost;
        item.baseColor = color;
        // All six level objects start inactive. Level n holds n firing points, so each card
        // carries 1+2+...+6 = 21 of them.
        item.levels = new GameObject[6];
        card.AddComponent<DragHandler>();
        card.AddComponent<CanvasGroup>();
        card.AddComponent<Image>().color = color;
        for (int n = 1; n <= 6; n++)
        {
            item.levels[n - 1] = Child(card.transform, "Level" + n, slot.position.x, slot.position.y);
            item.levels[n - 1].SetActive(false);
            // point is a type chosen at run time, so the fields are set through dynamic. Each
            // firing point is linked to the one before it, and only the first is flagged as first.
            dynamic previous = null;
            for (int i = 0; i < n; i++)
            {
                // The points of one level are spaced 10 apart along x.
                GameObject firing = Child(item.levels[n - 1].transform, "Point" + (i + 1), slot.position.x + i * 10, slot.position.y);
                firing.AddComponent<Animator>();
                dynamic p = firing.AddComponent(point);
                p.bulletPrefab = bullet;
                p.firePoint = firing.transform;
                p.firstPoint = i == 0;
                p.previousPoint = previous;
                p.waitTime = 0.3f;
                if (point == typeof(Blue))
                {
                    p.slowpercent = 0.15f;
                }
                previous = p;
            }
        }
        return slot;
    }

    static GameObject Bullet<T>(Transform prefabs, string name, Color color, float explosionRadius, GameObject impact) where T : Bullet
    {
        GameObject go = Picture(prefabs, name, color);
        T bullet = go.AddComponent<T>();
        // Every bullet prefab gets the same speed of 400.
        bullet.speed = 400f;
        bullet.explosionRadius = explosionRadius;
        bullet.impactEffect = impact;
        return go;
    }

    // An Image with a child Image, as the enemy and the impact effect are drawn.
    static GameObject Picture(Transform parent, string name, Color color)
    {
        GameObject go = Child(parent, name, 0, 0);
        go.AddComponent<Image>().color = color;
        // The inner image takes the same colour as the outer one.
        Child(go.transform, "Inner", 0, 0).AddComponent<Image>().color = color;
        return go;
    }

    static GameObject Label(Transform parent, string name, string text)
    {
        GameObject go = Child(parent, name, 0, 0);
        go.AddComponent<Text>().text = text;
        return go;
    }

    static GameObject Child(Transform parent, string name, float x, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        // The position is set after parenting and is in world coordinates. For example, a card
        // child given slot.position sits exactly on its slot.
        go.transform.position = new Vector3(x, y);
        return go;
    }
}
