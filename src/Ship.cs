/*
 * Moves the map ship to the preset position for a chapter index and queues the same translation
 * clip on each call. Positions needs an entry for every index passed in.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ship : MonoBehaviour 
{
    public List<Vector3> Positions;

    Animation mAnimation;

    void Start()
    {
        mAnimation = GetComponent<Animation>();
    }

    public void GoToChapter(int index)
    {
        transform.localPosition = Positions[index];
    }

    public void PlayAnimation()
    {
        mAnimation.PlayQueued("Map-TranslationShip_C0toC1");
    }   
}
