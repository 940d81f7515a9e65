// The "Loading" scene: the overlay's copy that loads the level Global names and shows the progress, and the popup
// that shows a chapter bundle's download (click DownloadPopup after an error to go to the map).
using UnityEngine;

public static class LoadingScene
{
    public static void Build()
    {
        GameObject ui = global::Build.Node("UI Root", null);
        global::Build.LoadingPanel(ui, true);
        DownloadPopup popup = global::Build.Add<DownloadPopup>("DownloadPopup", ui);
        popup.gameObject.AddComponent<BoxCollider>();
        popup.Panel = global::Build.Node("Panel", popup.gameObject);
        popup.Slider = global::Build.Add<UISlider>("Slider", popup.Panel);
        popup.Downloading = global::Build.Label("Downloading", popup.Panel).gameObject;
        popup.Error = global::Build.Label("Error", popup.Panel).gameObject;
        popup.Error.SetActive(false);
    }
}
