/*
 * Freezes an Item inside a child object named "IceBlock" and thaws it when the trigger chain
 * reaches it. Init hides the item's real type behind ItemType.IceBlock, marks the item Static and
 * stops its animation. ExecuteAction restores all of that, breaks the ice and checks for combos.
 * It then passes control to the next action and removes this component.
 */
using UnityEngine;

public class IceBlock : TriggerAction
{
    static string ICEBLOCK = "IceBlock";
    private Item mItem = null;
    private GameObject mIceBlock = null;
    private Anim mAnimation = null;
    /// <summary>
    /// When true, breaking the ice does not count toward Game.DefrostedItemCount.
    /// </summary>
    private bool mWillMelt = false;

    /// <summary>
    /// The item's real type, saved by Init so that ExecuteAction can put it back.
    /// </summary>
    public ItemType ItemType
    {
        get;
        private set;
    }

    private void OnDisable()
    {
        Destroy(mIceBlock);
        Destroy(this);
    }

    /// <summary>
    /// Only the first child named "IceBlock" is used. With show false, its mesh and render
    /// components are removed, so the block stays in place but draws nothing.
    /// </summary>
    public void Init(bool willMelt = false, bool show = true)
    {
        mWillMelt = willMelt;

        foreach(Transform child in transform)
        {
            if (child.name == ICEBLOCK)
            {
                mIceBlock = child.gameObject;
                mItem = GetComponent<Item>();
                mItem.Static = true;
                this.ItemType = mItem.Type;
                mItem.Type = ItemType.IceBlock;

                mAnimation = mItem.GetComponentInChildren<Anim>();
                if (mAnimation)
                {
                    mAnimation.enabled = false;
                    if (mAnimation.Animator)
                    {
                        mAnimation.Animator.enabled = false;
                        mAnimation.CancelAttack();
                    }
                }

                if (!show)
                {
                    Destroy(mIceBlock.GetComponent<RenderQueue>());
                    Destroy(mIceBlock.GetComponent<MeshFilter>());
                    Destroy(mIceBlock.GetComponent<MeshRenderer>());
                }
                return;
            }
        }
        // When no ice child is found, the component removes itself and leaves the item untouched.
        Debug.LogWarning("No gameobject IceBlock on " + name, this);
        Destroy(this);
    }

    /// <summary>
    /// Runs once; Triggered blocks any later call.
    /// </summary>
    public override void ExecuteAction()
    {
        if (Triggered)
        {
            return;
        }
        Sound.Get.Play3D("SFX_Spell_FrostEnemy_Off", transform.localPosition);
        Triggered = true;

        // Removes every "Iced" from the item name, so "IcedX" becomes "X".
        mItem.Name = mItem.Name.Replace("Iced", string.Empty);
        mItem.Type = ItemType;
        mItem.Static = false;

        if (mAnimation)
        {
            mAnimation.enabled = true;
            if (mAnimation.Animator)
            {
                mAnimation.Animator.enabled = true;
            }
        }
        DestroyIceBlock();
        // Items whose saved type is NONE skip the combo check.
        if(ItemType != ItemType.NONE)
        {
            mItem.CheckForCombosAround();
        }
        ExecuteNextAction();
        Destroy(this);
    }

    private void DestroyIceBlock()
    {
        Sound.Get.Play3D("SFX_Ice_Break", transform.localPosition);
        FxManager.Get.Play(FX.Ice, transform.position);
        if (!mWillMelt)
        {
            Game.Get.DefrostedItemCount += 1;
        }
        Destroy(mIceBlock);
        // A TriggerTimer on the same object is removed too, so it cannot fire after the ice is
        // gone.
        TriggerTimer timer = GetComponent<TriggerTimer>();
        if (timer != null)
        {
            Destroy(timer);
        }
    }
}
