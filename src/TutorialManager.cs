/*
 * Singleton holding a tutorial-in-progress flag and the tutorial kinds; Awake makes the latest
 * instance the one Get returns.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    static TutorialManager sInstance;

    public enum Tutorial
    {
        REVIEW,
        ULTIMATE,
        SHOP
    }

    public bool TutorialInProgress { get; set; }

    public static TutorialManager Get
    {
        get { return sInstance; }
    }

    void Awake()
    {
        sInstance = this;
    }
}
