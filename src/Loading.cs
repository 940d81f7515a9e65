/*
 * Manages a loading overlay that carries a level change across three scenes, passing the target
 * level, hint and a loading flag through Global. LoadLevel fades the overlay in and opens the
 * "Loading" scene. In that scene, the copy with IsLoadingScene set loads the target level and
 * drives the slider from the operation's progress. In the arrived scene, the copy sees
 * Global.Get.Loading, raises LevelLoaded and calls Hide. Hide fades the overlay out and plays the
 * level music. After the fade, EndLoad raises LoadingDone and deactivates the overlay.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    /// <summary>
    /// Awake overwrites this, so Get returns whichever instance woke most recently, normally the
    /// copy in the current scene.
    /// </summary>
    private static Loading sInstance;
    public static Loading Get { get { return sInstance; } }

    public UILabel HintLabel;
    public GameObject Continue;

    public UITexture Texture;
    public bool IsLoadingScene = false;

    public GameObject Progress;
    public UISlider Slider;
    static float ALPHA_TWEEN_DURATION = 0.1f;

    /// <summary>
    /// Ready is set true only in Start's arriving branch, and Hide clears it, so the fade-out and
    /// its sounds run once per load.
    /// </summary>
    public bool Ready { get; private set; }
    public bool IsLoadingDone { get; private set; }
    AsyncOperation mAsyncOperation;
    double mLoadTime;

    void Awake()
    {
        sInstance = this;
    }

    void Start()
    {
        Slider.value = 0f;
        Progress.SetActive(true);
        Texture.enabled = true;
        if (IsLoadingScene)
        {
            HintLabel.text = Global.Get.Hint;

            // Chapter 0 and the map load as plain scenes; any other chapter number is cast to
            // ChapterBundle and loaded through the bundle loader.
            if (Global.Get.CurrentChapter == 0 || Global.Get.LevelName == "Map3D")
            {
                StartCoroutine(LoadNextLevel());
            }
            else
            {
                StartCoroutine(LoadNextLevelInAssetBundle());
            }
        }
        else if (Global.Get.Loading)
        {
            Slider.value = 1f;
            IsLoadingDone = false;

            // Listeners are told the level is loaded before the overlay starts fading out.
            OnLevelLoaded();
            gameObject.SetActive(true);

            HintLabel.text = Global.Get.Hint;
            Ready = true;
            Hide();
        }
        else
        {
            // No load is in progress, so the overlay hides itself at once and reports loading as
            // done.
            Progress.SetActive(false);
            IsLoadingDone = true;
            gameObject.SetActive(false);
        }

    }

    void Update()
    {
        if (IsLoadingScene)
        {
            if (mAsyncOperation != null)
            {
                Slider.value = mAsyncOperation.progress;
            }
            return;
        }
    }

    void OnDestroy()
    {
    }

    public void Hide()
    {
        if (Ready)
        {
            Progress.SetActive(false);
            TweenAlpha.Begin(Texture.gameObject, ALPHA_TWEEN_DURATION, 0f);
            // EndLoad waits as long as the fade, so LoadingDone fires only once the texture is
            // fully transparent.
            Invoke("EndLoad", ALPHA_TWEEN_DURATION);

            Ready = false;
            // Clearing the flag makes the next Start take the inactive branch unless LoadLevel
            // sets it again.
            Global.Get.Loading = false;

            HintLabel.enabled = false;
            Sound.Get.Play("GUI_ExitSplashscreen");
            Sound.Get.PlayLevelMusic(Global.Get.LevelName);
        }
    }

    public void LoadLevel(string levelName)
    {
		if (Camera.main != null) {
			Camera.main.enabled = false;
		}
        Global.Get.LevelName = levelName;

        // Resetting to transparent makes the tween always fade from 0 to 1.
        Texture.alpha = 0f;
        TweenAlpha.Begin(Texture.gameObject, ALPHA_TWEEN_DURATION, 1f);

        // The flag and hint are stored in Global because the next scene's instance reads them in
        // Start.
        Global.Get.Loading = true;
        gameObject.SetActive(true);

        string s = TextManager.Get.RequestText("HINTS");
        HintLabel.enabled = true;
        HintLabel.text = s;
        Global.Get.Hint = s;

        StartCoroutine("LoadLoadingScene");
    }

    IEnumerator LoadLoadingScene()
    {
        mAsyncOperation = SceneManager.LoadSceneAsync("Loading");
        // waiting 2 ALPHA_TWEEN_DURATION to make it look like nothing happended between 'Loading' and levelName
        yield return new WaitForSeconds(2 * ALPHA_TWEEN_DURATION);
        yield return mAsyncOperation.isDone;
        SwitchScene();
    }

    IEnumerator LoadNextLevel()
    {
        mLoadTime = Time.time;
        mAsyncOperation = SceneManager.LoadSceneAsync(Global.Get.LevelName);
        // Activation is held back until SwitchScene allows it.
        mAsyncOperation.allowSceneActivation = false;
        yield return mAsyncOperation.isDone;
        Slider.value = 1f;
        SwitchScene();
    }

    IEnumerator LoadNextLevelInAssetBundle()
    {
        mLoadTime = Time.time;
        yield return StartCoroutine(LoadScenesAssetBundle.Get.LoadSceneAsync((ChapterBundle)Global.Get.CurrentChapter, Global.Get.LevelName, false,false));
        // The operation comes from the bundle loader so that SwitchScene can activate it.
        mAsyncOperation = LoadScenesAssetBundle.Get.Operation;
        Slider.value = 1f;
        SwitchScene();
    }

    void SwitchScene()
    {
        // With no operation, nothing is activated here.
        if (mAsyncOperation != null)
            mAsyncOperation.allowSceneActivation = true;
   }

    void EndLoad()
    {
        IsLoadingDone = true;
        OnLoadingDone();
        gameObject.SetActive(false);
    }

    public delegate void EventHandler(object sender, EventArgs e);
    /// <summary>
    /// Raised from Start in the arrived scene, before the fade-out begins.
    /// </summary>
    public event EventHandler LevelLoaded;

    void OnLevelLoaded()
    {
        if (LevelLoaded != null)
            LevelLoaded(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raised from EndLoad after the fade-out, just before the overlay is deactivated.
    /// </summary>
    public event EventHandler LoadingDone;

    void OnLoadingDone()
    {
        if (LoadingDone != null)
            LoadingDone(this, EventArgs.Empty);
    }
}
