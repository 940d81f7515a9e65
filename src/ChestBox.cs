/*
 * Singleton message box that is hidden at start; Show fills it with text looked up by ID through
 * TextManager. With HideOnClick, it closes after two separate presses: it hides itself, restores
 * the game UI and raises Close.
 */
using UnityEngine;

public class ChestBox : MonoBehaviour
{
	public delegate void EventHandler(object sender, System.EventArgs e);

	public UILabel Message;

	private static float MINIMUM_CLICK_TIME = 0.2f;

	private static ChestBox sInstance;

	private bool mHideOnClick;

	private float mLastClick;

	private bool mFinished;

	public static ChestBox Get
	{
		get
		{
			return sInstance;
		}
	}

	public event EventHandler Close;

	private void Awake()
	{
		sInstance = this;
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		// anyKey stays true while a key is held, so presses are spaced by MINIMUM_CLICK_TIME: if
		// the box is shown at 0 s and a key is held from 0.1 s, the first press counts at 0.2 s
		// and the box closes at 0.4 s.
		if (mHideOnClick && Input.anyKey)
		{
			if (Time.time - mLastClick < MINIMUM_CLICK_TIME)
			{
				return;
			}
			if (mFinished)
			{
				mFinished = false;
				mHideOnClick = false;
				Hide();
				OnClose();
				return;
			}
			mLastClick = Time.time;
			mFinished = true;
		}
	}

	public void Show(string textID, bool HideOnClick = false)
	{
		mLastClick = Time.time;
		mHideOnClick = HideOnClick;
		Message.text = TextManager.Get.RequestText(textID);
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		Message.text = string.Empty;
		base.gameObject.SetActive(false);
		GameUI.Get.Show(true);
	}

	private void OnClose()
	{
		if (this.Close != null)
		{
			this.Close(this, System.EventArgs.Empty);
		}
	}
}
