/*
 * A falling rocket that warns, lands and damages tiles in a pattern. Configure hides it and loads
 * a pattern of tile offsets. Activate shifts those offsets to the target, places the rocket Height
 * above it, highlights the affected tiles, and moves it down over Delay seconds with iTween, which
 * calls OnHit at the end. OnHit explodes barrels and damages Chouchou on impacted tiles, then
 * destroys the rocket, whose OnDestroy clears the highlights.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RocketDown : MonoBehaviour
{
    // --- Attributes --- //
    public float Height;
    public float Delay;
    public iTween.EaseType EaseType;
    /// <summary>
    /// Passed to ApplyBossDamage for each impacted tile holding Chouchou.
    /// </summary>
    public int Damage; // degats infligés
    
    private Vector3[] mImpact;
    private Vector3[] mPath;
    private List<GameObject> mHighlightTiles = new List<GameObject>();

    ///////////////////////////////////////////////////////////////

    // --- MonoBehaviour methods --- //
    private void OnDestroy()
    {
        DestroyHighlight();
    }

    ///////////////////////////////////////////////////////////////

    // --- Methods --- //
    public void Configure(PatternGeneration.Type impact)
    {
        gameObject.SetActive(false);
        
        GenerateImpactZone(impact);
    }

    //--------------------------------------------------------------

    public void Activate(Vector3 target)
    {
        Vector3 start = target;
        start.y += Height;
        transform.position = start;

        // on stock toutes les cases d'impact (minus destroyed), avec une source au centre
        for (int i = 0; i < mImpact.Length; i++)
            mImpact[i] += target;

        // déplacement iTween
        mPath = new Vector3[2];
        mPath[0] = transform.position;
        // The path ends one unit above the target tile, and that same point is used for the impact
        // sound.
        target.y += 1 ;
        mPath[1] = target;
        HighlightTiles();

        gameObject.SetActive(true);

        Hashtable ht = new Hashtable();
        ht.Add("path", mPath);
        ht.Add("time", Delay);
        ht.Add("easetype", EaseType);
        // iTween calls OnHit by name on this object when the move completes, so the private method
        // must keep that name.
        ht.Add("oncomplete", "OnHit");
        iTween.MoveTo(gameObject, ht);

        Sound.Get.Play("SFX_KingBling_WarningHit");
    }

    //--------------------------------------------------------------

    private void OnHit()
    {
        bool chouchouHit = false;
        Vector2 pos;
        Item item;

        Sound.Get.Play3D("SFX_KingBling_RocketHit", mPath[1]);

        // Gestion des degats

        foreach (Vector3 v in mImpact)
        {
            pos.x = v.x;
            pos.y = v.z;

            // Tiles are looked up by their x and z; tiles with no item are ignored.
            if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item))
            {
                switch (item.Type)
                {
                    case ItemType.Explosive: 
                        Game.Get.ExplodeBarrel(item);
                        break;

                    case ItemType.Chouchou:
                        chouchouHit = true;
                        KingBling.Get.Laugh();
                        Game.Get.ApplyBossDamage(item, Damage);
                        break;

                    default: break;
                }
            }
        }
        
        // si personnage touché, on sait qu'il s'est moqué de ChouChou
        if (!chouchouHit)
            Sound.Get.Play("SFX_KingBling_Angry_3D");

        // Fx explosion
        FxManager.Get.Play(FX.RockExplosion, transform.position);

        //on detruit
        Destroy(gameObject);
    }

    //--------------------------------------------------------------

    private void GenerateImpactZone(PatternGeneration.Type impact)
    {
        // en fonction du type de pattern
        mImpact = PatternGeneration.GetPattern(impact);
    }

    //--------------------------------------------------------------

    private void HighlightTiles()
    {
        Vector2 pos;
        Item item;
        Vector3 p;

        foreach (Vector3 v in mImpact)
        {
            pos.x = v.x;
            pos.y = v.z;

            if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item) && item != null)
            {
                // Rounding snaps the highlight to whole units of the item's local position.
                p = item.transform.localPosition;
                p.x = Mathf.Round(p.x);
                p.y = Mathf.Round(p.y);
                p.z = Mathf.Round(p.z);

                // Kept in mHighlightTiles so DestroyHighlight can hide them when the rocket is
                // destroyed.
                GameObject obj = FxManager.Get.Play(FX.WarningHighlight, p + FxManager.OFFSET_HIGHLIGHT_TILES);
                mHighlightTiles.Add(obj);
                HighlightTile highlightTile = obj.GetComponent<HighlightTile>();
                highlightTile.Pulse = true;
                highlightTile.SetColourWithAlpha(new Color(1, 0, 0, 0.5f));
            }
        }
    }

    //--------------------------------------------------------------

    private void  DestroyHighlight()
    {
        foreach (GameObject o in mHighlightTiles)
        {
            o.SetActive(false);
        }

        mHighlightTiles.Clear();
    }

    
}
