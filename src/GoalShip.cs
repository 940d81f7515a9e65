/*
 * Level exit that ends in a balloon ride. When the player character stops inside the trigger with
 * any objective complete, it marks content complete, grants SPELL_FIREBOLT and disables input. It
 * then plays a camera animation, followed by a ship animation with the character parented to the
 * ship, and then shows the end-level screen. Each stage is chained with Invoke after the previous
 * clip's length, and SkipCutScene cancels those pending calls and jumps to the end. Without a
 * completed objective a message is shown instead.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
public class GoalShip : MonoBehaviour
{
    public Animation CameraAnimation;
    public Animation ShipAnimation;
    public Transform ShipPosition;
    public GameObject SkipButton;
    
    private bool mTriggered = false;

    void Awake()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        if (renderer != null)
            Destroy(renderer);

        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter != null)
            Destroy(filter);

        if (GetComponents<GoalShip>().Length > 1)
        {
            Debug.LogError("Multiple Goal component on gameobject " + name +
                                       " at pos " + transform.localPosition);
            Destroy(this);
        }
    }

    void Start()
    {
        if (CameraAnimation == null)
        {
            Debug.LogWarning("Camera animation not set", this);
        }

        if (ShipAnimation == null)
        {
            Debug.LogWarning("Ship animation not set", this);
        }
    }

    void OnTriggerStay(Collider other)
    {
        // Only a stationary player character inside the volume starts the ending.
        if (!mTriggered && !Game.Get.Chouchou.IsMoving)
        {
            Trigger();
			this.enabled = false;
        }
    }

    void OnTriggerExit()
    {
        // Leaving the trigger rearms it after a not-completed message.
        mTriggered = false;
    }

    public void SkipCutScene()
    {
        // Cancels any pending ShipMovement or ShowEndLevel call, so EndLevel is not shown again by
        // a later stage.
        CancelInvoke();
        if (SkipButton)
        {
            SkipButton.SetActive(false);
        }
        EndLevel.Get.Show();
    }

    private void Trigger()
    {
        mTriggered = true;

        bool someObjectiveCompleted = false;
        foreach (Objective objective in Game.Get.Objectives)
        {
            if (objective.IsCompleted())
            {
                someObjectiveCompleted = true;
                break;
            }
        }

        if (someObjectiveCompleted)
        {
            // Rewards are applied before the animation, so skipping the cutscene still keeps them.
            Global.Get.ContentComplete = true;
            ChouchouData.Get.GiveItem("SPELL_FIREBOLT");
            foreach (Transform child in this.transform)
            {
                child.gameObject.SetActive(false);
            }

            if (SkipButton)
            {
                SkipButton.SetActive(true);
            }
            Game.Get.InputDisabled = true;
            StartCoroutine(BalloonAnim());
        }
        else
        {
            GameUI.Get.ShowSpells(false);
            MessageBox.Get.Close += new MessageBox.EventHandler(HandleClose);
            MessageBox.Get.Show("OBJECTIVE_NOT_COMPLETED", MessageBox.Icon.PaoPao, true);
        }
    }

    IEnumerator BalloonAnim()
    {
        Game.Get.TakeScreenshot();

        yield return null;

        if (CameraAnimation != null)
        {
            GameUI.Get.Show(false);
            Sound.Get.Play("SFX_Event_Montgolfiere");
            // Uses a Camera on this same object for the balloon shot.
            this.GetComponent<Camera>().enabled = true;
            CameraAnimation.Play();

            // The ship stage starts once the camera clip has played through.
            Invoke("ShipMovement", CameraAnimation.clip.length);
        }
        else
        {
            Debug.LogWarning("Camera animation not set");
            EndLevel.Get.Show();
        }

    }

    private void HandleClose(object sender, System.EventArgs e)
    {
        MessageBox.Get.Close -= new MessageBox.EventHandler(HandleClose);
        GameUI.Get.ShowSpells(!Ultimate.Get.IsOn);
    }

    void ShowEndLevel()
    {
        if (SkipButton)
        {
            SkipButton.SetActive(false);
        }
        EndLevel.Get.Show();
    }

    void ShipMovement()
    {
        if (ShipAnimation != null)
        {
            Game.Get.Chouchou.transform.position = ShipPosition.position;
            Game.Get.Chouchou.transform.rotation = ShipPosition.rotation;
            // Parenting makes the character move along with the ship animation.
            Game.Get.Chouchou.transform.parent = ShipPosition;

            ShipAnimation.Play();

            // EndLevel waits for the ship clip, and ShowEndLevel also hides the skip button.
            Invoke("ShowEndLevel", ShipAnimation.clip.length);
        }
        else
        {
            Debug.LogWarning("Ship animation not set");
            EndLevel.Get.Show();
        }
    }
}
