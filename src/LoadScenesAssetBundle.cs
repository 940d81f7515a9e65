/*
 * Persistent singleton that loads scenes from asset bundles. On Start it points the asset bundle
 * manager at AssetBundleURL and loads the manifest. LoadSceneAsync later makes sure a usable
 * manifest exists, requesting a new one if the first attempt failed or was never created. It then
 * loads the named scene from the chapter's bundle and exposes the resulting AsyncOperation through
 * Operation.
 */
using UnityEngine;
using System.Collections;

public class LoadScenesAssetBundle : MonoBehaviour
{
    public string AssetBundleURL = "http://bundles.example:81/AssetBundles/";

    static LoadScenesAssetBundle mInstance = null;

    AssetBundles.AssetBundleLoadManifestOperation mManifestRequest = null;

    public static LoadScenesAssetBundle Get
    {
        get
        {
            return mInstance;
        }
    }

    /// <summary>
    /// Set after a scene load request completes, so callers can control activation. It keeps its
    /// previous value if no load request could be created.
    /// </summary>
    public AsyncOperation Operation { get; private set; }

    private void Awake()
    {
        // A second instance destroys its whole object, so only the first survives scene loads.
        if (mInstance != null && mInstance != this) 
        {
            DestroyImmediate(gameObject, true);
            return;
        }

		// Passing the component keeps its whole GameObject across scene loads.
		DontDestroyOnLoad(this);

        mInstance = this;
    }

    void Start()
    {
        StartCoroutine(Initialize());
    }

	public IEnumerator LoadSceneAsync(ChapterBundle chapter, string sceneName, bool allowSceneActivation = false, bool isAdditive = false)
    {
        yield return StartCoroutine(InitializeLevelAsync(chapter, sceneName, allowSceneActivation, isAdditive));
    }

    IEnumerator Initialize()
    {
		// Waits one frame before setting up the manager.
		yield return null;
        AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(AssetBundleURL);

        // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
        mManifestRequest = AssetBundles.AssetBundleManager.Initialize();
        if (mManifestRequest != null)
        {
            Debug.LogWarning("manifest not null");
            yield return StartCoroutine(mManifestRequest);
        }
        else
        {
            Debug.LogWarning("manifest null");
        }
    }

    protected IEnumerator InitializeLevelAsync(ChapterBundle chapter, string sceneName, bool allowSceneActivation, bool isAdditive)
	{
		yield return new WaitForSeconds(0.1f);

        if (mManifestRequest != null)
        {
            Debug.LogWarning(mManifestRequest.IsDone() + " " + mManifestRequest.GetDownloadingError());
            // A manifest download that finished with an error is replaced by a new request for the
            // current platform. One still in progress is left alone.
            if (mManifestRequest.IsDone() && mManifestRequest.GetDownloadingError() != null)
            {
                Debug.LogWarning("Redownloading manifest 1");
                mManifestRequest = AssetBundles.AssetBundleManager.CreateManifestOperation(AssetBundles.Utility.GetPlatformName());
                yield return StartCoroutine(mManifestRequest);    
            }
        }
        else
        {
            Debug.LogWarning("Redownloading manifest 2");
            mManifestRequest = AssetBundles.AssetBundleManager.CreateManifestOperation(AssetBundles.Utility.GetPlatformName());
            yield return StartCoroutine(mManifestRequest);
        }
        
        // The bundle name is the chapter's ToString() in lower case.
        AssetBundles.AssetBundleLoadOperation request = AssetBundles.AssetBundleManager.LoadLevelAsync(chapter.ToString().ToLower(), sceneName, isAdditive, allowSceneActivation);
		
        if (request == null)
            yield break;

        yield return StartCoroutine(request);

        Operation = request.GetAsyncOperation();
    }
}
