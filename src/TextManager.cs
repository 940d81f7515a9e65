using System.Collections.Generic;
using UnityEngine;

// Localisation: the texts of Resources/Texts, one ID=text a line. An id on several lines (HINTS)
// gives one of its texts at random; an unknown id gives the id back.
public class TextManager : MonoBehaviour
{
    private static TextManager sInstance;
    public static TextManager Get { get { return sInstance; } }

    private Dictionary<string, List<string>> mTexts = new Dictionary<string, List<string>>();

    void Awake()
    {
        if (sInstance != null && sInstance != this)
        {
            DestroyImmediate(gameObject, true);
            return;
        }

        DontDestroyOnLoad(this);
        sInstance = this;

        TextAsset asset = Resources.Load<TextAsset>("Texts");
        foreach (string line in asset.text.Split('\n'))
        {
            int separator = line.IndexOf('=');
            if (separator <= 0)
            {
                continue;
            }

            string id = line.Substring(0, separator).Trim();
            if (!mTexts.ContainsKey(id))
            {
                mTexts[id] = new List<string>();
            }
            mTexts[id].Add(line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n"));
        }
    }

    public string RequestText(string id)
    {
        List<string> texts;
        if (id == null || !mTexts.TryGetValue(id, out texts))
        {
            return id;
        }
        return texts[Random.Range(0, texts.Count)];
    }
}
