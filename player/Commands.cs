// The player's input commands: frames, keys, touches, NGUI clicks and drags and a printout of the game's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Commands
{
    // Runs one command line; false on quit.
    public static bool Execute(string line)
    {
        // Echoing each line first makes the output a transcript, with every command's result under
        // it.
        Console.WriteLine("> " + line);
        // Splitting on spaces and tabs while dropping empty entries means a blank or
        // whitespace-only line gives no words and is skipped with true, so the loop goes on.
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        // A missing argument (IndexOutOfRange), a bad number (Format or Overflow), an unknown key
        // name or swipe direction (ArgumentException) all end as "bad arguments" and return true.
        // Any other exception leaves Execute.
        try
        {
            switch (words[0])
            {
                case "wait":
                    // The invariant culture makes "wait 0.5" read as half a second whatever the
                    // machine's locale.
                    EngineHost.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return true;
                case "key":
                    // Enum.Parse with ignoreCase true accepts "escape" as well as "Escape".
                    Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    return true;
                case "swipe":
                    Swipe(words[1]);
                    return true;
                case "tap":
                    Tap(Point(words, 1));
                    return true;
                case "click":
                    Click(words[1]);
                    return true;
                case "drag":
                    // The layout is "drag path x1 y1 x2 y2": Point(words, 2) reads words 2 and 3,
                    // Point(words, 4) reads words 4 and 5.
                    Drag(words[1], Point(words, 2), Point(words, 4));
                    return true;
                case "state":
                    Console.Write(State());
                    return true;
                case "quit":
                    return false;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
        {
            Console.WriteLine("error: bad arguments: " + line);
            return true;
        }
        // This is reached only when no case returned, that is when the first word matches no
        // command.
        Console.WriteLine("error: unknown command: " + line);
        return true;
    }

    // The key is down for one frame, then up.
    private static void Key(KeyCode key)
    {
        EngineHost.PressKey(key);
        // A Step between press and release lets the game see the key down in one frame and up in
        // the next; without it both would land in the same frame.
        EngineHost.Step();
        EngineHost.ReleaseKey(key);
        EngineHost.Step();
    }

    // Mouse down at the centre, dragged 40 pixels a frame over three frames, released.
    private static void Swipe(string direction)
    {
        Vector3 step;
        switch (direction)
        {
            case "left": step = new Vector3(-40f, 0f, 0f); break;
            case "right": step = new Vector3(40f, 0f, 0f); break;
            case "up": step = new Vector3(0f, 40f, 0f); break;
            case "down": step = new Vector3(0f, -40f, 0f); break;
            default: throw new ArgumentException(direction);
        }
        // The swipe starts at the screen centre and moves 120 pixels in all. For example, "left"
        // on an 800x600 screen goes from (400,300) to (280,300) through 360 and 320.
        Vector3 pos = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        EngineHost.SetMousePosition(pos);
        EngineHost.PressMouse(0);
        EngineHost.Step();
        for (int i = 0; i < 3; i++)
        {
            pos += step;
            EngineHost.SetMousePosition(pos);
            EngineHost.Step();
        }
        EngineHost.ReleaseMouse(0);
        EngineHost.Step();
    }

    /// <summary>
    /// Reads words[i] as x and words[i + 1] as y, with z at 0, in the invariant culture.
    /// </summary>
    private static Vector3 Point(string[] words, int i)
    {
        return new Vector3(float.Parse(words[i], CultureInfo.InvariantCulture), float.Parse(words[i + 1], CultureInfo.InvariantCulture), 0f);
    }

    private static void Tap(Vector3 point)
    {
        // The press and the release each get their own frame, at the same point.
        EngineHost.SetMousePosition(point);
        EngineHost.PressMouse(0);
        EngineHost.Step();
        EngineHost.ReleaseMouse(0);
        EngineHost.Step();
    }

    // NGUI's part for the user's tap on the object: OnPress(true), OnPress(false) and OnClick to its behaviours (a button runs
    // its On Click list, a toggle or slider its On Value Change).
    private static void Click(string path)
    {
        GameObject go = Touched(path);
        if (go == null)
        {
            return;
        }
        // DontRequireReceiver lets objects without these handlers take the message without an
        // error.
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        // The click ends with the button's release.
        EngineHost.ReleaseMouse(0);
        EngineHost.Step();
    }

    // NGUI's part for a touch on the object moved from one screen point to another over three frames: OnPress, OnDragStart,
    // OnDrag each frame with the move, OnDragEnd and the release.
    private static void Drag(string path, Vector3 from, Vector3 to)
    {
        GameObject go = Touched(path);
        if (go == null)
        {
            return;
        }
        // The mouse is put at the start point before the press, so handlers that read the position
        // see where the drag begins.
        EngineHost.SetMousePosition(from);
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnDragStart", null, SendMessageOptions.DontRequireReceiver);
        for (int i = 1; i <= 3; i++)
        {
            EngineHost.SetMousePosition(Vector3.Lerp(from, to, i / 3f));
            // Each OnDrag carries a third of the whole move as a Vector2, with z dropped. From
            // (100,100) to (160,100) the delta is (20,0) three times, while the mouse goes to 120,
            // 140 and 160.
            go.SendMessage("OnDrag", (Vector2)((to - from) / 3f), SendMessageOptions.DontRequireReceiver);
            EngineHost.Step();
        }
        // The end and the release come after the last step, then one more frame runs.
        go.SendMessage("OnDragEnd", null, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        EngineHost.Step();
    }

    // The active object at path whose collider, if any, takes touches.
    private static GameObject Touched(string path)
    {
        GameObject go = Find(path);
        if (go == null)
        {
            Console.WriteLine("error: no active object " + path);
            return null;
        }
        Collider col = go.GetComponent<Collider>();
        // An object with no collider passes; only a collider that is present and disabled refuses
        // the touch.
        if (col != null && !col.enabled)
        {
            Console.WriteLine("error: " + path + " is disabled");
            return null;
        }
        return go;
    }

    // By path from a root (GameObject.Find), else the first active object whose path ends with it.
    public static GameObject Find(string path)
    {
        // GameObject.Find returns only active objects; when that fails the suffix search below is
        // tried.
        GameObject go = GameObject.Find(path);
        if (go != null)
        {
            return go;
        }
        // Matching on "/" + path means "Panel/Yes" matches "UI Root/YesNoDialog/Panel/Yes" but
        // "Yes" does not match "NoYes". When several objects match, the one returned depends on
        // the order FindObjectsOfType enumerates them.
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            string full = PathOf(t);
            if (full == path || full.EndsWith("/" + path))
            {
                return t.gameObject;
            }
        }
        return null;
    }

    private static string PathOf(Transform t)
    {
        // Recurses up to the root and joins the names root first with "/".
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    public static string State()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        // The save line appears only once save data is loaded.
        if (ChouchouData.Get != null && ChouchouData.Get.Data != null)
        {
            ChouchouData.SaveData d = ChouchouData.Get.Data;
            // Empty spell slots print as "-" so the comma-separated list keeps one entry per slot.
            sb.AppendFormat("save: level {0}, XP {1}, gold {2}, weapon {3}, shield {4}, spells {5}\n", d.Level, d.XP, d.Gold,
                ShopName(d.Weapon, true), ShopName(d.Shield, false), string.Join(",", Array.ConvertAll(d.Spells, s => string.IsNullOrEmpty(s) ? "-" : s)));
        }
        if (MenuManager.Get != null)
        {
            sb.Append(MapScene.State());
        }
        // What the screen shows: the text of each active label, by path.
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            if (label.enabled && label.text.Length > 0)
            {
                sb.AppendLine(PathOf(label.transform) + ": " + label.text);
            }
        }
        if (Game.Get != null && Game.Get.Chouchou != null)
        {
            Chouchou hero = Game.Get.Chouchou;
            // The "0.#" format prints 7.5 as "7.5" and 10 as "10".
            sb.AppendFormat(CultureInfo.InvariantCulture, "hero: HP {0:0.#}/{1:0.#}, attack {2}, defense {3}, mana {4}\n", hero.HP, hero.MaxHP, hero.Attack, hero.Defense, hero.Mana);
            sb.Append(Board());
        }
        return sb.ToString();
    }

    private static string ShopName(int index, bool weapon)
    {
        // Without ShopItems, or below when the index is out of the list's range, only the number
        // is printed; otherwise the number is followed by the item's name.
        if (ShopItems.Get == null)
        {
            return index.ToString();
        }
        List<ShopItemDesc> list = weapon ? ShopItems.Get.Weapons : ShopItems.Get.Shields;
        return index < list.Count ? index + " " + list[index].Name : index.ToString();
    }

    // The board's items by square, top row first: "." for an empty square, blank where there is no square.
    private static string Board()
    {
        Dictionary<(int, int), string> names = new Dictionary<(int, int), string>();
        // width starts at 1 so an empty square's "." still fills its column; with no background
        // keys minY stays above maxY and the board has no rows.
        int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue, width = 1;
        foreach (int key in Game.Get.BackgroundItemsByPos.Keys)
        {
            // Keys hold 1000 * y + x, and rounding recovers y when x is negative. Key 3002 gives y
            // 3, x 2; key 2995 gives y round(2.995) = 3, x -5; key -998 gives y -1, x 2.
            int y = (int)Math.Round(key / 1000.0), x = key - 1000 * y;
            names[(x, y)] = ".";
            minX = Math.Min(minX, x);
            maxX = Math.Max(maxX, x);
            minY = Math.Min(minY, y);
            maxY = Math.Max(maxY, y);
        }
        foreach (Item item in Game.Get.ItemsByPos.Values)
        {
            // Inactive items are skipped, so the square shows "." or its background. Every column
            // is padded to the longest item name so the rows line up.
            if (item != null && item.gameObject.activeInHierarchy)
            {
                names[(Mathf.RoundToInt(item.Pos.x), Mathf.RoundToInt(item.Pos.y))] = item.Name;
                width = Math.Max(width, item.Name.Length);
            }
        }
        StringBuilder sb = new StringBuilder("board:\n");
        for (int y = maxY; y >= minY; y--)
        {
            StringBuilder row = new StringBuilder();
            for (int x = minX; x <= maxX; x++)
            {
                string name;
                // Each cell is a space then the name padded to width; a position with no square
                // gets only padding.
                row.Append(' ').Append((names.TryGetValue((x, y), out name) ? name : "").PadRight(width));
            }
            // TrimEnd drops the trailing blanks of the last cells.
            sb.AppendLine(row.ToString().TrimEnd());
        }
        return sb.ToString();
    }
}
