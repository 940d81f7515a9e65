/*
 * Drives a crystal effect built from this object's children. Each child is a crystal whose first
 * child holds the animated shard and whose second child is shown only until the idle phase. On
 * every enable it resets all crystals to their recorded positions and reveals them one by one, 0.2
 * s apart. Once the CrystalFxBirth clip length has passed, it switches each crystal to the idle
 * animation, also staggered. The first SpellCast after Start shows the shards and stops their
 * animation at full scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShaoLuSpell : MonoBehaviour
{
    private List<Transform> mCrystals;
    private Animation mAnimation;
    private readonly List<Vector3> mOriginalPositions = new List<Vector3>();

    void Awake()
    {
        mCrystals = new List<Transform>();
        foreach (Transform t in transform)
        {
            mCrystals.Add(t);
            mOriginalPositions.Add(t.transform.localPosition);
        }

        // One clip length, taken from the first crystal's animated child, times the idle switch
        // for every crystal.
        if(mCrystals.Count>0)
            mAnimation = mCrystals[0].GetChild(0).GetComponent<Animation>();
    }

    // Use this for initialization
    void Start()
    {
        // Unity calls Start once per component, so after the handler removes itself no later
        // enable subscribes it again.
        SpellManager.Get.SpellCast += HandleSpellCast;
    }

    void OnDestroy()
    {
        SpellManager.Get.SpellCast -= HandleSpellCast;
    }

    private void HandleSpellCast(System.Object sender, MessageEventArgs e)
    {
        // Quit fx on the first spell...
        SpellManager.Get.SpellCast-= HandleSpellCast;

        for (int i = 0; i < mCrystals.Count; i++)
        {
            Transform crystal = mCrystals[i];
            // The body uses t only to activate it; the rest targets the same child on each pass,
            // so it repeats once per shard.
            foreach (Transform t in crystal.transform.GetChild(0))
            {
                t.gameObject.SetActive(true);
                
                Transform child = crystal.GetChild(0);

                Animation a = child.GetComponent<Animation>();
                a.Stop();
                child.localScale = Vector3.one;
            }
        }
    }

    void OnEnable()
    {
        // On the first activation OnEnable runs before Start but after Awake has filled the lists
        // that Reset reads.
        Reset();

        StartCoroutine(CreateCrystal());
        StartCoroutine(EnableIdleCrystal());
    }

    public void Reset()
    {
        for (int i = 0; i < mCrystals.Count; i++)
        {
            ResetCrystal(mCrystals[i],mOriginalPositions[i]);
        }
    }

    private void ResetCrystal(Transform crystal, Vector3 position)
    {
        // Each crystal is hidden, its animated child shown with that child's own first child
        // hidden, and its second child shown, ready for CreateCrystal to reveal it.
        crystal.localPosition = position;

        crystal.gameObject.SetActive(false);
        crystal.GetChild(0).gameObject.SetActive(true);
        crystal.GetChild(0).GetChild(0).gameObject.SetActive(false);
        crystal.GetChild(1).gameObject.SetActive(true);
    }

    IEnumerator CreateCrystal()
    {
        for (int i = 0; i < mCrystals.Count; i++)
        {
            Transform crystal = mCrystals[i];
            crystal.gameObject.SetActive(true);

            Sound.Get.Play3D("SFX_Spell_Shards_Chouchou_Start", crystal.transform.position);
            // With four crystals, the last appears 0.6 s after the first.
            yield return new WaitForSeconds(0.2f);
        }
    }

    IEnumerator EnableIdleCrystal()
    {
        yield return new WaitForSeconds(mAnimation["CrystalFxBirth"].length);

        for (int i = 0; i < mCrystals.Count; i++)
        {
            Transform crystal = mCrystals[i];

            foreach (Transform t in crystal.transform.GetChild(0))
            {
                t.gameObject.SetActive(true);

                // Enable one animation only
                Animation a = crystal.GetChild(0).GetComponent<Animation>();
                // While SpellManager reports a cast in progress, the idle clip is not started.
                if (!SpellManager.Get.Casting)
                {
                    a.Play("CrystalFxIdle");
                }
                crystal.GetChild(1).gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(0.2f);
        }
    }
}
