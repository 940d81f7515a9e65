/*
 * Fades a full-screen singleton sprite: FadeIn ramps alpha from 0 to 1 and FadeOut from 1 to 0
 * over the given seconds. Then Completed turns true and the component disables itself. After
 * fading out, the object stays active at alpha 0.
 */
using UnityEngine;

public class FadeEffect : MonoBehaviour
{
	private static FadeEffect sInstance;

	private float mTimer;

	private float mCurrentTime;

	private UISprite mSprite;

	private bool mFadeIn;

	public static FadeEffect Get
	{
		get
		{
			return sInstance;
		}
	}

	public bool Completed { get; set; }

	private void Awake()
	{
		sInstance = this;
		mSprite = GetComponent<UISprite>();
		if (mSprite == null)
		{
			Object.Destroy(this);
		}
		mSprite.alpha = 0f;
		base.gameObject.SetActive(false);
		Completed = true;
	}

	private void Update()
	{
		mCurrentTime += Time.deltaTime;
		// With a 2 s timer, 0.5 s in gives t = 0.25; a timer of 0 gives t = 1 on the first frame,
		// so the fade ends at once.
		float t = Mathf.Clamp(mCurrentTime / mTimer, 0f, 1f);
		if (mFadeIn)
		{
			mSprite.alpha = Mathf.Lerp(0f, 1f, t);
		}
		else
		{
			mSprite.alpha = Mathf.Lerp(1f, 0f, t);
		}
		if (mSprite.alpha == 0f || mSprite.alpha == 1f)
		{
			Completed = true;
			base.enabled = false;
		}
	}

	public void FadeIn(float timer)
	{
		mFadeIn = true;
		mSprite.alpha = 0f;
		Reset(timer);
	}

	public void FadeOut(float timer)
	{
		mFadeIn = false;
		mSprite.alpha = 1f;
		Reset(timer);
	}

	private void Reset(float timer)
	{
		mCurrentTime = 0f;
		base.enabled = true;
		Completed = false;
		mTimer = timer;
		base.gameObject.SetActive(true);
	}
}
