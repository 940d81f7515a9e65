/*
 * Runs one grid-based puzzle level as a scene singleton. It loads ground squares and items, turns
 * swipes or arrow keys into one-square moves of Chouchou, and resolves what each move hits:
 * walking, swapping with an item, attacking a monster or bush, or sliding on frozen ground. Each
 * frame, Update rebuilds the position index from mItems, lets unsupported items fall or slip
 * diagonally, and reads input; when an item has reached a square, it searches for lines of three
 * or more matching items and applies their rewards. Damage, counter-attacks and kills are chained
 * through animation events, while a small state machine moves the camera. Statistics, objectives
 * and daily-reward bonuses live on the instance for other screens to read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Measured in screen pixels from where the press started; a drag must exceed this on one axis
    /// before it counts as a move.
    /// </summary>
    private static int MIN_SWIPE = 30; // Min length required for the swipe to be executed
    /// <summary>
    /// Seconds that must pass between two player-driven moves; repeated steps of a slide on frozen
    /// ground ignore it.
    /// </summary>
    private static float MINIMUM_MOVE_TIME = 0.3f; // Serial move in seconds the minimum between two moves.

    /// <summary>
    /// Size in pixels of the render texture and of the texture handed to ShareScreenshot in
    /// LateUpdate.
    /// </summary>
    private static int SCREENSHOT_WIDTH = 1024;
    private static int SCREENSHOT_HEIGHT = 1024;

    public static Vector2 Left = new Vector2(-1, 0);
    public static Vector2 Right = new Vector2(1, 0);
    public static Vector2 Up = new Vector2(0, 1);
    public static Vector2 Down = new Vector2(0, -1);
    /// <summary>
    /// Order matters: index 0 is left, 1 right, 2 up and 3 down. UpdateOrientation and
    /// GetOppositeOrientation use these orientation codes, and CheckForEmptySquares picks
    /// Directions[0] or [1] for sideways slips.
    /// </summary>
    private static Vector2[] Directions = { Left, Right, Up, Down };

    /// <summary>
    /// Together these form the offset from the followed object to the camera: DistanceCamera above
    /// it on y and CamOffset along z (see GetCamOffset).
    /// </summary>
    public int CamOffset = 0;
    public int DistanceCamera = 9;

    /// <summary>
    /// Run statistics. Within this class they are only ever increased, except TimeSpent, which
    /// Start resets to zero.
    /// </summary>
    public int GoldCount;
    public int SwordCount;
    public int ShieldCount;
    public int JadeCount;
    public int KillCount;
    public int NoKillCount;
    public float TimeSpent;
    public int Combo3Count;
    public int Combo4Count;
    public int Combo5Count;
    public int ChestCount;
    public int MoveCount;
    public int DefrostedItemCount;
    public int HitByTrap;
    public bool HideSpells;
    public bool HideSpellsToggle;
    public bool DisableUltimateChouchou;

    public GameObject FrozenGround;

    /// <summary>
    /// Set in Awake and exposed through Get; the last Game to wake replaces any earlier one.
    /// </summary>
    private static Game mInstance;

    private Chouchou mHero;
    /// <summary>
    /// Item currently under attack. While it is non-null UpdateInput ignores input, so it has to be
    /// cleared when the attack sequence ends or the target dies.
    /// </summary>
    private Item mTarget;
    private bool mAttacking;
    /// <summary>
    /// True while Chouchou keeps stepping in mLastMove on frozen ground without fresh input.
    /// </summary>
    private bool mSliding;
    private Vector2 mLastMove;

    private Transform mItemsRoot;

    private Transform mBackgroundRoot;

    public List<Objective> Objectives = new List<Objective>();
    public List<SpecificMonsterObjective> KilledASpecificMonster = new List<SpecificMonsterObjective>();
    /// <summary>
    /// Items matched in combos this frame; DeleteItems marks them for deletion at the end of Update
    /// and empties the list.
    /// </summary>
    private List<Item> mItemsToDelete = new List<Item>();
    /// <summary>
    /// Every destructible item on the board, Chouchou included. Undestructible items are never
    /// stored here.
    /// </summary>
    private List<Item> mItems = new List<Item>();
    /// <summary>
    /// Items that reached a square and still need a combo search; CheckForCombos replaces it with
    /// the items whose search had to be postponed.
    /// </summary>
    private List<Item> mItemsToCheck = new List<Item>();
    private Generator[] mGenerators;
    /// <summary>
    /// Grid key to the item on that square. It is rebuilt from mItems at the start of each Update
    /// and patched in place as items move during the frame.
    /// </summary>
    private Dictionary<int, Item> mItemsByPos = new Dictionary<int, Item>();
    /// <summary>
    /// Grid key to ground height (rounded y) for every square that has ground; a missing key means
    /// the square cannot be entered.
    /// </summary>
    private Dictionary<int, int> mBackgroundItemsByPos = new Dictionary<int, int>();
    /// <summary>
    /// Frozen ground squares, keyed like mBackgroundItemsByPos, with the same height values.
    /// </summary>
    private Dictionary<int, int> mBackgroundFrozenByPos = new Dictionary<int, int>();
    /// <summary>
    /// Set whenever something may have left a square empty; Update then runs CheckForEmptySquares,
    /// which clears it unless an item falls.
    /// </summary>
    private bool mCheckItems;
    /// <summary>
    /// Set by NotifyReachedPos; Update runs CheckForCombos once and clears it.
    /// </summary>
    private bool mCheckCombos;
    private bool mZoom;
    private static float ZOOM_TIME = 0.3f;

    /// <summary>
    /// Update reads input only while this is zero; the Zoom setter restarts it at ZOOM_TIME.
    /// </summary>
    private float mZoomTimer;
    private Vector3 mClickedPos;
    private float mLastMoveTime;

    /// <summary>
    /// FollowChouchou eases toward Chouchou every frame. MoveToTarget and Back run a timed smooth
    /// move from mCamStartPos. FollowTarget eases toward mTargetFollowing, and None leaves the
    /// camera alone.
    /// </summary>
    private CameraBehaviour mCameraBehaviour = CameraBehaviour.FollowChouchou;

    /// <summary>
    /// mCurrentLerpTime counts the seconds elapsed in a timed camera move that lasts mLerpTime
    /// seconds.
    /// </summary>
    private float mCurrentLerpTime;
    private float mLerpTime;
    private Vector3 mCamStartPos;
    private Vector3 mCameraTarget;
    private Transform mTargetFollowing;
    private bool mFollowTarget;

    /// <summary>
    /// Set when the scene starts while Global is still loading; Update then waits for loading to
    /// finish and for a mouse press before running the game.
    /// </summary>
    private bool mWaitForLoadingDone;

    /// <summary>
    /// mTakeScreenShot is the pending request; mScreenShotAlreadyTaken limits this Game to one
    /// capture.
    /// </summary>
    private bool mTakeScreenShot;
    private bool mScreenShotAlreadyTaken;

    /// <summary>
    /// Ticks of the last daily reward and the reward day index, restored from PlayerPrefs in Awake
    /// and read by RemainingRewardTime.
    /// </summary>
    private long mLastDailyRewardTime;
    private int mLastRewardDay;

    public delegate void EventHandler(object sender, EventArgs e);
    public delegate void ItemEventHandler(object sender, ItemEventArgs e);

    public bool CutscenePlaying { get; set; }
    public event EventHandler Paused;
    public event EventHandler ReachedPos;
    public event EventHandler CoinCombo;
    public event ItemEventHandler ChouchouAttackIceBlock;
    public event ItemEventHandler ChouchouAttacked;

    public static Game Get { get { return mInstance; } }

    public bool InputDisabled { get; set; }
    public bool GameOver { get; set; }
    public bool GamePaused { get; private set; }
    public Chouchou Chouchou { get { return mHero; } }
    public ShopItemDesc CurrentSword { get; private set; }
    public ShopItemDesc CurrentShield { get; private set; }
    public bool Closing { get; private set; }

    public CameraBehaviour CurrentCameraBehaviour { get { return mCameraBehaviour; } }

    /// <summary>
    /// Setting Zoom, even to its current value, restarts mZoomTimer, which blocks input in Update
    /// while it is non-zero.
    /// </summary>
    public bool Zoom
    {
        get { return mZoom; }
        set
        {
            mZoomTimer = ZOOM_TIME;
            mZoom = value;
        }
    }

    public bool Attacking
    {
        get { return mAttacking; }
        set { mAttacking = value; }
    }

    /// <summary>
    /// Exposes the live index, so callers see the changes that Update and moves make to it.
    /// </summary>
    public Dictionary<int, Item> ItemsByPos { get { return mItemsByPos; } }
    public Dictionary<int, int> BackgroundItemsByPos { get { return mBackgroundItemsByPos; } }

    /// <summary>
    /// Ticks left until the daily bonus expires; a positive value means the XP and HP bonuses
    /// apply. REWARD_LENGTH is indexed by reward day, clamped to its last entry, then multiplied by
    /// 60*1000*10000, the number of 100-nanosecond ticks in a minute. For example, an entry of 30
    /// adds 18,000,000,000 ticks (30 minutes) to the last reward time.
    /// </summary>
    public long RemainingRewardTime { get { return mLastDailyRewardTime + (long)DailyReward.REWARD_LENGTH[Mathf.Min(mLastRewardDay, DailyReward.REWARD_LENGTH.Length - 1)] * 60L * 1000L * 10000L - DateTime.Now.Ticks; } }

    void Awake()
    {
        // Awake runs before any Start, so other objects' Start methods can already reach Game.Get.
        mInstance = this;

        // check for daily reward
        if (PlayerPrefs.HasKey("LastDailyRewardTime") && PlayerPrefs.HasKey("LastDailyReward"))
        {
            // Both keys must exist. Otherwise the reward time stays 0, RemainingRewardTime is
            // negative and no bonus applies.
            mLastDailyRewardTime = long.Parse(PlayerPrefs.GetString("LastDailyRewardTime"));
            mLastRewardDay = PlayerPrefs.GetInt("LastDailyReward");
        }
    }

    /// <summary>
    /// Setup order matters. Objectives and saved progress come first, then the pools are cleared
    /// and recreated, and only then LoadLevel runs, which takes item instances from those pools.
    /// </summary>
    void Start()
    {
        if (Global.Get.Loading)
        {
            mWaitForLoadingDone = true;
        }

        // create items root if there is none
        mItemsRoot = this.transform.Find("items");
        // Items created by AddItem are parented under this transform.
        if (mItemsRoot == null)
        {
            GameObject go = new GameObject("items");
            mItemsRoot = go.transform;
            mItemsRoot.parent = this.transform;
        }

        // LoadLevel iterates this transform's children, so a "background" child is expected.
        mBackgroundRoot = this.transform.Find("background");

        // get list of objective
        if (Global.Get.CurrentLevel != null)
        {
            // Objectives and their saved completion flags are loaded only when the level comes
            // with a non-empty objective list; otherwise Objectives keeps its empty default.
            if (Global.Get.ObjectiveList.Count > 0)
            {
                // save last level played for endLevel
                Global.Get.LastLevelPlayed = Global.Get.CurrentLevel;

                Objectives = Global.Get.ObjectiveList;
                // Creates one kill counter per objective that names a monster. KillMonster and
                // ProcessCombos raise Count when a monster with that exact Name dies.
                foreach (Objective obj in Objectives)
                {
                    if (!String.IsNullOrEmpty(obj.NameSpecificMonster))
                    {
                        SpecificMonsterObjective NewSMO = new SpecificMonsterObjective();
                        NewSMO.Name = obj.NameSpecificMonster;
                        NewSMO.Count = 0;
                        KilledASpecificMonster.Add(NewSMO);
                    }
                }

                LoadProgress();
            }
        }

        FxManager.Get.ClearPools();
        ItemsPools.Get.CreatePools();

        LoadLevel();

        TimeSpent = 0f;

        mSliding = false;
        mLastMove = new Vector2(0, 0);

        GameUI.Get.ShowSpells(true);
    }

    void Update()
    {
        // Once the level ends the component disables itself. It stays enabled while a screenshot
        // request is pending so LateUpdate can still capture it.
        if (GameOver || Closing)
        {
            if (!mTakeScreenShot)
            {
                enabled = false;
            }
            return;
        }

        if (Chouchou == null)
        {
            return;
        }

        // Game is paused if hp = 0.
        if (mHero.GetHp() == 0)
        {
            // Zero HP stops the loop here, the camera included.
            return;
        }

        UpdateCamPos();

        // The first mouse press after the loading screen reports done starts play, and that frame
        // already runs normally.
        if (mWaitForLoadingDone)
        {
            if (Loading.Get.IsLoadingDone && Input.GetMouseButton(0))
            {
                mWaitForLoadingDone = false;
            }
            else
            {
                return;
            }
        }

        // TimeSpent grows only while input is enabled and the loading screen is hidden.
        if (!InputDisabled && !Loading.Get.gameObject.activeSelf)
        {
            TimeSpent += Time.deltaTime;
        }

        // store items by pos
        mItemsByPos.Clear();
        // Iterates backward so RemoveAt(i) does not shift items still to visit. Each pass also
        // resets Checked and IsInCombo, which the gravity pass and the combo search rely on
        // starting false.
        for (int i = mItems.Count - 1; i >= 0; i--)
        {
            Item item = mItems[i];
            item.Checked = false;
            item.IsInCombo = false;

            if (!mItemsByPos.ContainsKey(GetKey(item.Pos)))
            {
                mItemsByPos.Add(GetKey(item.Pos), item);
            }
            else
            {
                // check desync management
                if (item != null)
                {
                    // Two items claim one square, and the list below is checked in order. At the
                    // first listed type that matches either item, the current item is dropped if
                    // it has that type; otherwise the item already indexed is replaced and
                    // dropped. If neither item has a listed type, both stay in mItems and the
                    // earlier one keeps the square.
                    Item Previtem = mItemsByPos[GetKey(item.Pos)];
                    Debug.LogWarning(String.Format("Duplicate at pos {0}, {1} {2}", item.Pos, item.Name, Previtem.Name), item.transform);
                    List<ItemType> EList = new List<ItemType>(){
                        ItemType.Bonus,
                        ItemType.Bush,
                        ItemType.Explosive,
                        ItemType.Monster,
                        ItemType.DistanceMonster
                    };
                    foreach (var el in EList)
                    {
                        if (item.Type == el)
                        {
                            mItems.RemoveAt(i);
                            if (item != null)
                            {
                                ItemsPools.Get.EnqueueItem(item);
                            }
                            break;
                        }
                        else if (Previtem.Type == el)
                        {
                            mItemsByPos[GetKey(item.Pos)] = item;
                            // Previtem was met earlier in this backward pass, so it sits above
                            // index i; removing it leaves the indices still to visit unchanged.
                            mItems.Remove(Previtem);
                            ItemsPools.Get.EnqueueItem(Previtem);
                            break;
                        }
                    }
                }
            }
        }

        // check for empty squares
        if (mCheckItems)
        {
            // Gravity runs before input, so moves are judged against settled positions.
            CheckForEmptySquares();
        }

        // ignore input while in ultimate transitions or casting spells
        if (!mZoom && mZoomTimer == 0 && !SpellManager.Get.Casting && GameUI.Get.SpellGrid.CurrentState == SpellGrid.State.Closed)
        {
            // Input is read only when no zoom is active or counting down, no spell is being cast
            // and the spell grid is closed.
            UpdateInput();
        }

        // The combo check for a move runs in the same frame the item reports reaching its square,
        // before DeleteItems.
        if (mCheckCombos)
        {
            // check for combos
            CheckForCombos();
            mCheckCombos = false;

            if (SpellManager.Get.SelectedSpell != null)
            {
                SpellManager.Get.UpdateSpellHighlights();
            }
        }

        // Combo matches are marked for deletion only after all of the frame's combos are found.
        DeleteItems();

        UpdateGenerators();

        if (Input.GetKeyDown(KeyCode.F12))
        {
            TakeScreenshot();
        }
    }


    void LateUpdate()
    {
        // Runs after all Update calls. The single capture per Game is rendered from the first
        // camera into an offscreen texture.
        if (!mScreenShotAlreadyTaken && mTakeScreenShot)
        {
            mScreenShotAlreadyTaken = true;
            mTakeScreenShot = false;

            int width = SCREENSHOT_WIDTH;
            int height = SCREENSHOT_HEIGHT;

            RenderTexture rt = new RenderTexture(width, height, 24);

            Camera cam = Camera.allCameras[0];
            // XOR flips the UI3D and Screenshot layer bits for the capture; the same two XORs
            // below flip them back, restoring the original mask.
            cam.cullingMask ^= 1 << LayerMask.NameToLayer("UI3D");
            cam.cullingMask ^= 1 << LayerMask.NameToLayer("Screenshot");

            Debug.Log("take screenshot");
            cam.targetTexture = rt;
            ShareScreenshot.sTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
            cam.Render();

            // ReadPixels copies from the active render texture, so the texture must be active
            // between Render and the read. The camera target and the active texture are both reset
            // afterwards.
            RenderTexture.active = rt;
            ShareScreenshot.sTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            cam.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);

            cam.cullingMask ^= 1 << LayerMask.NameToLayer("UI3D");
            cam.cullingMask ^= 1 << LayerMask.NameToLayer("Screenshot");
        }
    }

    public void TakeScreenshot()
    {
        mTakeScreenShot = true;
    }

    /// <summary>
    /// Pausing sets Time.timeScale to 0, which stops movement and timers driven by Time.deltaTime,
    /// and blocks input. Resuming sets the scale back to 1 and re-enables input, whatever either
    /// value was before.
    /// </summary>
    public void Pause(bool pause = true)
    {
        if (pause)
        {
            // pause the game
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }

        GamePaused = pause;
        Get.InputDisabled = pause;

        if (Paused != null)
        {
            Paused(this, EventArgs.Empty);
        }
    }

    public void Resume()
    {
        Pause(false);
    }

    /// <summary>
    /// Only raises the flag; Update then stops the loop on its next run.
    /// </summary>
    public void Close()
    {
        Closing = true;
    }

    /// <summary>
    /// Encodes a grid square as x + 1000·y after rounding, so (3, 2) gives 2003. Keys stay distinct
    /// only while x lies in 0..999.
    /// </summary>
    public static int GetKey(Vector2 pos)
    {
        return Mathf.RoundToInt(pos.x) + 1000 * Mathf.RoundToInt(pos.y);
    }

    /// <summary>
    /// Returns true only when the hit killed Chouchou or a monster. A monster frozen in an ice
    /// block is damaged like a free one. An ice block holding anything else takes no damage and
    /// logs no warning.
    /// </summary>
    public bool ApplyDamage(Item targetItem, float damage, bool shouldAttackBack = false)
    {
        FxManager.Get.Play(FX.Hit, targetItem.transform.localPosition);

        if (targetItem.Type == ItemType.Hero)
        {
            // it's chouchou
            return ApplyDamageToChouchou(damage);
        }
        else if (targetItem.Type == ItemType.Monster || targetItem.Type == ItemType.DistanceMonster)
        {
            GameUI.Get.ShowFadingText(Mathf.RoundToInt(damage), GameUI.Icon.None, 1f, targetItem.transform);
            return ApplyDamageToMonster(targetItem, damage, shouldAttackBack);
        }
        else if (targetItem.Type == ItemType.IceBlock)
        {
            IceBlock ice = targetItem.GetComponent<IceBlock>();
            if (ice.ItemType == ItemType.Monster || ice.ItemType == ItemType.DistanceMonster)
            {
                return ApplyDamageToMonster(targetItem, damage, shouldAttackBack);
            }
        }
        else
        {
            Debug.LogWarning(targetItem.Type + " item should not take damage", targetItem.gameObject);
        }

        return false;
    }

    /// <summary>
    /// Boss hits go only to Chouchou, with the bossAttack flag passed on to the shield check.
    /// </summary>
    public bool ApplyBossDamage(Item itemTarget, float damage)
    {
        FxManager.Get.Play(FX.Hit, itemTarget.transform.localPosition);

        if (itemTarget.Type == ItemType.Hero)
        {
            // it's chouchou
            return ApplyDamageToChouchou(damage, true);
        }
        else
        {
            Debug.LogWarning(itemTarget.Type + " item should not take boss damage", itemTarget.gameObject);
        }

        return false;
    }

    /// <summary>
    /// Called when an item leaves the board. Its square is freed in the index and the gravity pass
    /// is requested.
    /// </summary>
    public void NotifyItemDeleted(Item item)
    {
        mItems.Remove(item);
        mCheckItems = true;

        // post delete
        mItemsByPos.Remove(GetKey(item.Pos));

        // check highlights
        SpellManager.Get.UpdateSpellHighlights();
    }

    /// <summary>
    /// Started by name so it can be launched from combo processing and chained from other barrels.
    /// </summary>
    public void ExplodeBarrel(Item targetItem)
    {
        StartCoroutine("_ExplodeBarrel", targetItem);
    }

    /// <summary>
    /// After 0.2 s, resolves every square of the 3x3 block centred on the barrel through
    /// mItemsByPos as it stands then. The barrel itself dies and Chouchou and monsters take its
    /// damage. Other explosives become Static and start their own delayed blast. Ice blocks run
    /// their action, chests are spared, and walls and all other items die. Empty, killed,
    /// undestructible and Hit squares are skipped.
    /// </summary>
    public IEnumerator _ExplodeBarrel(Item targetItem)
    {
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < 3; ++i)
        {
            for (int j = 0; j < 3; ++j)
            {
                Vector2 pos = new Vector2(targetItem.Pos.x + i - 1, targetItem.Pos.y + j - 1);

                //check if there is an item that should be deleted
                Item currentItem;
                if (mItemsByPos.TryGetValue(GetKey(pos), out currentItem))
                {
                    if (currentItem == null || currentItem.Killed || currentItem.Undestructible || currentItem.Type == ItemType.Hit)
                    {
                        continue;
                    }
                    if (currentItem == targetItem)
                    {
                        FxManager.Get.Play(FX.HitFireB, currentItem.transform.localPosition + Vector3.up, Quaternion.identity);
                        Sound.Get.Play3D("SFX_Explosion_3D", currentItem.transform.localPosition);
                        currentItem.Kill();
                    }
                    else
                    {
                        // inflicts damage flying projectiles from elements
                        FxManager.Get.Play(FX.HitFireA, currentItem.transform.localPosition + Vector3.up, Quaternion.identity);

                        if (currentItem.Type == ItemType.Hero)
                        {
                            ApplyDamage(currentItem, targetItem.GetDamage());
                        }
                        else if (currentItem.Type == ItemType.Monster || currentItem.Type == ItemType.DistanceMonster)
                        {
                            ApplyDamage(currentItem, targetItem.GetDamageOnMonster());
                        }
                        else if (currentItem.Type == ItemType.Explosive)
                        {
                            // Static keeps the neighbouring barrel from falling or slipping until
                            // its own blast 0.2 s later, since CheckItem and CheckForEmptySquares
                            // skip Static items.
                            currentItem.Static = true;
                            StartCoroutine("_ExplodeBarrel", currentItem);
                        }
                        else if (currentItem.Type == ItemType.Wall)
                        {
                            currentItem.GetComponent<Animation>().Play();
                            FxManager.Get.Play(FX.RockExplosion, currentItem.transform.localPosition);

                                currentItem.Kill();
                        }
                        else if (currentItem.Type == ItemType.IceBlock)
                        {
                            IceBlock ice = currentItem.GetComponent<IceBlock>();
                            ice.ExecuteAction();
                        }
                        else if(currentItem.Name != "Chest")
                        {
                            currentItem.Kill();
                        }
                    }
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Called by an item when it reaches a square. When Chouchou arrives on a bush, the bush is
    /// crushed. Any arrival refreshes spell highlights, requests the gravity and combo passes, and
    /// queues the item for CheckForCombos.
    /// </summary>
    public void NotifyReachedPos(Item item, Vector2 pos)
    {
        // destroy item if chouchou is on top of it
        Item targetItem;

        if (item.Type == ItemType.Hero)
        {
            if (mItemsByPos.TryGetValue(GetKey(pos), out targetItem))
            {

                // brr, chouchou is in trouble !
                if (targetItem.Type == ItemType.Bush)
                {
                    // Snaps Chouchou to its target square before the bush is removed.
                    item.SetPos(item.TargetPos);
                    targetItem.Kill();
                    mItems.Remove(targetItem);

                    if (targetItem.Name == "BushSnow")
                    {
                        FxManager.Get.Play(FX.FrozenBush, targetItem.transform.localPosition, Quaternion.identity);
                    }
                    else
                    {
                        FxManager.Get.Play(FX.Bush, targetItem.transform.localPosition, Quaternion.identity);
                    }
                }
                if (ReachedPos != null)
                {
                    ReachedPos(this, EventArgs.Empty);
                }
            }
        }

        SpellManager.Get.UpdateSpellHighlights();

        // check for combos
        mCheckItems = true;
        mCheckCombos = true;

        mItemsToCheck.Add(item);
    }

    /// <summary>
    /// Without an instance, one is taken from the pool by desc and placed under mItemsRoot at
    /// position. A missing Item component is added according to desc.Type. The grid position is
    /// (round x, round z), so world y never enters the key.
    /// </summary>
    public Item AddItem(ItemDesc desc, Vector3 position, Vector3 rotation = new Vector3(), GameObject instance = null)
    {
        if (instance == null)
        {
            instance = ItemsPools.Get.GetItemInstance(desc);
            instance.transform.parent = mItemsRoot;
            instance.transform.localPosition = position;
            instance.transform.eulerAngles = rotation;
            instance.transform.localScale = Vector3.one;
            instance.SetActive(true);
        }

        Item item = instance.GetComponent<Item>();
        if (item == null)
        {
            if (desc.Type == ItemType.Monster)
            {
                item = instance.AddComponent<Monster>();
            }
            else if (desc.Type == ItemType.Hero)
            {
                item = instance.AddComponent<Chouchou>();
            }
            else if (desc.Type == ItemType.DistanceMonster)
            {
                item = instance.AddComponent<DistanceMonster>();
            }
            else if (desc.Type == ItemType.Explosive)
            {
                item = instance.AddComponent<ExplosiveItem>();
            }
            else
            {
                item = instance.AddComponent<Item>();
            }
        }

        Vector2 pos = new Vector2(Mathf.Round(position.x), Mathf.Round(position.z));

        item.Init(desc);
        item.SetPos(pos);

        // For the hero, wires it into SpellManager, equips the current sword and shield, and sets
        // stats from ChouchouData. The camera is then placed straight at its follow offset, so
        // FollowChouchou has nothing to catch up on.
        if (desc.Type == ItemType.Hero)
        {
            mHero = ((Chouchou)item);
            SpellManager.Get.Chouchou = mHero;

            CurrentSword = ShopItems.Get.GetCurrentWeapon();
            GameObject swordInstance = mHero.GetComponent<EquipItemsOnMesh>().EquipItem(CurrentSword);
            CurrentShield = ShopItems.Get.GetCurrentShield();
            GameObject shieldInstance = mHero.GetComponent<EquipItemsOnMesh>().EquipItem(CurrentShield);

            mHero.Attack = ChouchouData.Get.GetAttack();
            mHero.Defense = ChouchouData.Get.GetDefense();
            mHero.Mana = ChouchouData.Get.GetMana();
            mHero.MaxHP = ChouchouData.Get.Data.HP;

            // With an active daily reward, MaxHP grows by HP_BONUS percent; for example, 100 HP
            // with a bonus of 10 becomes 110. HP then starts full.
            if (RemainingRewardTime > 0)
            {
                mHero.MaxHP *= (1 + DailyReward.HP_BONUS / 100f);
            }

            mHero.HP = mHero.MaxHP;

            SetLegendaryEffect(swordInstance);
            SetLegendaryEffect(shieldInstance);

            // place camera
            Camera.main.transform.localPosition = new Vector3(pos.x, DistanceCamera + Chouchou.transform.localPosition.y, pos.y + CamOffset);
        }

        // An undestructible item removes its square from the ground map, so nothing can enter it.
        // It is never added to mItems, so it never falls or joins combos.
        if (item.Undestructible)
        {
            mBackgroundItemsByPos.Remove(GetKey(pos));
        }
        else if (!mItems.Contains(item))
        {
            mItems.Add(item);
        }

        return item;
    }

    /// <summary>
    /// Builds ground and items in this order: scene background children, then level-file squares
    /// (frozen ones get a FrozenGround instance), then the index of items already present, then
    /// level-file items.
    /// </summary>
    public void LoadLevel()
    {
        // record generators
        mGenerators = GetComponentsInChildren<Generator>();

        // record background items(ground, spawn squares, etc.)
        foreach (Transform child in mBackgroundRoot)
        {
            // The stored value is the ground height, the rounded local y of the child.
            Vector2 pos = new Vector2(Mathf.Round(child.localPosition.x), Mathf.Round(child.localPosition.z));
            mBackgroundItemsByPos[GetKey(pos)] = Mathf.RoundToInt(child.localPosition.y);
        }

        // Stays true unless saved progress shows this level's chest already opened.
        bool OpenChest = true;

        if (Global.Get.CurrentLevel != null)
        {
            // test if chest is open
            ChouchouData.LevelProgress p = ChouchouData.Get.FindLevelProgress(Global.Get.CurrentLevel.Number);
            if (p != null)
            {
                if (p.OpenedChest)
                {
                    OpenChest = false;
                }
            }
        }

        // The level file is looked up by the active scene's name.
        LevelData Data = LevelData.Load(System.IO.Path.GetFileNameWithoutExtension(SceneManager.GetActiveScene().name));

        //Ground instantiation
        if (Data.Squares != null)
        {
            SquareData[] squares = Data.GetSquares();
            for (int i = 0; i < squares.Length; i++)
            {
                // place item in 2D since we only look for x & z (which would be x&y in 2D)
                Vector2 pos = new Vector2(squares[i].Pos.x, squares[i].Pos.z);
                int hash = GetKey(pos);
                int yPos = Mathf.RoundToInt(squares[i].Pos.y);

                mBackgroundItemsByPos[hash] = yPos;

                // Tag 1 marks a frozen square, where a slide starts or continues.
                if (squares[i].Tag == 1)
                {
                    mBackgroundFrozenByPos[hash] = yPos;
                    Instantiate(FrozenGround, squares[i].Pos + FrozenGround.transform.localPosition, FrozenGround.transform.localRotation);
                }
            }
        }

        // Items already in mItems must occupy distinct squares, since Dictionary.Add throws on a
        // repeated key.
        mItemsByPos.Clear();
        for (int i = mItems.Count - 1; i >= 0; i--)
        {
            Item item = mItems[i];
            mItemsByPos.Add(GetKey(item.Pos), item);
        }

        //Level instantiation
        if (Data.Items != null)
        {

            ItemData[] itemList = Data.GetItems();
            for (int i = 0; i < itemList.Length; i++)
            {
                ItemDesc desc = null;
                // An already-opened chest is replaced by a bush, the snow variant in chapter 2.
                if (itemList[i].Name == "Chest" && !OpenChest)
                {
                    if (Global.Get.CurrentChapter == 2)
                    {
                        desc = Items.Get.Find("BushSnow");
                    }
                    else
                    {
                        desc = Items.Get.Find("Bush");
                    }
                }
                else
                {
                    desc = Items.Get.Find(itemList[i].Name);
                }
                
                Item item=AddItem(desc, itemList[i].Pos, itemList[i].Rot);

                // Any item whose name contains "Iced" is wrapped in an IceBlock.
                if (itemList[i].Name.Contains("Iced"))
                {
                    IceBlock iceBlock = item.gameObject.AddComponent<IceBlock>();
                    if (iceBlock)
                    {
                        iceBlock.Init(false, true);
                    }
                }

                // Assigned directly, so a later item on the same square replaces the earlier one
                // in the index.
                mItemsByPos[GetKey(item.Pos)] = item;
            }
        }

        if (mHero == null)
        {
            Debug.LogError("No Chouchou!");
            mHero = new Chouchou(); // prevent crashes.
        }
    }

    /// <summary>
    /// Uses world positions of the children, unlike LoadLevel, which uses local ones. It requests
    /// the gravity pass since new ground may support or release items.
    /// </summary>
    public void AddBackgroundItems(Transform parentTransform)
    {
        foreach (Transform child in parentTransform)
        {
            Vector2 pos = new Vector2(Mathf.Round(child.position.x), Mathf.Round(child.position.z));
            mBackgroundItemsByPos[GetKey(pos)] = Mathf.RoundToInt(child.transform.position.y);
        }

        mCheckItems = true;
    }

    /// <summary>
    /// Each removed square also loses the item on it, which is killed.
    /// </summary>
    public void RemoveBackgroundItems(Transform parentTransform)
    {
        foreach (Transform child in parentTransform)
        {
            Vector2 pos = new Vector2(Mathf.Round(child.position.x), Mathf.Round(child.position.z));
            mBackgroundItemsByPos.Remove(GetKey(pos));

            Item item;
            mItemsByPos.TryGetValue(GetKey(pos), out item);
            if (item)
            {
                item.Kill();
            }
        }
    }

    /// <summary>
    /// Resolves one step of Chouchou in direction. Returns false when the target square has no
    /// ground or lies at a different height from Chouchou's square. Otherwise it returns true, even
    /// when the target item is already moving and nothing happens.
    /// </summary>
    public bool ExecuteInputAction(Vector2 direction)
    {
        Vector2 newPos = mHero.Pos + direction;
        Item targetItem;        
        int height;
        // find orientation of target position

        int targetDir = 0;
        // targetDir is the index into Directions, matching UpdateOrientation's codes.
        for (int i = 0; i < Directions.Length; i++)
        {
            if (direction == Directions[i])
            {
                targetDir = i;
                break;
            }
        }


        // only act if there is a ground
        if (!mBackgroundItemsByPos.TryGetValue(GetKey(newPos), out height))
        {
            return false;
        }

        //Don't move if a void item or Static pit is under Chouchou
        if (height != mBackgroundItemsByPos[GetKey(mHero.Pos)])
        {
            return false;
        }

        // An empty square means a plain walk, which counts as a move.
        mItemsByPos.TryGetValue(GetKey(newPos), out targetItem);
        if (!targetItem)
        {
            // move chouchou
            UpdateOrientation(mHero, targetDir);
            Sound.Get.Play("SFX_Chouchou_Move");
            mHero.PlayAnim(Anims.Walk);
            mHero.SetPos(newPos);           
            MoveCount++;
            
        }
        else // is there not an item already moving to targetItem.Pos
        {
            // The branches below choose by target type. QuickMove skips the monster and bush
            // attacks, so those targets are swapped like other items.
            if (!targetItem.IsMoving)
            {
                // During a slide only Bonus and Explosive items may be touched, and they are
                // swapped.
                UpdateOrientation(mHero, targetDir);

                // forbid interaction with non slidable items
                if (mSliding && targetItem.Type != ItemType.Bonus && targetItem.Type != ItemType.Explosive)
                {
                    return false;
                }

                // attack monsters && push item
                if ((targetItem.Type == ItemType.Monster || targetItem.Type == ItemType.DistanceMonster) && (!DebugSettings.Get.QuickMove))
                {
                    //tweak to make chouchou always look at the monster
                    UpdateOrientation(targetItem, GetOppositeOrientation(targetDir));
                    if (Ultimate.Get.IsOn)
                    {
                        Sound.Get.Play("SFX_UC_Hit");
                    }
                    else
                    {
                        Sound.Get.Play("SFX_Chouchou_Attack");
                    }
                    Sound.Get.Play("SFX_Chouchou_AttackEnemy");
                    mHero.PlayAnim(Anims.Attack);
                    mTarget = targetItem;
                    mAttacking = true;
                    // Damage lands on the half-attack event and mAttacking clears on the full one;
                    // see HandleChouchouHalfAttackPlayed and HandleChouchouAttackPlayed.
                    mHero.Anim.HalfAttackPlayed += HandleChouchouHalfAttackPlayed;
                     mHero.Anim.AttackPlayed += HandleChouchouAttackPlayed;
                }
                else if (targetItem.Type == ItemType.Bush && (!DebugSettings.Get.QuickMove))
                {
                    // For a bush, Chouchou heads for its square while attacking, and
                    // NotifyReachedPos crushes the bush on arrival.
                    Sound.Get.Play("SFX_Chouchou_Move");
                    Sound.Get.Play("SFX_Chouchou_AttackBush");
                    mHero.PlayAnim(Anims.ShortAttack);
                    mHero.SetTargetPos(newPos);
                    mTarget = targetItem;
                    mAttacking = true;
                    mHero.Anim.HalfAttackPlayed += HandleChouchouHalfAttackPlayed;
                    mHero.Anim.AttackPlayed += HandleChouchouAttackPlayed;
                    MoveCount++;
                }
                else if(!(targetItem.Type == ItemType.Hit || targetItem.Type == ItemType.IceBlock) || (DebugSettings.Get.QuickMove))
                {
                    // attack item (no damage)
                    if (!mSliding)
                    {
                        Sound.Get.Play("SFX_Chouchou_Move");
                        mHero.PlayAnim(Anims.Walk);
                    }

                    // Any other item except Hit and IceBlock trades squares with Chouchou, so a
                    // pushed item ends up where Chouchou stood.
                    targetItem.SetPos(mHero.Pos);
                    mHero.SetPos(newPos);
                    MoveCount++;
                }
                else
                {
                    // attack hit item (not target)
                    if (!DebugSettings.Get.QuickMove)
                    {
                        if (Ultimate.Get.IsOn)
                        {
                            Sound.Get.Play("SFX_UC_Hit");
                        }
                        else
                        {
                            Sound.Get.Play("SFX_Chouchou_Attack");
                        }
                        // Hit and IceBlock items are attacked in place, and their TriggerAction
                        // runs at the half-attack event.
                        mHero.PlayAnim(Anims.Attack);
                        mTarget = targetItem;
                        mAttacking = true;
                        mHero.Anim.HalfAttackPlayed += HandleChouchouHalfAttackPlayed;
                        mHero.Anim.AttackPlayed += HandleChouchouAttackPlayed;
                    }
                }

                // Interacting with an item on a square that is not frozen stops a slide.
                if (!mBackgroundFrozenByPos.TryGetValue(GetKey(newPos), out height))
                {
                    mSliding = false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns a unit step only when input points at a ground square next to Chouchou along one
    /// axis; otherwise it returns zero. With no input, GetInputPosition returns Chouchou's own
    /// square, so the difference is zero and no move results.
    /// </summary>
    public Vector2 GetMoveDirection()
    {
        int height;

        Vector2 newPos = GetInputPosition();

        // only allow fixed height differences
        if (mBackgroundItemsByPos.TryGetValue(GetKey(newPos), out height))
        {
            // only accept horizontal or vertical moves
            bool isStraightMove = false;
            Vector2 MovementDir = newPos - Get.Chouchou.Pos;
            for (int i = 0; i < Directions.Length; i++)
            {
                if (MovementDir == Directions[i])
                {
                    isStraightMove = true;
                    break;
                }
            }

            if (isStraightMove)
            {
                return MovementDir;
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Starts a timed camera move toward target plus the follow offset, lasting distance / speed;
    /// 10 units at speed 5 take 2 s. With zero duration the camera either follows target at once or
    /// stops moving. speed must be non-zero.
    /// </summary>
    public void MoveCamTo(GameObject target, float speed, bool followTarget = false)
    {
        mCameraTarget = target.transform.position + GetCamOffset();
        mCurrentLerpTime = 0f;
        mCamStartPos = Camera.main.transform.localPosition;
        mLerpTime = (Camera.main.transform.localPosition - mCameraTarget).magnitude / speed;

        mTargetFollowing = target.transform;
        mFollowTarget = followTarget;

        if (mLerpTime > 0)
        {
            mCameraBehaviour = CameraBehaviour.MoveToTarget;
        }
        else if (followTarget)
        {
            mCameraBehaviour = CameraBehaviour.FollowTarget;
        }
        else
        {
            mCameraBehaviour = CameraBehaviour.None;
        }
    }

    /// <summary>
    /// The same timed move back to Chouchou. Input stays disabled until the move finishes, or is
    /// re-enabled at once if the camera is already there.
    /// </summary>
    public void MoveCamBack(float speed)
    {
        InputDisabled = true;
        Vector3 target = mHero.transform.position + GetCamOffset();
        mCurrentLerpTime = 0f;
        mCamStartPos = Camera.main.transform.localPosition;
        mLerpTime = (Camera.main.transform.localPosition - target).magnitude / speed;

        if (mLerpTime > 0)
        {
            mCameraBehaviour = CameraBehaviour.Back;
        }
        else
        {
            mCameraBehaviour = CameraBehaviour.FollowChouchou;
            InputDisabled = false;
        }
    }

    /// <summary>
    /// Non-positive amounts are ignored. An active daily reward adds XP_BONUS percent, truncated: 7
    /// XP with a bonus of 20 becomes 8.
    /// </summary>
    public void GiveXP(int xp)
    {
        if (xp > 0)
        {
            if (Game.Get.RemainingRewardTime > 0)
            {
                xp = (int)(xp * (1 + DailyReward.XP_BONUS / 100.0f));
            }
            GameUI.Get.ShowFadingText(xp, GameUI.Icon.XP);
            ChouchouData.Get.Data.XP += xp;
        }
    }

    private Vector3 GetCamOffset()
    {
        return new Vector3(0, DistanceCamera, CamOffset);
    }

    /// <summary>
    /// Runs each frame from Update, before input is read.
    /// </summary>
    private void UpdateCamPos()
    {
        if (CutscenePlaying)
        {
            return;
        }
        if (GamePaused)
        {
            return;
        }
        if (mCameraBehaviour == CameraBehaviour.None)
        {
            return;
        }

        // The follow modes close a fixed share of the remaining gap each frame, about 0.067 at 60
        // fps, giving an eased approach.
        float fraction = 4 * Time.deltaTime;
        Vector3 target = mHero.transform.position + GetCamOffset();

        if (mCameraBehaviour == CameraBehaviour.FollowChouchou)
        {
            var startPos = Camera.main.transform.localPosition;
            var targetPos = target;
            Camera.main.transform.localPosition = Vector3.Lerp(startPos, targetPos, fraction);
        }
        else if (mCameraBehaviour == CameraBehaviour.FollowTarget)
        {
            var startPos = Camera.main.transform.localPosition;
            if (mTargetFollowing != null)
            {
                var targetPos = mTargetFollowing.position + GetCamOffset();
                Camera.main.transform.localPosition = Vector3.Lerp(startPos, targetPos, fraction);
            }
        }
        else if (mCameraBehaviour == CameraBehaviour.MoveToTarget)
        {
            var startPos = mCamStartPos;
            var targetPos = mCameraTarget;
            mCurrentLerpTime += Time.deltaTime;
            // When time runs out the move is clamped to its end and the mode switches; the final
            // Lerp below still lands exactly on the target.
            if (mCurrentLerpTime > mLerpTime)
            {
                mCurrentLerpTime = mLerpTime;
                if (mFollowTarget)
                {
                    mCameraBehaviour = CameraBehaviour.FollowTarget;
                }
                else
                {
                    mCameraBehaviour = CameraBehaviour.None;
                }
            }

            // SmootherStep reshapes the linear 0..1 progress so the move starts and stops gently.
            fraction = mCurrentLerpTime / mLerpTime;
            fraction = Utils.SmootherStep(fraction);
            Camera.main.transform.localPosition = Vector3.Lerp(startPos, targetPos, fraction);
        }
        else if (mCameraBehaviour == CameraBehaviour.Back)
        {
            var startPos = mCamStartPos;
            var targetPos = target;
            mCurrentLerpTime += Time.deltaTime;
            if (mCurrentLerpTime > mLerpTime)
            {
                mCurrentLerpTime = mLerpTime;
                // Arrival hands the camera back to following and re-enables the input that
                // MoveCamBack turned off.
                mCameraBehaviour = CameraBehaviour.FollowChouchou;
                InputDisabled = false;
            }

            fraction = mCurrentLerpTime / mLerpTime;
            fraction = Utils.SmootherStep(fraction);
            Camera.main.transform.localPosition = Vector3.Lerp(startPos, targetPos, fraction);
        }
    }

    /// <summary>
    /// Walks from item in direction while the next square holds an item with the same Name and Type
    /// that is not yet in a combo, stopping at the first mismatch. If a matching item is moving,
    /// moving is set and the walk stops, since its final square is not known yet. The result is
    /// ordered outward from item.
    /// </summary>
    private List<Item> GetNextItems(Item item, Vector2 direction, out bool moving)
    {
        List<Item> items = new List<Item>();
        Item nextItem;
        Vector2 pos = item.Pos;
        moving = false;
        while (mItemsByPos.TryGetValue(GetKey(pos + direction), out nextItem))
        {
            if (nextItem.Name != item.Name || nextItem.Type != item.Type || nextItem.IsInCombo)
            {
                break;
            }
            if (nextItem.IsMoving)
            {
                moving = true;
                break;
            }
            items.Add(nextItem);
            pos += direction;
        }

        return items;
    }

    /// <summary>
    /// Finds the line through item: horizontal first, and vertical only when the horizontal run,
    /// item included, has fewer than three items. The line is ordered end to end and built as a
    /// chain of nodes from root; coins at x=1,2,3 with item at x=2 give [1, 2, 3]. Each node may
    /// gain perpendicular branches from AddSecondComboLevel. Returns null with checkAgain set
    /// whenever a matching neighbour is still moving.
    /// </summary>
    private ItemNode CheckFirstComboLevel(Item item, out bool checkAgain)
    {
        checkAgain = false;
        if (item.IsMoving)
        {
            return null;
        }

        bool isSingle = false;
        bool movingItem;

        List<Item> itemsLeft = GetNextItems(item, Left, out movingItem);
        if (movingItem)
        {
            checkAgain = true;
            return null;
        }

        List<Item> itemsRight = GetNextItems(item, Right, out movingItem);
        if (movingItem)
        {
            checkAgain = true;
            return null;
        }
        // Two neighbours plus item make three, the minimum combo.
        if (itemsLeft.Count + itemsRight.Count < 2)
        {
            // no horizontal combo, check vertical ...
            isSingle = true;
            // Reaching here makes isSingle true, meaning the line is vertical, so the branches
            // searched below are horizontal.
            itemsLeft = GetNextItems(item, Down, out movingItem);
            if (movingItem)
            {
                checkAgain = true;
                return null;
            }

            itemsRight = GetNextItems(item, Up, out movingItem);
            if (movingItem)
            {
                checkAgain = true;
                return null;
            }
            if (itemsLeft.Count + itemsRight.Count < 2)
            {
                // this is single element
                return null;
            }
        }

        // Reversing turns the outward-ordered left or down run into far-end-first, so the whole
        // list is in grid order.
        itemsLeft.Reverse();

        itemsLeft.Add(item); // add item to the middle
        itemsLeft.AddRange(itemsRight);

        ItemNode root = new ItemNode(itemsLeft[0]);

        ItemNode current = root;

        if (!AddSecondComboLevel(itemsLeft[0], current, !isSingle))
        {
            checkAgain = true;
            return null;
        }

        for (int i = 1; i < itemsLeft.Count; i++)
        {
            ItemNode node = new ItemNode(itemsLeft[i]);
            current.AddNode(node);

            if (!AddSecondComboLevel(itemsLeft[i], node, !isSingle))
            {
                checkAgain = true;
                return null;
            }

            current = node;
        }

        return root;
    }

    /// <summary>
    /// Adds the perpendicular runs through item as chains under root, one per side, when together
    /// they hold at least two items, forming a T, L or cross shape. Returns false only when a
    /// matching neighbour is moving, which makes the caller retry later.
    /// </summary>
    private bool AddSecondComboLevel(Item item, ItemNode root, bool vertical)
    {
        Vector2 c1 = (vertical ? Down : Left);
        Vector2 c2 = (vertical ? Up : Right);

        bool isMoving;
        List<Item> children1 = GetNextItems(item, c1, out isMoving);
        if (isMoving)
        {
            return false;
        }

        List<Item> children2 = GetNextItems(item, c2, out isMoving);
        if (isMoving)
        {
            return false;
        }

        if (children1.Count + children2.Count < 2)
        {
            return true; // doesn't contain a combo
        }

        // build combo tree
        ItemNode current = root;

        // direction 1
        for (int i = 0; i < children1.Count; i++)
        {
            ItemNode node = new ItemNode(children1[i]);
            current.AddNode(node);

            current = node;
        }

        current = root;

        // direction 2
        for (int i = 0; i < children2.Count; i++)
        {
            ItemNode node = new ItemNode(children2[i]);
            current.AddNode(node);

            current = node;
        }
        return true; // tree is terminated
    }

    /// <summary>
    /// Processes the items queued by NotifyReachedPos; only Bonus, Monster, DistanceMonster and
    /// Explosive items form combos. Items already in a combo found this pass are skipped, and their
    /// IsInCombo flag also stops GetNextItems from reusing them in another tree.
    /// </summary>
    private void CheckForCombos()
    {
        List<ItemNode> combos = new List<ItemNode>();

        // get combo trees
        List<Item> itemsToCheckAgain = new List<Item>();

        for (int i = 0; i < mItemsToCheck.Count; i++)
        {
            Item item = mItemsToCheck[i];

            if (item.IsInCombo)
            {
                continue;
            }

            if (item.Type != ItemType.Bonus && item.Type != ItemType.Monster && item.Type != ItemType.DistanceMonster && item.Type != ItemType.Explosive)
            {
                continue;
            }

            bool checkAgain = false;
            ItemNode comboTree = CheckFirstComboLevel(item, out checkAgain);
            if (comboTree != null)
            {
                combos.Add(comboTree);

                // mark items as in combo
                comboTree.Traverse(SetItemInCombo);
            }

            // CheckForCombos runs again only after another NotifyReachedPos, so postponed items
            // wait for the next arrival.
            if (checkAgain)
            {
                // a remaining item is in its way somewhere
                // => chack later
                itemsToCheckAgain.Add(item);
            }
        }

        // replace items to check
        mItemsToCheck.Clear();
        mItemsToCheck = itemsToCheckAgain;

        ProcessCombos(combos);
    }

    private void SetItemInCombo(Item item)
    {
        item.IsInCombo = true;
    }

    /// <summary>
    /// Each tree is flattened, and its size decides effects and rewards. Sizes below 3 cannot occur
    /// because every tree starts from a line of three.
    /// </summary>
    private void ProcessCombos(List<ItemNode> combos)
    {
        FX FXType = FX.None;
        for (int i = 0; i < combos.Count; i++)
        {
            ItemNode combo = combos[i];
            List<Item> items = combo.ToList();

            Ultimate.Get.AddCombo(items.Count);

            // kill items!
            for (int j = 0; j < items.Count; j++)
            {
                // One effect per item, by size: 3 plays Combo3, 4 plays Combo4, and 5 or more
                // plays Combo5.
                if (items.Count == 3)
                {
                    FxManager.Get.Play(FX.Combo3, items[j].transform.localPosition, Quaternion.identity);
                }
                else if (items.Count == 4)
                {
                    FxManager.Get.Play(FX.Combo4, items[j].transform.localPosition, Quaternion.identity);
                }
                else
                {
                    FxManager.Get.Play(FX.Combo5, items[j].transform.localPosition, Quaternion.identity);
                }

                Item item = items[j];
                if (!mItemsToDelete.Contains(item))
                {
                    mItemsToDelete.Add(item);
                }
            }

            // The number of items beyond two, for example 1 for a line of three.
            int countExtra = items.Count - 2;

            // give XP if monsters
            if (items[0].Type == ItemType.Monster || items[0].Type == ItemType.DistanceMonster)
            {
                // Monster combos reward every item. XP is the first item's XP times the count, so
                // 3 monsters worth 10 XP each give 30 before any bonus.
                KillCount += items.Count;
                int xp = items[0].GetXP() * items.Count;
                GiveXP(xp);
                LevelUp.Get.CheckForLevelUp(LevelUp.LevelUpType.Fx);


                for (int j = 0; j < KilledASpecificMonster.Count; j++)
                {
                    if (items[0].Name == KilledASpecificMonster[j].Name)
                    {
                        KilledASpecificMonster[j].Count += items.Count;
                    }
                }

            }

            // Bigger combos also count toward the smaller tallies: a 4-combo raises Combo3Count
            // and Combo4Count, and 5 or more raises all three.
            switch (items.Count)
            {
                case 3:
                    {
                        Combo3Count++;
                        FXType = FX.ComboTrailx3;
                    }
                    break;
                case 4:
                    {
                        Combo3Count++;
                        Combo4Count++;
                        FXType = FX.ComboTrailx4;
                    }
                    break;
                default:
                    {
                        Combo3Count++;
                        Combo4Count++;
                        Combo5Count++;
                        FXType = FX.ComboTrailx5;
                    }
                    break;
            }

            // handle combo of item

            switch (items[0].Name)
            {
                // Rewards and sounds are keyed by the first item's Name, which every item in a
                // tree shares.
                case "Mononoke":
                case "MononokeFaible":
                    Sound.Get.Play3D("SFX_Combo_MononokeBlack", items[0].transform.localPosition);
                    break;
                case "Mononoke2":
                    Sound.Get.Play3D("SFX_Combo_MononokePink", items[0].transform.localPosition);
                    break;
                case "Rat":
                case "RatFaible":
                    Sound.Get.Play3D("SFX_Combo_SmallRat", items[0].transform.localPosition);
                    break;
                case "Ratboss":
                    Sound.Get.Play3D("SFX_Combo_BigRat", items[0].transform.localPosition);
                    break;
                case "Chest":
                    ChestCount++;
                    Sound.Get.Play3D("SFX_Combo_Crates", items[0].transform.localPosition);
                    break;
                case "Coin":
                    // Gold per coin combo: 3 coins give 3, 4 give 5, and 5 or more give twice the
                    // count, so 6 coins give 12.
                    int Multiplication = items.Count;
                    if (items.Count == 4)
                    {
                        Multiplication = 5;
                    }
                    else if (items.Count >= 5)
                    {
                        Multiplication = 2 * items.Count;
                    }
                    GoldCount += Multiplication;
                    GameUI.Get.ShowFadingText(Multiplication, GameUI.Icon.Coin, GetTextScale(items.Count));
                    OnCoinCombo();
                    switch (countExtra)
                    {
                        case 1:
                            Sound.Get.Play3D("SFX_Combo_CoinsX3", items[0].transform.localPosition);
                            break;
                        case 2:
                            Sound.Get.Play3D("SFX_Combo_CoinsX4", items[0].transform.localPosition);
                            break;
                        default:
                            Sound.Get.Play3D("SFX_Combo_CoinsX5", items[0].transform.localPosition);
                            break;
                    }
                    break;
                // Sword, Shield and Jade use the same scale: 3 items give 1, 4 give 3, and 5 or
                // more give the count itself.
                case "Sword":
                    if (items.Count == 4)
                    {
                        countExtra += 1;
                    }
                    else if (items.Count >= 5)
                    {
                        countExtra = items.Count;
                    }
                    SwordCount += countExtra;
                    mHero.Attack += countExtra;
                    GameUI.Get.ShowFadingText(countExtra, GameUI.Icon.Attack, GetTextScale(items.Count));
                    switch (items.Count - 2)
                    {
                        case 1:
                            Sound.Get.Play3D("SFX_Combo_SwordsX3", items[0].transform.localPosition);
                            break;
                        case 2:
                            Sound.Get.Play3D("SFX_Combo_SwordsX4", items[0].transform.localPosition);
                            break;
                        default:
                            Sound.Get.Play3D("SFX_Combo_SwordsX5", items[0].transform.localPosition);
                            break;
                    }
                    break;
                case "Shield":
                    if (items.Count == 4)
                    {
                        countExtra += 1;
                    }
                    else if (items.Count >= 5)
                    {
                        countExtra = items.Count;
                    }
                    ShieldCount += countExtra;
                    mHero.Defense += countExtra;
                    GameUI.Get.ShowFadingText(countExtra, GameUI.Icon.Defense, GetTextScale(items.Count));
                    switch (items.Count - 2)
                    {
                        case 1:
                            Sound.Get.Play3D("SFX_Combo_ShieldX3", items[0].transform.localPosition);
                            break;
                        case 2:
                            Sound.Get.Play3D("SFX_Combo_ShieldX4", items[0].transform.localPosition);
                            break;
                        default:
                            Sound.Get.Play3D("SFX_Combo_ShieldX5", items[0].transform.localPosition);
                            break;
                    }
                    break;
                case "Jade":
                    if (items.Count == 4)
                    {
                        countExtra += 1;
                    }
                    else if (items.Count >= 5)
                    {
                        countExtra = items.Count;
                    }
                    JadeCount += countExtra;
                    mHero.Mana += countExtra;
                    GameUI.Get.ShowFadingText(countExtra, GameUI.Icon.Mana, GetTextScale(items.Count));
                    switch (items.Count - 2)
                    {
                        case 1:
                            Sound.Get.Play3D("SFX_Combo_JadeX3", items[0].transform.localPosition);
                            break;
                        case 2:
                            Sound.Get.Play3D("SFX_Combo_JadeX4", items[0].transform.localPosition);
                            break;
                        default:
                            Sound.Get.Play3D("SFX_Combo_JadeX5", items[0].transform.localPosition);
                            break;
                    }
                    break;

                case "Baril":
                case "BarilC2":
                    // Each barrel in the combo starts its own blast after the usual 0.2 s delay.
                    foreach (Item item in items)
                    {
                        ExplodeBarrel(item);
                    }
                    break;
                default:
                    // no combo desc, play default sound
                    break;
            }
            ComboFxManager.Get.StartComboFx(combo, FXType);
        }
    }

    /// <summary>
    /// Fading text grows with combo size: 3 gives scale 1 and 6 gives 2.
    /// </summary>
    private float GetTextScale(int count)
    {
        return count / 3f;
    }

    /// <summary>
    /// Deletion is deferred so that combo search and rewards within the same frame still see every
    /// item.
    /// </summary>
    private void DeleteItems()
    {
        for (int i = 0; i < mItemsToDelete.Count; i++)
        {
            Item item = mItemsToDelete[i];
            item.MarkForDeletion();
        }
        mItemsToDelete.Clear();
    }

    /// <summary>
    /// Returns Chouchou's square shifted one step for a swipe or arrow key, or unchanged when there
    /// is no input. The press position is recorded on the press frame, and a held press is compared
    /// against it.
    /// </summary>
    private Vector2 GetInputPosition()
    {
        Vector2 pos = mHero.Pos;

        if (Input.GetMouseButtonDown(0))
        {
            mClickedPos = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            Vector3 diff = Input.mousePosition - mClickedPos;
            // Horizontal wins only when it exceeds the threshold and dominates: a drag of (50, 20)
            // is Right, (10, 40) is Up, and (20, 25) is nothing.
            if ((Mathf.Abs(diff.x) > MIN_SWIPE) && Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
            {
                Vector2 direction = (diff.x > 0 ? Right : Left);
                pos += direction;
            }
            else if (Mathf.Abs(diff.y) > MIN_SWIPE)
            {
                Vector2 direction = (diff.y > 0 ? Up : Down);
                pos += direction;
            }
        }
        else
        {
            pos += GetKeyboardInputDirection();
        }

        return pos;
    }

    /// <summary>
    /// Arrow keys are checked in the order left, right, down, up, so only the first held one
    /// counts.
    /// </summary>
    private Vector2 GetKeyboardInputDirection()
    {
        Vector2 move = Vector2.zero;
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            move = Left;
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            move = Right;
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            move = Down;
        }
        else if (Input.GetKey(KeyCode.UpArrow))
        {
            move = Up;
        }
        else
        {
            return move;
        }

        // QuickMove pushes mLastMoveTime back by MINIMUM_MOVE_TIME on each read, so the interval
        // check in UpdateInput stops holding back key moves.
        if (DebugSettings.Get.QuickMove)
        {
            mLastMoveTime -= MINIMUM_MOVE_TIME;
        }

        return move;
    }

    /// <summary>
    /// Starts at most one action per frame. During a slide the last direction repeats without new
    /// input and without the interval check; otherwise a fresh direction is read, and moves come no
    /// faster than MINIMUM_MOVE_TIME apart.
    /// </summary>
    private void UpdateInput()
    {
        if (mHero.IsMoving)
        {
            return;
        }

        Vector2 moveDirection;

        int height;
        // Input counts only on a mouse press or release frame, while any key is held, or during a
        // slide.
        bool buttonInput = Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.anyKey || mSliding;
        // An attack in progress (mTarget or mAttacking), a pause, a Static Chouchou or a visible
        // message box all block moves.
        if (InputDisabled || !buttonInput || mTarget != null || mAttacking || GamePaused || mHero.Static || MessageBox.Get.IsVisible())
        {
            return;
        }

        if (!mSliding)
        {
            moveDirection = GetMoveDirection();
        }
        else
        {
            moveDirection = mLastMove;
        }
        if (!moveDirection.Equals(new Vector2(0, 0)))
        {
            if (!mSliding && Time.time - mLastMoveTime < MINIMUM_MOVE_TIME)
            {
                return;
            }
            // Any move cancels the selected spell.
            SpellManager.Get.DeselectedSpell();
            if (ExecuteInputAction(moveDirection))
            {
                mLastMoveTime = Time.time;
                mLastMove = moveDirection;
                // A successful step onto frozen ground starts a slide unless Chouchou is
                // attacking, already sliding or in QuickMove.
                if (mBackgroundFrozenByPos.TryGetValue(GetKey(mHero.Pos), out height) && (!mSliding && !mAttacking) 
                    && !DebugSettings.Get.QuickMove)
                {
                    Sound.Get.Play("SFX_SlideOnIce");
                    mSliding = true;
                }
            }
            else
            {
                // A failed step ends any slide and forgets the direction.
                mSliding = false;
                mLastMove = new Vector2(0, 0);
            }
        }
    }

    /// <summary>
    /// Swaps left with right and up with down: 0 and 1 trade places, as do 2 and 3.
    /// </summary>
    private int GetOppositeOrientation(int dir)
    {
        //0:left 1:right 2:up 3:down
        if (dir % 2 == 1)
        {
            return dir - 1;
        }
        return dir + 1;
    }

    /// <summary>
    /// Sets an absolute facing around y because the rotation is reset first; 3 (down) keeps the
    /// identity rotation.
    /// </summary>
    private void UpdateOrientation(Item item, int dir)
    {
        //Reset rotation
        item.transform.localRotation = Quaternion.identity;
        switch (dir)
        {
            case 0: //left
                item.transform.Rotate(new Vector3(0, 90, 0));
                break;
            case 1: //right
                item.transform.Rotate(new Vector3(0, -90, 0));
                break;
            case 2:
                item.transform.Rotate(new Vector3(0, 180, 0));
                break;
            case 3:
                item.transform.Rotate(new Vector3(0, 0, 0));
                break;
        }
    }

    /// <summary>
    /// Applies gravity to one item: it moves one square Down when ground there is at the item's
    /// height and the square is empty. An occupied square below is checked first, recursively, so a
    /// whole column can move down in one pass. Checked stops repeat visits within the frame.
    /// </summary>
    private void CheckItem(Item item)
    {
        if (item.Checked)
        {
            return;
        }

        Vector2 newPos = item.Pos + Down;

        if (item.Static || item.IsMoving || item.Type == ItemType.Hero)
        {
            item.Checked = true;
            return;
        }

        int height;

        // only allow fixed height differences
        if (!mBackgroundItemsByPos.TryGetValue(GetKey(newPos), out height))
        {
            item.Checked = true;
            return;
        }

        // there is something below
        Item newItem;
        if (mItemsByPos.TryGetValue(GetKey(newPos), out newItem))
        {
            CheckItem(newItem);
            // If the item below did not move out, this item stays too.
            if (mItemsByPos.ContainsKey(GetKey(newPos)))
            {
                item.Checked = true;
                return;
            }
        }

        // move down
        item.Checked = true;

        // Ground below at a different height blocks the fall.
        if (height != Mathf.RoundToInt(item.transform.localPosition.y))
        {
            return;
        }

        mItemsByPos.Remove(GetKey(item.Pos));
        mItemsByPos[GetKey(newPos)] = item;
        item.SetPos(newPos);
        // Another pass next frame lets the item keep falling.
        mCheckItems = true;
    }

    /// <summary>
    /// First lets every item fall straight down. Then it tries a diagonal slip for each item that
    /// is not Static, not moving and not Chouchou, and whose square below holds no moving item.
    /// </summary>
    private void CheckForEmptySquares()
    {
        mCheckItems = false;

        for (int j = 0; j < mItems.Count; j++)
        {
            Item item = mItems[j];
            if (!item.Checked)
            {
                CheckItem(mItems[j]);
            }
        }

        for (int j = 0; j < mItems.Count; j++)
        {
            Item item = mItems[j];
            if (item.Static || item.IsMoving)
            {
                continue;
            }

            if (item.Type == ItemType.Hero)
            {
                continue;
            }

            Vector2 pos = item.Pos + Down;
            Item tmp;
            if (mItemsByPos.TryGetValue(GetKey(pos), out tmp) && tmp.IsMoving)
            {
                continue;
            }

            // try left or right
            int dir = UnityEngine.Random.Range(0, 2);
            // Left or right is tried first at random, then the other side.
            Vector2[] directions = new Vector2[2] { Directions[dir], Directions[1 - dir] };
            foreach (Vector2 direction in directions)
            {
                int height;
                // The diagonal square below must be empty, have ground, and be at the item's
                // height.
                if (mItemsByPos.ContainsKey(GetKey(pos + direction)) ||
                    !mBackgroundItemsByPos.TryGetValue(GetKey(pos + direction), out height))
                {
                    continue;
                }

                // only allow fixed height differences
                if (height != Mathf.RoundToInt(item.transform.localPosition.y))
                {
                    continue;
                }

                // check if there is an item on the way
                bool mayMove = true;

                // Scans up the side column from the target square to the first item it meets. If
                // that item is moving it may be about to drop into the target, so the slip is
                // given up.
                Vector2 walkPosition = pos + direction;

                // check for item higher up left or right
                while (mBackgroundItemsByPos.ContainsKey(GetKey(walkPosition)))
                {
                    Item tmp2;
                    if (mItemsByPos.TryGetValue(GetKey(walkPosition), out tmp2))
                    {
                        if (tmp2.IsMoving)
                        {
                            mayMove = false;
                        }
                        break;
                    }
                    walkPosition += Up;
                }

                // pop up left or right
                if (mayMove)
                {
                    mItemsByPos.Remove(GetKey(item.Pos));
                    mItemsByPos[GetKey(pos + direction)] = item;
                    item.SetPos(pos + direction);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Each generator gets ExecuteAction in every frame where Update runs to its end.
    /// </summary>
    private void UpdateGenerators()
    {
        for (int i = 0; i < mGenerators.Length; i++)
        {
            mGenerators[i].ExecuteAction();
        }
    }

    /// <summary>
    /// A shield charge absorbs the whole hit. Otherwise damage is scaled by 100 / (100 +
    /// 2·Defense), so Defense 50 halves it and 20 becomes 10. Returns true only when HP reaches
    /// zero and KillChouchou runs; the hurt sound and defense animation play on every hit that does
    /// not reach zero HP.
    /// </summary>
    private bool ApplyDamageToChouchou(float damage, bool bossAttack = false)
    {
        if (!mHero.DecreaseShield(bossAttack))
        {
            float ReductionDegat = (100.0f / (100.0f + 2.0f * mHero.Defense));
            float damageOnChouchou = damage * ReductionDegat;

            mHero.HP -= damageOnChouchou;
            if (mHero.HP <= 0)
            {
                KillChouchou();
                return true;
            }

            // update hightlights
            if (SpellManager.Get.SelectedSpell != null)
            {
                SpellManager.Get.UpdateSpellHighlights();
            }
        }
        
        if (Ultimate.Get.IsOn)
        {
            Sound.Get.Play("SFX_UC_Hurt");
        }
        else
        {
            Sound.Get.Play("SFX_Chouchou_Hurt");
        }
        mHero.PlayAnim(Anims.Defense);
        // Being hit ends Chouchou's own attack state, which unblocks input.
        mAttacking = false;
        return false;
    }

    /// <summary>
    /// Returns true only when this hit brings a monster not already killed to zero HP; it then dies
    /// and mTarget clears. Otherwise the monster plays its defense animation and, with
    /// shouldAttackBack, counter-attacks when that animation ends.
    /// </summary>
    private bool ApplyDamageToMonster(Item targetItem, float damage, bool shouldAttackBack)
    {
        targetItem.ApplyDamage(damage);
        if (!targetItem.Killed && targetItem.GetHp() <= 0)
        {
            KillMonster(targetItem);
            mTarget = null;
            return true;
        }
        else
        {
            // play defense animation
            targetItem.PlayAnim(Anims.Defense);

            if (shouldAttackBack)
            {
                targetItem.Anim.DefensePlayed += HandleDefensePlayed;
            }

            switch (targetItem.Name)
            {
                case "MononokeFaible":
                case "Mononoke":
                case "MononokeC0":
                case "MononokeC0L2":
                case "MononokeC2":
                    Sound.Get.Play3D("SFX_MononokeBlack_Hurt_3D", targetItem.transform.localPosition);
                    break;
                case "Mononoke2":
                case "YokaiC2":
                    Sound.Get.Play3D("SFX_MononokePink_Hurt_3D", targetItem.transform.localPosition);
                    break;
                case "Rat":
                case "RatFaible":
                    Sound.Get.Play3D("SFX_SmallRat_Hurt_3D", targetItem.transform.localPosition);
                    break;
                case "Ratboss":
                    Sound.Get.Play3D("SFX_BigRat_Hurt_3D", targetItem.transform.localPosition);
                    break;
                case "RabbitSoldier":
                case "RabbitSoldierC2L3":
                case "RabbitArcher":
                    Sound.Get.Play3D("SFX_Rabbit_Hurt", targetItem.transform.localPosition);
                    break;
                default:
                    Debug.LogWarning("No sound for " + targetItem.Name);
                    break;
            }
        }

        return false;
    }



    /// <summary>
    /// Handles the half-attack event of Chouchou's attack, unsubscribing first so it fires once per
    /// attack. Monsters take Chouchou's Attack and counter-attack. For a surviving monster mTarget
    /// stays set, so input remains blocked until HandleAttackPlayed clears it. Hit and IceBlock
    /// targets run their TriggerAction, and anything else only shows a hit effect.
    /// </summary>
    private void HandleChouchouHalfAttackPlayed(object sender, EventArgs e)
    {
        mHero.Anim.HalfAttackPlayed -= HandleChouchouHalfAttackPlayed;

        if (mTarget == null)
        {
            return;
        }

        // apply attack to target
        if (mTarget.Type == ItemType.Monster || mTarget.Type == ItemType.DistanceMonster)
        {
            ApplyDamage(mTarget, mHero.Attack, true);
        }
        else if (mTarget.Type == ItemType.Hit || mTarget.Type == ItemType.IceBlock)
        {
            // show FX and execute action
            if (mTarget.Type == ItemType.IceBlock)
            {
                OnChouchouAttackIceBlock(mTarget);
            }

            // Handlers run by OnChouchouAttackIceBlock can change mTarget, hence the second check.
            if (mTarget != null)
            {
                TriggerAction trigger = mTarget.GetComponent<TriggerAction>();
                if (trigger)
                {
                    trigger.ExecuteAction();

                    FxManager.Get.Play(FX.Hit, mTarget.transform.localPosition);
                }
            }

            mTarget = null;
        }
        else
        {
            FxManager.Get.Play(FX.Hit, mTarget.transform.localPosition);
            mTarget = null;
        }
        
    }

    /// <summary>
    /// Handles the end of Chouchou's attack: clears mAttacking and, if the animator is disabled,
    /// clears mTarget too.
    /// </summary>
    private void HandleChouchouAttackPlayed(object sender, EventArgs e)
    {
        if(!mHero.Anim.enabled)
        {
            mTarget = null;
        }
        mHero.Anim.AttackPlayed -= HandleChouchouAttackPlayed;
        mAttacking = false;
    }

    /// <summary>
    /// Handles the end of a hit monster's defense animation when counter-attack is enabled: the
    /// monster answers with its own attack. The Anim sits on a child of the monster, so the Item is
    /// read from its parent.
    /// </summary>
    private void HandleDefensePlayed(object sender, EventArgs e)
    {
        Anim anim = sender as Anim;
        anim.DefensePlayed -= HandleDefensePlayed;

        // play attack
        anim.Play(Anims.Attack);
        anim.HalfAttackPlayed += HandleAttackPlayed;

        Item item = anim.transform.parent.GetComponent<Item>();
        switch (item.Name)
        {
            case "MononokeFaible":
            case "Mononoke":
            case "MononokeC0":
            case "MononokeC0L2":
            case "MononokeC2":
                Sound.Get.Play("SFX_MononokeBlack_Attack");
                break;
            case "Mononoke2":
            case "YokaiC2":
                Sound.Get.Play("SFX_MononokePink_Attack");
                break;
            case "Rat":
            case "RatFaible":
                Sound.Get.Play("SFX_SmallRat_Attack");
                break;
            case "Ratboss":
                Sound.Get.Play("SFX_BigRat_Attack");
                break;
            case "RabbitSoldier":
            case "RabbitSoldierC2L3":
            case "RabbitArcher":
                Sound.Get.Play("SFX_Rabbit_Hit");
                break;
            default:
                Debug.LogWarning("No sound for " + item.Name);
                break;
        }
    }

    /// <summary>
    /// At the half point of a counter-attack, Chouchou takes the monster's attack, ChouchouAttacked
    /// handlers run, and mTarget clears, ending the block on input.
    /// </summary>
    public void HandleAttackPlayed(object sender, EventArgs e)
    {
        Anim anim = sender as Anim;
        anim.HalfAttackPlayed -= HandleAttackPlayed;

        // apply damage
        Item monster = anim.transform.parent.GetComponent<Item>();
        ApplyDamage(mHero, monster.GetAttack());

       OnChouchouAttacked(monster);

        mTarget = null;
    }

    /// <summary>
    /// Plays a death sound chosen by name, grants XP and checks for a level-up, kills the item, and
    /// raises the specific-monster counters, KillCount and NoKillCount.
    /// </summary>
    private void KillMonster(Item targetItem)
    {
        switch (targetItem.Name)
        {
            case "MononokeFaible":
            case "Mononoke":
            case "MononokeC0":
            case "MononokeC0L2":
            case "MononokeC2":
                Sound.Get.Play3D("SFX_MononokeBlack_Death_3D", targetItem.transform.localPosition);
                break;
            case "Mononoke2":
            case "YokaiC2":
                Sound.Get.Play3D("SFX_MononokePink_Death_3D", targetItem.transform.localPosition);
                break;
            case "Rat":
            case "RatFaible":
                Sound.Get.Play3D("SFX_SmallRat_Death_3D", targetItem.transform.localPosition);
                break;
            case "Ratboss":
                Sound.Get.Play3D("SFX_BigRat_Death_3D", targetItem.transform.localPosition);
                break;
            case "RabbitSoldier":
            case "RabbitSoldierC2L3":
            case "RabbitArcher":
                Sound.Get.Play3D("SFX_Rabbit_Death", targetItem.transform.localPosition);
                break;
            default:
                Debug.LogWarning("No sound for " + targetItem.Name);
                break;
        }

        // give xp on monster death
        int xp = targetItem.GetXP();
        GiveXP(xp);
        LevelUp.Get.CheckForLevelUp(LevelUp.LevelUpType.Fx);

        targetItem.PlayAnim(Anims.Death);
        targetItem.Kill();

        for (int i = 0; i < KilledASpecificMonster.Count; i++)
        {
            if (targetItem.Name == KilledASpecificMonster[i].Name)
            {
                KilledASpecificMonster[i].Count++;
            }
        }

        KillCount++;
        NoKillCount++;
    }

    /// <summary>
    /// During Ultimate, a fatal hit only ends Ultimate unless force is set. Otherwise HP is set to
    /// zero, the death animation plays and the end screen shows.
    /// </summary>
    public void KillChouchou(bool force = false)
    {
        if (!force && Ultimate.Get.IsOn)
        {
            mAttacking = false;
            Ultimate.Get.GoBackToNormal();
        }
        else
        {
            mHero.HP = 0;
            Sound.Get.Play("SFX_Chouchou_Death");

            mHero.PlayAnim(Anims.Death);

            EndLevel.Get.Show();
        }
    }

    /// <summary>
    /// Copies saved completion flags onto Objectives by index, stopping at the shorter of the two
    /// lists.
    /// </summary>
    private void LoadProgress()
    {
        ChouchouData.LevelProgress p = ChouchouData.Get.FindLevelProgress(Global.Get.CurrentLevel.Number);
        if (p == null)
        {
            return;
        }

        for (int i = 0; i < p.CompletedObjectives.Count; i++)
        {
            if (i >= Objectives.Count)
            {
                break;
            }
            Objectives[i].AlreadyCompleted = p.CompletedObjectives[i];
        }
    }

    /// <summary>
    /// A legendary sword or shield hooks its handler to one of the game events; other items add
    /// nothing.
    /// </summary>
    private void SetLegendaryEffect(GameObject item)
    {

        if (item == null)
        {
            return;
        }

        LegendaryWeapon lw = item.GetComponent<LegendaryWeapon>();
        if (lw== null)
        {
            return;
        }

        switch (lw.Type)
        {

            case LegendaryType.KB_Sword:
            case LegendaryType.KB_Shield:
                // add gold when bonus are collected
                CoinCombo += lw.IncreaseGold;
                break;
            case LegendaryType.SL_Shield:
                ChouchouAttacked += lw.FreezeOnHit;
                break;
            case LegendaryType.SL_Sword:
                ChouchouAttackIceBlock += lw.AttackIceBlock;
                break;
            default:
                break;
        }
    }

    private void OnCoinCombo()
    {
        if (CoinCombo != null)
        {
            CoinCombo(this, EventArgs.Empty);
        }
    }

    private void OnChouchouAttackIceBlock(Item target)
    {
        if (ChouchouAttackIceBlock != null)
        {
            ChouchouAttackIceBlock(this, new ItemEventArgs(target));
        }
    }

    private void OnChouchouAttacked(Item attacker)
    {
        if (ChouchouAttacked!= null)
        {
            ChouchouAttacked(this, new ItemEventArgs(attacker));
        }
    }

    /// <summary>
    /// Camera modes read by UpdateCamPos.
    /// </summary>
    public enum CameraBehaviour { None, FollowChouchou, MoveToTarget, FollowTarget, Back }
}
