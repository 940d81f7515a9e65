/*
 * Loads the "chapters" TextAsset from Resources and deserializes it into a list of Chapter.
 * ChapterManager calls Load once in Awake and exposes the resulting list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Store all the chapters
/// </summary>
public class ChaptersData {

	public List<Chapter> ChapterList;

	public void Load() {
		TextAsset mapFile = Resources.Load<TextAsset>("chapters");
		if (mapFile == null)
		{
			Debug.LogError("chapters.xml not found");
		}

		ChapterList = Serialization.DeserialiseFromTextAsset<List<Chapter>>(mapFile);
	}
}
