// Stands in for the weapon trail effect: holds the trail's start colour (nothing is drawn).
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
    public Color startColor = Color.white;
}
