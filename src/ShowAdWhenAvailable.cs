/*
 * While enabled, checks twice a second whether to show its children, and sets every direct child
 * active or inactive to match.
 */
using UnityEngine;

public class ShowAdWhenAvailable : MonoBehaviour
{
    void OnEnable()
    {
        InvokeRepeating("CheckForAd", 0.01f, 0.5f);
    }

    void OnDisable()
    {
        CancelInvoke("CheckForAd");
    }

    private void CheckForAd()
    {
        bool adIsAvailable = false;
        Show(adIsAvailable);
    }

    private void Show(bool show = true)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(show);
        }
    }
}
