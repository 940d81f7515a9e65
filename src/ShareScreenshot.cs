/*
 * Shows the shared static screenshot texture on a UI texture, and builds the path of the
 * screenshot file in persistent storage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ShareScreenshot : MonoBehaviour 
{
	public UITexture Texture;
    public GameObject FacebookImage;
    public GameObject TwitterImage;

	public static Texture2D sTexture;

	void OnEnable ()
	{
        gameObject.SetActive(false);
	}

	void Start ()
	{
		StartCoroutine(LoadScreenshot ());
    }
	
	void OnDestroy()
	{
	}
	
    void OnClick()
    {
        PostImage();
    }

    public static string GetScreenShotPath()
    {
        return Path.Combine(Application.persistentDataPath, "screenshot.jpg");
    }

    IEnumerator LoadScreenshot()
    {
        // sTexture must be assigned before this runs; Apply uploads its pixel changes before it is
        // shown.
        sTexture.Apply();

        Texture.mainTexture = sTexture;
        
        yield return null;
    }

    void PostImage()
    {
    }
}
