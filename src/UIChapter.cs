/*
 * Scrolls the chapter map by drag with momentum, letting it move only along the line from StartPos
 * to EndPos and clamping it to bounds derived from those ends. Update turns each frame's drag into
 * a velocity with friction, and Move applies it. MoveTo centres the map on a level, either
 * instantly or over a half-second tween, and places Chouchou there. Enabling equips Chouchou and
 * loads the chapter background; disabling stops motion, resets scale and position and frees the
 * texture.
 */
using UnityEngine;

public class UIChapter : MonoBehaviour
{
	public float StartingScale;

	public float FinalScale;

	public float LevelInfoScale;

	public float ChouchouScale;

	public GameObject Chouchou;

	public Vector3 ChouchouOffset;

	public GameObject[] ObjectsToHideOnPlay;

	public UITexture BackgroundTexture;

	public Transform StartPos;

	public Transform EndPos;

	private TweenScale mTweenScale;

	private TweenPosition mTweenPosition;

	private const float SPEED_FACTOR = 5f;

	private const float FRICTION = 5f;

	private const float HIDE_INFO_THRESHOLD = 100f;

	private bool mMouseDown;

	private Vector3 mClickedPos;

	private Vector2 mSpeed;

	private Vector3 mStartingPos;

	/// <summary>
	/// Unit path direction; drag is projected onto it, so movement across the path is ignored.
	/// </summary>
	private Vector3 mMoveDir;

	private bool mMoveDisabled;

	private bool mInfoHidden;

	private void Start()
	{
		// Movement starts disabled while loading; Update re-enables it once loading is done and
		// the button is up, so a press held through loading never drags the map.
		if (Global.Get.Loading)
		{
			mMoveDisabled = true;
		}
		mMoveDir = (EndPos.localPosition - StartPos.localPosition).normalized;
	}

	private void Update()
	{
		if (ShopTabs.Get.IsVisible())
		{
			return;
		}
		GetMouseInput();
		// While movement is disabled or a message box is open, speed is kept but not applied, so
		// leftover momentum resumes afterwards.
		if (mMoveDisabled || MessageBox.Get.IsVisible())
		{
			if (Loading.Get.IsLoadingDone && !mMouseDown)
			{
				mMoveDisabled = false;
			}
		}
		else if (mMouseDown)
		{
			Vector2 acceleration = GetMove();
			// Acceleration is the drag from GetMove minus 5 times speed: with GetMove giving 60,
			// speed 10 and a 0.02 s frame, speed becomes 10 + 10 * 0.02 = 10.2.
			acceleration -= FRICTION * mSpeed;
			mSpeed += acceleration * Time.deltaTime;
			Move();
		}
		else if (mSpeed.sqrMagnitude > Utils.EPSILON)
		{
			// With friction alone, speed 10 drops to 9 after 0.02 s, and this repeats until its
			// squared length falls below Utils.EPSILON.
			mSpeed += -FRICTION * mSpeed * Time.deltaTime;
			Move();
		}
	}

	private void OnEnable()
	{
		mStartingPos = base.transform.localPosition;
		ShopItemDesc weapon = ShopItems.Get.FindWeapon(ChouchouData.Get.Data.Weapon);
		Chouchou.transform.GetChild(0).GetComponent<EquipItemsOnMesh>().EquipItem(weapon);
		ShopItemDesc shield = ShopItems.Get.FindShield(ChouchouData.Get.Data.Shield);
		Chouchou.transform.GetChild(0).GetComponent<EquipItemsOnMesh>().EquipItem(shield);
		BackgroundTexture.mainTexture = Resources.Load("ChaptersTextures/" + Global.Get.CurrentChapter) as Texture;
	}

	private void OnDisable()
	{
		mSpeed = Vector2.zero;
		mMouseDown = false;
		Reset();
		BackgroundTexture.mainTexture = null;
		Resources.UnloadUnusedAssets();
		Chouchou.SetActive(false);
	}

	public void Reset()
	{
		if (mTweenScale != null)
		{
			Object.Destroy(mTweenScale);
			mTweenScale = null;
		}
		if (mTweenPosition != null)
		{
			Object.Destroy(mTweenPosition);
			mTweenPosition = null;
		}
		base.transform.localScale = new Vector3(StartingScale, StartingScale, 1f);
		base.transform.localPosition = mStartingPos;
	}

	public void StartZoom()
	{
		mTweenScale = TweenScale.Begin(base.gameObject, 0.5f, new Vector3(FinalScale, FinalScale, FinalScale));
	}

	public void MoveTo(Level level, bool skipTween)
	{
		mSpeed = Vector2.zero;
		mMouseDown = false;
		mMoveDir = (EndPos.localPosition - StartPos.localPosition).normalized;
		// The level position, scaled by FinalScale, is projected onto the path: StartPos (0,0),
		// EndPos (1000,0), FinalScale 2 and a level at (300,50) give (-600,0), which is not
		// clamped.
		Vector3 levelOffset = level.transform.localPosition * FinalScale - StartPos.localPosition;
		Vector3 to = -(StartPos.localPosition + Vector3.Dot(levelOffset, mMoveDir) * mMoveDir);
		if (skipTween)
		{
			base.transform.localPosition = to;
			ResetMove();
		}
		else
		{
			mTweenPosition = TweenPosition.Begin(base.gameObject, 0.5f, to);
			Invoke("ResetMove", 0.5f);
		}
		if (level.LevelStatus != Level.Status.Locked)
		{
			Chouchou.transform.localScale = new Vector3(ChouchouScale, ChouchouScale, ChouchouScale);
			Chouchou.SetActive(true);
			Chouchou.transform.localPosition = level.transform.localPosition + ChouchouOffset;
		}
	}

	private void Move()
	{
		Vector3 localPosition = base.transform.localPosition;
		// Subtracting speed makes the map follow the finger, so dragging left lowers x.
		float x = localPosition.x - mSpeed.x;
		float y = localPosition.y - mSpeed.y;
		// Bounds are the path ends negated and scaled by FinalScale, so they assume the zoom has
		// finished.
		float minX = -EndPos.localPosition.x * FinalScale;
		float minY = -EndPos.localPosition.y * FinalScale;
		float maxX = -StartPos.localPosition.x * FinalScale;
		float maxY = -StartPos.localPosition.y * FinalScale;
		x = Mathf.Max(x, minX);
		y = Mathf.Max(y, minY);
		x = Mathf.Min(x, maxX);
		y = Mathf.Min(y, maxY);
		localPosition = new Vector3(x, y, 0f);
		base.transform.localPosition = localPosition;
	}

	private void GetMouseInput()
	{
		if (Input.GetMouseButtonUp(0))
		{
			mMouseDown = false;
		}
		else if (Input.GetMouseButtonDown(0))
		{
			mClickedPos = Input.mousePosition;
			mMouseDown = true;
		}
	}

	private Vector2 GetMove()
	{
		Vector2 drag = mClickedPos - Input.mousePosition;
		mClickedPos = Input.mousePosition;
		return SPEED_FACTOR * Vector3.Dot(drag, mMoveDir) * mMoveDir;
	}

	private void ResetMove()
	{
		mInfoHidden = false;
	}
}
