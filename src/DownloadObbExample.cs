/*
 * Boot screen for Android builds that use an expansion file. It waits until GooglePlayDownloader
 * reports a main OBB path, starting the download if needed, then loads that file through WWW and
 * moves on to the next scene.
 */
using System.Collections;
using UnityEngine;

public class DownloadObbExample : MonoBehaviour 
{
	private string mExpPath;
	private string mLogtxt;
	private bool mDownloadStarted = false;
	private string mNextScene = "Startup"; //Set to the name of the scene you want to proceed to after the .obb has downloaded	
	
	void OnGUI() 
	{
        if (Application.isEditor)       //  Editor has no obb or Google play lib, so skip to next scene
        {
            Application.LoadLevel(mNextScene);
            return;
        }

		if( !GooglePlayDownloader.RunningOnAndroid() ) 
		{
			GUI.Label( new Rect( 10, 10, Screen.width -10, 20 ), "Use GooglePlayDownloader only on Android device!" );
		}
        else
        {
            mExpPath = GooglePlayDownloader.GetExpansionFilePath();

            if (mExpPath == null)
            {
                GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
            }
            else
            {
                string mainPath = GooglePlayDownloader.GetMainOBBPath(mExpPath);
                string patchPath = GooglePlayDownloader.GetPatchOBBPath(mExpPath);

                // OnGUI runs at least once per frame, so these coroutines are started repeatedly;
                // mDownloadStarted lets only the first one that finishes polling load the file.
                if (mainPath != null)
                {
                    StartCoroutine(loadLevel());
                }
                else if (mainPath == null || patchPath == null)
                {
                    GooglePlayDownloader.FetchOBB();
                    StartCoroutine(loadLevel());
                }
            }
        }
	}
	
	
	protected IEnumerator loadLevel()
	{
		string mainPath;
        
		// Polls every half second until a main OBB path exists.
		do
		{
			yield return new WaitForSeconds(.5f);
			mainPath = GooglePlayDownloader.GetMainOBBPath(mExpPath);
			log("waiting mainPath " + mainPath);
		}
		while(mainPath == null);
		
		if (!mDownloadStarted)
		{
			mDownloadStarted = true;
			var uri = "file://" + mainPath;
            log("downloading " + uri);
			WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
			
			yield return www;
			// On error the scene never loads, and the message only goes to the log.
			if(www.error != null)
			{
                log("wwww error " + www.error);
			}
			else
			{
				Application.LoadLevel(mNextScene);
			}
		}
	}
	
	
	private void log(string t)
	{
		// mLogtxt only accumulates; print sends each line to the Unity console.
		mLogtxt = mLogtxt + t + "\n";
		print ("MYLOG " + t);
	}
}
