/*
 * Plain serializable record for one chapter, filled when ChaptersData deserializes the chapter
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Chapter {
	public string Name;
	public int Number;
	public int LevelCount;
	public List<int> ChestLevels;
}
