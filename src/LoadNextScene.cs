/*
 * Handles the intro screen's buttons, each of which plays a click sound. Play only hides its
 * button. Skip sends returning players to the map. First-time players are instead sent to the
 * first level, after the game records and saves that they saw the intro; both routes load through
 * Loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNextScene : MonoBehaviour
{
    public GameObject PlayButton;
    public Level FirstLevel;

    // Use this for initialization
    void Start()
    {
    }

    public void OnClickPlay()
    {
        Sound.Get.Play("GUI_Click");
        PlayButton.SetActive(false);
    }

    public void OnSkip()
    {
        Sound.Get.Play("GUI_Click");

        if (ChouchouData.Get.Data.SawIntro)
        {
            Loading.Get.LoadLevel("Map3D");
        }
        else
        {
            // Saving before the load means a later skip goes straight to the map.
            ChouchouData.Get.Data.SawIntro = true;
            ChouchouData.Get.Save();

            Global.Get.SetCurrentLevel(FirstLevel);
            Global.Get.LevelName = Global.Get.CurrentLevel.Level;

            Loading.Get.LoadLevel(Global.Get.LevelName);
        }
    }

    public void OpenFacebookPage()
    {
        Application.OpenURL("http://www.facebook.com/examplegamepage");
    }
}
