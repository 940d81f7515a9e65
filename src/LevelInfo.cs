/*
 * Holds the sprites that Level toggles for a level's chest, lock, star background and stars.
 */
using UnityEngine;

public class LevelInfo : MonoBehaviour 
{
    public UISprite Chest;
    public UISprite Lock;
    public UISprite StarsBackground;
    public UISprite[] Stars;
}
