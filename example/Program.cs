// The host's part: builds the scene, runs the frame loop and turns typed commands into the button
// presses and drags a player makes, then prints the screen as plain lines.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// One frame is stepped right after loading so that every behaviour's Start runs before the first
// screen is printed; Engine.Step calls Start for each behaviour that has not started yet.
Scene.Load();
Engine.Step(Scene.FrameTime);
Print();
string line;
// Input ends at end of stream or at a line that reads quit once trimmed.
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    // Empty entries are dropped, so a blank or all-space line gives no words and is skipped
    // without printing.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    // Run gives an error message or null, and the screen is printed again only when the command
    // went through.
    string error = Run(words);
    if (error != null)
    {
        Console.WriteLine(error);
        continue;
    }
    Print();
}

string Run(string[] w)
{
    GameManager gm = Scene.gm;
    // The cases that break fall through to the one frame step at the end. Cases that return, such
    // as Press and wait, do their own stepping. pause and restart call the manager directly, with
    // no check that a button is shown.
    switch (w[0])
    {
        case "start": return Press(gm.mainMenu, gm.GameStart);
        case "next": return Press(gm.nextWave, Scene.spawner.NextWave);
        case "speed": return Press(gm.speedUp, gm.SpeedUp);
        case "pause": gm.Pause(); break;
        case "resume": return Press(gm.pauseMenu, gm.Resume);
        case "restart": gm.Restart(); break;
        case "wait":
            if (w.Length < 2 || !float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            {
                return "usage: wait SECONDS";
            }
            Scene.Wait(seconds);
            return null;
        case "buy":
        case "drag":
            // For buy, w[1] is the tower type and w[2] the cell. For drag, both are cell numbers.
            // For example, "buy Red 3" finds the slot named ShopRed and drops its card on
            // cells[2].
            ItemSlot to = Cell(w.Length > 2 ? w[2] : "");
            Transform slot = Scene.shop.FirstOrDefault(s => w.Length > 1 && s.name == "Shop" + w[1]);
            // For buy, from stays null, so the card below is taken from the shop slot instead of a
            // cell.
            ItemSlot from = w[0] == "drag" ? Cell(w.Length > 1 ? w[1] : "") : null;
            if (to == null || (w[0] == "drag" && from == null))
            {
                return "unknown cell: use 1 to " + Scene.cells.Length;
            }
            if (w[0] == "buy" && slot == null)
            {
                return "unknown type: Black, Blue, Red or Yellow";
            }
            Item card = (from != null ? from.transform : slot).GetComponentInChildren<Item>();
            if (card == null)
            {
                return "cell " + w[1] + " holds no tower";
            }
            // Scene.Drag only replays the drag events. Whether the card is placed and paid for is
            // decided by DragHandler and the cell.
            Scene.Drag(card.gameObject, to);
            break;
        default:
            return "unknown command: start, buy TYPE CELL, drag FROM TO, next, speed, pause, resume, restart, wait SECONDS, quit";
    }
    Engine.Step(Scene.FrameTime);
    return null;
}

// shown is the object whose activeSelf gates the click. For start and resume it is the menu
// itself, not a button.
string Press(GameObject shown, Action click)
{
    if (!shown.activeSelf)
    {
        return "that button is not shown";
    }
    click();
    Engine.Step(Scene.FrameTime);
    return null;
}

ItemSlot Cell(string number)
{
    // Cells are numbered from 1 for the player. For example, "7" gives cells[6], while "0", "16"
    // or a word gives null.
    return int.TryParse(number, out int n) && n >= 1 && n <= Scene.cells.Length ? Scene.cells[n - 1] : null;
}

void Print()
{
    GameManager gm = Scene.gm;
    WaveSpawner ws = Scene.spawner;
    // The alive-count label is preferred while it is shown; otherwise the wave label is printed.
    Text wave = ws.alivePerAllText.gameObject.activeSelf ? ws.alivePerAllText : ws.whichWaveText;
    // The speed is read from which label object is active, with neither meaning 1x.
    string speed = gm.speedUpTxt.activeSelf ? "2x" : gm.speedUp2Txt.activeSelf ? "3x" : "1x";
    Console.WriteLine("coins: " + Scene.currency.coins + "   " + wave.gameObject.name + ": " + wave.text);
    Console.WriteLine("buttons: " + (gm.nextWave.activeSelf ? "next-wave " : "") + (gm.speedUp.activeSelf ? "speed-up " : "")
        + "  speed label: " + speed + "   timeScale: " + Time.timeScale);
    Console.WriteLine("menus: " + Shown(gm.mainMenu) + Shown(gm.pauseMenu) + Shown(gm.overMenu) + Shown(ws.enemiesComing));
    // Only animators that have played a state are listed. Distinct merges the many firing points
    // that share a name and a state.
    Console.WriteLine("animations: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => a.state != null).Select(a => a.name + "=" + a.state).Distinct()));
    Console.WriteLine("cells: " + string.Join(" ", Scene.cells.Select((c, i) => (i + 1) + ":" + Tower(c.transform))));
    // A card counts as grey when its image colour differs from the base colour set on its Item.
    Console.WriteLine("shop: " + string.Join(" ", Scene.shop.Select(s => s.GetComponentInChildren<Item>()).Select(c => c.type + " " + c.cost
        + (c.GetComponent<Image>().color.Equals(c.baseColor) ? "" : " (grey)"))));
    Console.WriteLine("enemies (hp, speed): " + string.Join(" | ", ws.GetComponentsInChildren<Enemy>().Select(e => e.hp + ", " + e.speed)));
    // Keys that were never set read as 0, so cells whose value and level are both 0 are left out.
    Console.WriteLine("saved: " + string.Join(" ", Scene.cells.Select(c => c.name + "=" + PlayerPrefs.GetInt(c.name) + "/" + PlayerPrefs.GetInt(c.name + "lvl"))
        .Where(s => !s.EndsWith("=0/0"))) + "   delete: " + PlayerPrefs.GetString("delete"));
}

string Shown(GameObject menu)
{
    return menu.activeSelf ? menu.name + " " : "";
}

string Tower(Transform cell)
{
    Item item = cell.GetComponentInChildren<Item>();
    // For example, a level-2 Red tower prints as Red2.
    return item == null ? "-" : item.type + item.level;
}
