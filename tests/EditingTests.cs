// The designers' tools: a board and the items' data saved from the editor are what the game plays; decor is saved and rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class EditingTests : PlayerTest
{
    // The editor saves write "Assets/Resources/…" under the working folder: point both at a copy of the data.
    private static void InCopyOfProject(string dataPath, Action edit)
    {
        // The resource root and the working folder are both kept here so that the finally block
        // can restore them, even when the edit throws.
        string repo = EngineHost.ResourcesPath, cwd = Directory.GetCurrentDirectory();
        string project = Path.Combine(dataPath, "project"), resources = Path.Combine(project, "Assets", "Resources");
        // Every file under the resource root, at any depth, is copied to the same relative path
        // under project/Assets/Resources. File.Copy does not overwrite, so dataPath must not
        // already hold such a project.
        foreach (string file in Directory.GetFiles(repo, "*.*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(resources, Path.GetRelativePath(repo, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // From here on, reads come from the copy and the editor's relative "Assets/Resources"
        // saves land in it, so the data the other tests read is not touched.
        EngineHost.ResourcesPath = resources;
        Directory.SetCurrentDirectory(project);
        try
        {
            edit();
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
            EngineHost.ResourcesPath = repo;
            // ItemsData is reloaded from the restored path, so values changed and saved during the
            // edit (such as the Rat's Hp) do not stay in the shared instance.
            ItemsData.Get.Load();
        }
    }

    private static Transform Node(string name, Transform parent, Vector3 localPosition)
    {
        Transform t = new GameObject(name).transform;
        t.parent = parent;
        t.localPosition = localPosition;
        return t;
    }

    [Fact]
    public void SavedBoardAndItemsArePlayed()
    {
        InCopyOfProject(DataPath, () =>
        {
            // Cell i stands at x = i % 3, z = i / 3, so Chouchou is at (1, 0), the Rat at (1, 1)
            // and the null at (1, 2). The board printed below lists these rows top first.
            string[] names = { "Coin", "Chouchou", "Coin", "Jade", "Rat", "Shield", "Coin", null, "Sword" };
            List<Transform> squares = new List<Transform>(), items = new List<Transform>();
            Transform board = new GameObject("Board").transform;
            for (int i = 0; i < names.Length; i++)
            {
                Vector3 pos = new Vector3(i % 3, 0f, i / 3);
                // The squares are off the grid by (0.2, 0, -0.1): square 6, placed at (0.2, 0,
                // 1.9), is expected back as FrozenGround at (0, 0, 2).
                squares.Add(Node("Square", board, pos + new Vector3(0.2f, 0f, -0.1f)));
                if (names[i] != null)
                {
                    items.Add(Node(names[i], board, pos));
                    // Only the named cells get an item, so items[4] is the Rat: the null at index
                    // 7 comes after it.
                    items[items.Count - 1].gameObject.AddComponent<EditorItem>().Name = names[i];
                }
            }
            squares[6].tag = "Frozen";
            items[4].localRotation = Quaternion.Euler(0f, 90f, 0f);
            // This object has no EditorItem. The board asserted below shows only the named items,
            // so it adds nothing there.
            items.Add(Node("NoEditorItem", board, Vector3.one));
            LevelData data = new LevelData();
            data.SetSquares(squares.ToArray());
            data.SetItems(items.ToArray());
            data.Save("C0L1");
            ((MonsterDesc)ItemsData.Get.Find("Rat")).Hp = 42;
            ItemsData.Get.Save();

            Start(1f);
            Run("click Intro/SkipButton", "wait 2", "tap 320 568", "wait 0.5", "click IntroSkip");
            Assert.Equal(" Coin     .        Sword\n Jade     Rat      Shield\n Coin     Chouchou Coin\n",
                Commands.State().Split("board:\n")[1]);
            Monster rat = (Monster)Game.Get.ItemsByPos[Game.GetKey(new Vector2(1f, 1f))];
            Assert.Equal(42f, rat.HP);
            Assert.Equal(90f, rat.transform.eulerAngles.y, 3);
            Assert.Equal(new Vector3(0f, 0f, 2f), GameObject.Find("FrozenGround(Clone)").transform.position);
        });
    }

    // The editor's camera looks at the board's plane: the arrow keys pan it, a middle-button drag keeps the grabbed point
    // under the mouse, the wheel moves it in, no closer than -12, and out.
    [Fact]
    public void EditorCameraPansDragsAndZooms()
    {
        GameObject go = new GameObject("EditorCamera");
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        go.AddComponent<EditorCamera>();
        go.transform.position = new Vector3(0f, 0f, -15f);
        EngineHost.SetMousePosition(new Vector3(320f, 568f, 0f));
        EngineHost.PressKey(KeyCode.RightArrow);
        EngineHost.RunFor(5 * EngineHost.DeltaTime);
        EngineHost.ReleaseKey(KeyCode.RightArrow);
        EngineHost.Step();
        Assert.Equal(new Vector3(1f, 0f, -15f), go.transform.position);

        EngineHost.PressMouse(2);
        EngineHost.Step();
        // Button 2 is the middle button. The grabbed world point is read on the press's first
        // frame, then the mouse moves 100 px right and 68 px down.
        Vector3 grabbed = Utils.GetWorldPositionOnPlane(Input.mousePosition, 0f);
        EngineHost.SetMousePosition(new Vector3(420f, 500f, 0f));
        EngineHost.Step();
        EngineHost.ReleaseMouse(2);
        EngineHost.Step();
        Assert.True((grabbed - Utils.GetWorldPositionOnPlane(Input.mousePosition, 0f)).magnitude < 1e-3f);
        // Keeping that point under the mouse moves the camera left of x = 1 and above y = 0.
        Assert.True(go.transform.position.x < 1f && go.transform.position.y > 0f);

        float[] zoomed = new float[5];
        for (int i = 0; i < 5; i++)
        {
            EngineHost.SetAxis("Mouse ScrollWheel", i < 4 ? 0.1f : -0.1f);
            EngineHost.Step();
            zoomed[i] = go.transform.position.z;
        }
        // The first four wheel steps go in, taking z from -15 to -14, -13 and -12. The fourth
        // stays clamped at -12, and the step out returns it to -13.
        Assert.Equal(new[] { -14f, -13f, -12f, -12f, -13f }, zoomed);
    }

    // Nested decor keeps its depth: each entry goes back under its own parent, not under the root.
    [Fact]
    public void DecorHierarchyIsRebuiltNested()
    {
        EngineHost.BuildObjects(() =>
        {
            foreach (string name in new[] { "Tree", "Flower", "Rock" })
            {
                global::Build.Prefab("DecorsPrefabs/" + name);
            }
        });
        Transform decor = new GameObject("Decor").transform;
        Transform tree = Node("Tree", decor, new Vector3(1f, 2f, 3f));
        // The Rock sits two levels down with a 45° turn. The second Flower and the root Rock
        // repeat names at other depths, so a flat rebuild would not match.
        Node("Rock", Node("Flower", tree, Vector3.up), Vector3.forward).localRotation = Quaternion.Euler(0f, 45f, 0f);
        Node("Flower", tree, Vector3.right);
        Node("Rock", decor, Vector3.left);
        // The save goes through a string and back, so the rebuild works from the serialized
        // entries alone.
        List<PrefabObject> saved = Serialization.FromString<List<PrefabObject>>(Serialization.ObjectToString(PrefabHierarchy.Save(decor)));

        Transform copy = new GameObject("Copy").transform;
        PrefabHierarchy.Create(copy, saved);
        Assert.Equal(Describe(decor), Describe(copy));
    }

    /// <summary>
    /// Each child's name, local position and rotation angles are written, then its own children in
    /// brackets, depth first. Equal strings mean the same tree in the same child order.
    /// </summary>
    private static string Describe(Transform t)
    {
        string s = "";
        foreach (Transform child in t)
        {
            s += child.name + child.localPosition + child.localRotation.eulerAngles + "[" + Describe(child) + "]";
        }
        return s;
    }
}
