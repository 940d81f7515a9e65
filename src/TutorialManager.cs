using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    static TutorialManager sInstance;

    public enum Tutorial
    {
        REVIEW,
        ULTIMATE
    }

    public static TutorialManager Get
    {
        get { return sInstance; }
    }

    void Awake()
    {
        sInstance = this;
    }
}
