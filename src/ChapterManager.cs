using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manage the chapters of Chouchou, serve as a single chapter shared between the levels
/// </summary>
public class ChapterManager : MonoBehaviour {
	
	static ChapterManager sInstance;
	public static ChapterManager Get {
		get {
			return sInstance;
		}
	}

	public List<Chapter> ChapterList {
		get {
			return mData.ChapterList;
		}
	}
	ChaptersData mData = null;
	void Awake () {
		sInstance = this;
		mData = new ChaptersData();
		mData.Load();

		if (ChapterList.Count == 0)
		{
			Debug.LogError("Chapter list is empty");
		}
	}
}
