// The player's input commands: frames, keys, touches, NGUI clicks and a printout of the game's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Commands
{
    private const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // Runs one command line; false on quit.
    public static bool Execute(string line)
    {
        Console.WriteLine("> " + line);
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        try
        {
            switch (words[0])
            {
                case "wait":
                    EngineHost.RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return true;
                case "key":
                    Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    return true;
                case "swipe":
                    Swipe(words[1]);
                    return true;
                case "tap":
                    Tap(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    return true;
                case "click":
                    Click(words[1], words.Length > 2 ? words[2] : null);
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
        Console.WriteLine("error: unknown command: " + line);
        return true;
    }

    // The key is down for one frame, then up.
    private static void Key(KeyCode key)
    {
        EngineHost.PressKey(key);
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

    private static void Tap(float x, float y)
    {
        EngineHost.SetMousePosition(new Vector3(x, y, 0f));
        EngineHost.PressMouse(0);
        EngineHost.Step();
        EngineHost.ReleaseMouse(0);
        EngineHost.Step();
    }

    // NGUI's part: OnPress(false) and OnClick on the object's behaviours, or the handler the button calls: "Method" on the first component
    // (on the object, its parents, then anywhere active) that has it, or "Type.Method" on that component of the same UI
    // root, active or not.
    private static void Click(string path, string handler)
    {
        GameObject go = Find(path);
        if (go == null)
        {
            Console.WriteLine("error: no active object " + path);
            return;
        }
        Collider col = go.GetComponent<Collider>();
        if (col != null && !col.enabled)
        {
            Console.WriteLine("error: " + path + " is disabled");
            return;
        }
        if (handler == null)
        {
            go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                Call(mb, "OnClick");
            }
        }
        else
        {
            bool found = false;
            int dot = handler.IndexOf('.');
            if (dot > 0)
            {
                Transform root = go.transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                string type = handler.Substring(0, dot);
                handler = handler.Substring(dot + 1);
                found = CallFirst(Array.FindAll(root.GetComponentsInChildren<MonoBehaviour>(true), mb => mb.GetType().Name == type), handler);
            }
            for (Transform t = go.transform; t != null && !found && dot < 0; t = t.parent)
            {
                found = CallFirst(t.GetComponents<MonoBehaviour>(), handler);
            }
            if (!found && (dot > 0 || !CallFirst(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(), handler)))
            {
                Console.WriteLine("error: no handler " + handler);
                return;
            }
        }
        // The click ends with the button's release.
        EngineHost.ReleaseMouse(0);
        EngineHost.Step();
    }

    private static bool CallFirst(MonoBehaviour[] behaviours, string method)
    {
        foreach (MonoBehaviour mb in behaviours)
        {
            if (Call(mb, method))
            {
                return true;
            }
        }
        return false;
    }

    private static bool Call(MonoBehaviour mb, string method)
    {
        for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(method, ANY | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null)
            {
                try
                {
                    m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                return true;
            }
        }
        return false;
    }

    // By path from a root (GameObject.Find), else the first active object whose path ends with it.
    public static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go != null)
        {
            return go;
        }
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
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    public static string State()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        if (ChouchouData.Get != null && ChouchouData.Get.Data != null)
        {
            ChouchouData.SaveData d = ChouchouData.Get.Data;
            sb.AppendFormat("save: level {0}, XP {1}, gold {2}, weapon {3}, shield {4}, spells {5}\n", d.Level, d.XP, d.Gold,
                ShopName(d.Weapon, true), ShopName(d.Shield, false), string.Join(",", Array.ConvertAll(d.Spells, s => string.IsNullOrEmpty(s) ? "-" : s)));
        }
        if (MenuManager.Get != null)
        {
            sb.Append(MapScene.State());
        }
        if (Game.Get != null && Game.Get.Chouchou != null)
        {
            Chouchou hero = Game.Get.Chouchou;
            sb.AppendFormat(CultureInfo.InvariantCulture, "hero: HP {0:0.#}/{1:0.#}, attack {2}, defense {3}, mana {4}\n", hero.HP, hero.MaxHP, hero.Attack, hero.Defense, hero.Mana);
            sb.Append(Board());
        }
        return sb.ToString();
    }

    private static string ShopName(int index, bool weapon)
    {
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
        int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue, width = 1;
        foreach (int key in Game.Get.BackgroundItemsByPos.Keys)
        {
            int y = (int)Math.Round(key / 1000.0), x = key - 1000 * y;
            names[(x, y)] = ".";
            minX = Math.Min(minX, x);
            maxX = Math.Max(maxX, x);
            minY = Math.Min(minY, y);
            maxY = Math.Max(maxY, y);
        }
        foreach (Item item in Game.Get.ItemsByPos.Values)
        {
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
                row.Append(' ').Append((names.TryGetValue((x, y), out name) ? name : "").PadRight(width));
            }
            sb.AppendLine(row.ToString().TrimEnd());
        }
        return sb.ToString();
    }
}
