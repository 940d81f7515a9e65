/*
 * Launches a boss projectile that flies to a grid target, hits items on a pattern of tiles there
 * and may leave shards behind. Configure builds the impact and ice patterns as offsets and hides
 * the object. Activate then adds the target to those offsets, puts red pulsing warnings on the
 * impact tiles and starts an iTween move that calls OnHit by name when it ends. OnHit damages or
 * freezes the items on the tiles. If nothing was damaged, a coroutine sets the impact tiles'
 * background entries to 10 for 1.5 seconds, resets them to 0 and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileShaoLu : MonoBehaviour
{
    public float Delay;
    public iTween.EaseType EaseType;

    public int Damage;

    public float TimerIce;

    /// <summary>
    /// These hold offsets after Configure and absolute positions after Activate; x and z form the
    /// grid key, and y is ignored.
    /// </summary>
    private Vector3[] mImpact;
    private Vector3[] mImpactIce;
    private Vector3[] mPath;
    private Vector3 mTarget;
    /// <summary>
    /// Set in Configure; it picks the ice pattern and the shard sounds.
    /// </summary>
    private ShaoLu.BossFightState mState;

    /// <summary>
    /// Warning FX created by HighlightTiles; DestroyHighlight only deactivates them.
    /// </summary>
    private List<GameObject> mHighlightTiles = new List<GameObject>();

    private void OnDestroy()
    {
        // Clears the warnings if the object is destroyed before OnHit runs.
        DestroyHighlight();
    }

    public void Configure(PatternGeneration.Type impact, ShaoLu.BossFightState state)
    {
        mState = state;
        // Stays hidden until Activate shows it at launch.
        this.gameObject.SetActive(false);

        GenerateImpactZone(impact, state);
        ShaoLu.Get.MovingState = ShaoLu.State.Flying;
    }

    public void Activate(Vector3 target)
    {
        // Rounding x and z snaps the target to a tile, e.g. (2.6, 0, -1.4) becomes (3, 0, -1), so
        // the pattern offsets land on whole grid positions.
        target.x = Mathf.RoundToInt(target.x);
        target.z = Mathf.RoundToInt(target.z);
        mTarget = target;

        // Offsets are shifted in place, so each Configure supports one Activate; calling it again
        // would shift the patterns a second time.
        for (int i = 0; i < mImpact.Length; i++)
        {
            mImpact[i] += target;
        }
        for (int i = 0; i < mImpactIce.Length; i++)
        {
            mImpactIce[i] += target;
        }

        mPath = new Vector3[2];
        mPath[0] = this.transform.position;
        // Only the path end is raised one unit; mTarget keeps the original y.
        target.y += 1.0f;
        mPath[1] = target;

        HighlightTiles();

        this.gameObject.SetActive(true);
        // Turns the projectile to face the target, then tilts it 90 degrees about its local x
        // axis.
        this.transform.LookAt(target);
        this.transform.Rotate(new Vector3(90.0f, 0.0f, 0.0f));

        Hashtable hashTable = new Hashtable();
        hashTable.Add("path", mPath);
        hashTable.Add("time", Delay);
        hashTable.Add("easetype", EaseType);
        // iTween calls OnHit by name when the move completes.
        hashTable.Add("oncomplete", "OnHit");
        iTween.MoveTo(gameObject, hashTable);
    }

    private void OnHit()
    {
        Vector2 pos;
        Item item;
        bool damaged = false;

        DestroyHighlight();

        for (int i = 0; i < mImpact.Length; i++)
        {
            pos.x = mImpact[i].x;
            pos.y = mImpact[i].z;
            if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item))
            {
                // Only Normal items that have finished moving (TargetPos equals Pos) take damage,
                // and the boss laughs once per item hit.
                if (item.Type == ItemType.Normal && item.TargetPos == item.Pos)
                {
                    Game.Get.ApplyBossDamage(item, Damage);
                    ShaoLu.Get.Laugh();
                    damaged = true;
                }
            }
        }

        for (int i = 0; i < mImpactIce.Length; i++)
        {
            pos.x = mImpactIce[i].x;
            pos.y = mImpactIce[i].z;
            if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item))
            {
                // Settled Normal items are frozen for TimerIce, while Bonus items are iced with a
                // timer of 0.
                if (item.Type == ItemType.Normal && item.TargetPos == item.Pos)
                {
                    ShaoLu.Get.IceItem(item, TimerIce);
                }
                else if (item.Type == ItemType.Bonus)
                {
                    ShaoLu.Get.IceItem(item, 0);
                }
            }
        }

        ShaoLu.Get.PlayAttackFx(mTarget);

        switch (mState)
        {
            case ShaoLu.BossFightState.PhaseOne:
                Sound.Get.Play3D("SFX_ShaoLuShard1", this.transform.position);
                break;
            case ShaoLu.BossFightState.PhaseTwo:
                Sound.Get.Play3D("SFX_ShaoLuShard2", this.transform.position);
                break;
            case ShaoLu.BossFightState.PhaseThree:
                Sound.Get.Play3D("SFX_ShaoLuShard3", this.transform.position);
                break;
            default:
                break;
        }

        // Hides the projectile's first child.
        this.transform.GetChild(0).gameObject.SetActive(false);

        // A hit on any item removes the projectile at once, with no shards left on the tiles.
        if (damaged)
        {
            Destroy(this.gameObject);
            return;
        }

        StartCoroutine(BlockMovementOnCrystalShards());
    }

    private void GenerateImpactZone(PatternGeneration.Type impact, ShaoLu.BossFightState state)
    {
        // In phase one the ice covers the impact tiles, and phases two and three use Star_5; for
        // any other state mImpactIce keeps its previous value.
        mImpact = PatternGeneration.GetPattern(impact);

        switch (state)
        {
            case ShaoLu.BossFightState.PhaseOne:
                mImpactIce = PatternGeneration.GetPattern(impact);
                break;
            case ShaoLu.BossFightState.PhaseTwo:
            case ShaoLu.BossFightState.PhaseThree:
                mImpactIce = PatternGeneration.GetPattern(PatternGeneration.Type.Star_5);
                break;
            default:
                break;
        }
    }

    private IEnumerator BlockMovementOnCrystalShards()
    {
        Vector2 pos;

        for (int i = 0; i < mImpact.Length; i++)
        {
            pos.x = mImpact[i].x;
            pos.y = mImpact[i].z;
            int key = Game.GetKey(pos);
            // Only keys already present are changed; each one holds 10 during the wait and is then
            // set to 0.
            if (Game.Get.BackgroundItemsByPos.ContainsKey(key))
            {
                Game.Get.BackgroundItemsByPos[key] = 10;
            }
        }

        yield return new WaitForSeconds(1.5f);

        switch (mState)
        {
            case ShaoLu.BossFightState.PhaseOne:
                Sound.Get.Play3D("SFX_ShaoLuShard1_off", transform.position);
                break;
            case ShaoLu.BossFightState.PhaseTwo:
                Sound.Get.Play3D("SFX_ShaoLuShard2_off", transform.position);
                break;
            case ShaoLu.BossFightState.PhaseThree:
                Sound.Get.Play3D("SFX_ShaoLuShard3_off", transform.position);
                break;
            default:
                break;
        }

        for (int i = 0; i < mImpact.Length; i++)
        {
            pos.x = mImpact[i].x;
            pos.y = mImpact[i].z;
            int key = Game.GetKey(pos);
            if (Game.Get.BackgroundItemsByPos.ContainsKey(key))
            {
                Game.Get.BackgroundItemsByPos[key] = 0;
            }
        }

        Destroy(gameObject);
    }

    private void HighlightTiles()
    {
        Vector2 pos;
        Item item;

        for (int i = 0; i < mImpact.Length; i++)
        {
            pos.x = mImpact[i].x;
            pos.y = mImpact[i].z;
            if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item))
            {
                // A stored null item gets no highlight.
                if (item != null)
                {
                    // Rounding each axis aligns the warning to the item's tile before the shared
                    // highlight offset is added.
                    Vector3 offset = item.transform.localPosition;
                    offset.x = Mathf.Round(offset.x);
                    offset.y = Mathf.Round(offset.y);
                    offset.z = Mathf.Round(offset.z);
                    var fx = FxManager.Get.Play(FX.WarningHighlight, offset + FxManager.OFFSET_HIGHLIGHT_TILES);
                    mHighlightTiles.Add(fx);

                    HighlightTile highlightTile = fx.GetComponent<HighlightTile>();
                    highlightTile.Pulse = true;
                    highlightTile.SetColourWithAlpha(new Color(1, 0.0f, 0.0f, 0.5f));
                }
            }
        }
    }

    private void DestroyHighlight()
    {
        foreach (var item in mHighlightTiles)
        {
            // Unity's implicit bool skips FX objects that have already been destroyed.
            if (item)
            {
                item.SetActive(false);
            }
        }
        mHighlightTiles.Clear();
    }
}
