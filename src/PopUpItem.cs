/*
 * Holds references to an item pop-up's icon, texture and labels.
 */
using UnityEngine;

public class PopUpItem : MonoBehaviour
{
    public UISprite Icon;

    public UITexture ItemTexture;

    public UILabel ItemName;

    public UILabel ItemStats;
}
