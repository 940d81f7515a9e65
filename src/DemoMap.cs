/*
 * Loads the scene named in Scene when LoadLevel is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoMap : MonoBehaviour 
{
    public string Scene;

    public void LoadLevel()
    {
        SceneManager.LoadScene(Scene);
    }
}
