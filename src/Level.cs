/*
 * Holds a map level button and the LevelData record for level layouts. Init turns the
 * chapter-local Number into a global number, compares it with the current level to choose a
 * status, and updates the lock, chest and stars through the LevelInfo on the first child. Clicks
 * on unlocked levels go to LevelMenuHandler. LevelData keeps squares and items as pipe-separated
 * strings; Save writes them and Load, GetSquares and GetItems read them back.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class Level : MonoBehaviour
{
    public int Number;
    public List<Objective> ObjectiveList;

    public enum Status
    {
        Locked,
        Open,
        Completed,
        DebugUnlocked,
    }

    public Status LevelStatus { get; private set; }
    public string Name { get; private set; }

    int mRealNumber = -1;

    LevelInfo mInfo;

	void Awake()
    {
        Name = transform.name;

        if (transform.childCount > 0)
        {
            // Reset, Init and UpdateStars all use mInfo, so each level needs a LevelInfo on its
            // first child.
            mInfo = transform.GetChild(0).GetComponent<LevelInfo>();
        }
    }

    public void OnClick()
    {
        if (LevelStatus != Status.Locked)
        {
            Sound.Get.Play("GUI_Click");
            LevelMenuHandler.Get.SelectLevel(this, false);
        }
    }

    public void Reset()
    {
        mInfo.Lock.enabled = false;
        mInfo.StarsBackground.enabled = false;

        foreach (UISprite star in mInfo.Stars)
        {
            star.enabled = false;
        }
    }
    
    public int GetRealNumber()
    {
        // Is computed once then it's cached
        if (mRealNumber < 0)
        {
            // Uses Global's current chapter at the first call. Number 3 after chapters of 10 and
            // 12 levels caches 25, and later chapter changes don't alter it.
            mRealNumber = Number;
            for (int i = 0; i < Global.Get.CurrentChapter; i++)
            {
                mRealNumber += ChapterManager.Get.ChapterList[i].LevelCount;
            }
        }

        return mRealNumber;
    }

    public void Init(int currentLevelNumber, float scale)
    {
        transform.localScale = new Vector3(scale, scale, 1.0f);

        int realNumber = GetRealNumber();

        // Example: with current level 25, lower numbers are Completed and 25 is Open. Higher
        // numbers are Locked, or DebugUnlocked under the debug setting.
        if (realNumber < currentLevelNumber)
            LevelStatus = Status.Completed;
        else if (realNumber == currentLevelNumber)
            LevelStatus = Status.Open;
        else
        {
            if (DebugSettings.Get.AllLevelsUnlocked)
                LevelStatus = Status.DebugUnlocked;
            else
                LevelStatus = Status.Locked;
        }

        // ChestLevels is checked against the chapter-local Number; a locked level never shows its
        // chest.
        bool chest = ChapterManager.Get.ChapterList[Global.Get.CurrentChapter].ChestLevels.Contains(Number);
        mInfo.Chest.enabled = chest && LevelStatus != Status.Locked;

        switch(LevelStatus)
        {
            case Status.Open:
                mInfo.Lock.enabled = false;
                mInfo.StarsBackground.enabled = true;
                UpdateStars(realNumber);
                break;
            case Status.Completed:
                mInfo.Lock.enabled = false;
                mInfo.StarsBackground.enabled = true;
                UpdateStars(realNumber);
                break;
            case Status.Locked:
                mInfo.Lock.enabled = true;
                mInfo.StarsBackground.enabled = false;
                break;
            // DebugUnlocked levels skip UpdateStars, so their stars and objectives'
            // AlreadyCompleted are not refreshed.
            case Status.DebugUnlocked:
                mInfo.Lock.enabled = false;
                mInfo.StarsBackground.enabled = true;
                break;
        }
    }

    void UpdateStars(int realNumber)
    {
        ChouchouData.LevelProgress levelProgress = ChouchouData.Get.FindLevelProgress(realNumber);
        if (levelProgress != null)
        {
            int starCount = 0;
            for (int i = 0; i < levelProgress.CompletedObjectives.Count; i++)
            {
                // Stops at the shorter of the saved flags and ObjectiveList, copying each flag
                // onto its objective.
                if (i >= ObjectiveList.Count)
                    break;

                ObjectiveList[i].AlreadyCompleted = levelProgress.CompletedObjectives[i];

                if (levelProgress.CompletedObjectives[i])
                    starCount++;
            }

            // Only enables stars; Reset is what clears them.
            for (int i = 0; i < starCount; i++)
            {
                mInfo.Stars[i].enabled = true;
            }

            // An opened chest hides the icon even when Init enabled it.
            if (levelProgress.OpenedChest)
            {
                mInfo.Chest.enabled = false;
            }
        }
    }
}

[Serializable]
public struct LevelData
{
    public string[] Squares;
    public string[] Items;

    /// <summary>
    /// A missing asset yields a default LevelData with null arrays, which GetSquares and GetItems
    /// need filled.
    /// </summary>
    public static LevelData Load(string sceneName)
    {
        TextAsset asset = Resources.Load<TextAsset>("Levels/" + sceneName);
        if (asset == null)
        {
            Debug.LogWarning("No level data for scene " + sceneName);
            return new LevelData();
        }

        LevelData data = Serialization.DeserialiseFromTextAsset<LevelData>(asset);

        return data;
    }

    public void Save(string sceneName)
    {
        // Writes under Assets/Resources, where Load looks, so a saved level becomes loadable by
        // its scene name.
        Serialization.ToFile<LevelData>(this, "Assets/Resources/Levels/" + sceneName + ".xml");
    }

    public void SetSquares(Transform[] transforms)
    {
        Squares = new string[transforms.Length];

        for (int i = 0; i < transforms.Length; i++)
        {
            int tag = 0;
            if (transforms[i].tag == "Frozen")
                tag = 1;

            string x = Mathf.RoundToInt(transforms[i].localPosition.x).ToString();
            string y = Mathf.RoundToInt(transforms[i].localPosition.y).ToString();
            string z = Mathf.RoundToInt(transforms[i].localPosition.z).ToString();

            // Format is x|y|z|tag from rounded local coordinates, with tag 1 for Frozen and 0
            // otherwise. A frozen square at (2.4, 0, -1.6) becomes "2|0|-2|1".
            Squares[i] = x + "|" + y + "|" + z + "|" + tag;
        }
    }

    public SquareData[] GetSquares()
    {
        SquareData[] squares = new SquareData[Squares.Length];

        for (int i = 0; i < Squares.Length; i++)
        {
            string squareString = Squares[i];
            string[] values = squareString.Split('|');

            Vector3 pos = new Vector3(int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]));

            SquareData data = new SquareData();
            data.Pos = pos;

            // Entries with only three fields keep the default Tag.
            if (values.Length > 3)
            {
                data.Tag = int.Parse(values[3]);
            }

            squares[i] = data;
        }

        return squares;
    }

    public void SetItems(Transform[] transforms)
    {
        List<string> items = new List<string>();

        for (int i = 0; i < transforms.Length; i++)
        {
            Transform trans = transforms[i];
            EditorItem item = trans.gameObject.GetComponent<EditorItem>();
            if (item == null)
            {
                Debug.LogWarning("Item without EditorItem component " + trans.gameObject.name, trans);
                continue;
            }

            string x = Mathf.RoundToInt(trans.localPosition.x).ToString();
            string y = Mathf.RoundToInt(trans.localPosition.y).ToString();
            string z = Mathf.RoundToInt(trans.localPosition.z).ToString();

            // Format is x|y|z|name, plus |rx|ry|rz in rounded Euler degrees only when rotated,
            // e.g. "1|0|3|Name|0|90|0".
            string dataString = x + "|" + y + "|" + z + "|" + item.Name;

            if (trans.localRotation != Quaternion.identity)
            {
                Vector3 euler = trans.localRotation.eulerAngles;

                string rx = Mathf.RoundToInt(euler.x).ToString();
                string ry = Mathf.RoundToInt(euler.y).ToString();
                string rz = Mathf.RoundToInt(euler.z).ToString();

                dataString += "|" + rx + "|" + ry + "|" + rz;
            }

            items.Add(dataString);
        }

        Items = items.ToArray();
    }

    public ItemData[] GetItems()
    {
        List<ItemData> outputItems = new List<ItemData>();

        for (int i = 0; i < Items.Length; i++)
        {
            string itemString = Items[i];
            string[] values = itemString.Split('|');

            ItemData data = new ItemData();

            if (values.Length == 0)
                continue;

            data.Name = values[3];
            data.Pos = new Vector3(int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]));

            // Rotation is read only when the optional suffix from SetItems is present.
            if (values.Length > 4)
            {
                data.Rot = new Vector3(int.Parse(values[4]), int.Parse(values[5]), int.Parse(values[6]));
            }

            outputItems.Add(data);
        }

        return outputItems.ToArray();
    }
}
