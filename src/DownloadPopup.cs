/*
 * Shows a download popup driven by AssetBundleManager's static events. A start event shows the
 * panel and keeps the WWW, Update copies its progress into the slider, an end event hides the
 * panel, and an error event swaps the downloading view for the error view. A click while the error
 * view shows loads the Map3D scene.
 */
using UnityEngine;
using AssetBundles;
using UnityEngine.SceneManagement;

public class DownloadPopup : MonoBehaviour
{
    public GameObject Panel;
    public UISlider Slider;
    public GameObject Downloading;
    public GameObject Error;

    private WWW mDownload;

    void Awake()
    {
        Panel.SetActive(false);
        AssetBundleManager.StartDownload    += HandleStartDownload;
        AssetBundleManager.EndDownload      += HandleEndDownload;
        AssetBundleManager.DownloadError    += HandleDownloadError;
    }


    void OnDestroy()
    {
        // The events are static, so without unsubscribing they would keep calling this popup after
        // it is destroyed.
        AssetBundleManager.StartDownload    -= HandleStartDownload;
        AssetBundleManager.EndDownload      -= HandleEndDownload;
        AssetBundleManager.DownloadError    -= HandleDownloadError;
    }

    void Update ()
    {
	    if (mDownload != null)
        {
            // WWW progress runs from 0 to 1, the same range as the slider value.
            Slider.value    = mDownload.progress;    
        }	
	}

    void OnClick()
    {
        if (Error.activeSelf)
        {
            Global.Get.LevelName = "Map3D";
            SceneManager.LoadScene("Map3D");
            Panel.SetActive(false);
        }
    }

    void HandleStartDownload(object sender, WWWEventArgs e)
    {
        Debug.LogWarning("HandleStartDownload");
        mDownload   = e.Value;
        Panel.SetActive(true);
    }


    void HandleEndDownload(object sender, WWWEventArgs e)
    {
        Debug.LogWarning("HandleEndDownload");
        mDownload = null;
        Panel.SetActive(false);
    }


    void HandleDownloadError(object sender, MessageEventArgs e)
    {
        Debug.LogWarning("HandleDownloadError");
        Debug.LogWarning(e.Message);
        Panel.SetActive(true);
        Downloading.SetActive(false);
        Error.SetActive(true);
        mDownload = null;
    }
}
