/*
 * Level exit. When the player character stands still inside the box trigger, it checks the
 * objectives. If any objective is complete, input is disabled, the goal's children are hidden, a
 * screenshot is taken and the door opens. The end-level screen follows once the door clip has
 * played, while objective icons are reviewed alongside. Otherwise a message says the objectives
 * are not completed, and leaving the trigger rearms it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(BoxCollider))]
public class Goal : MonoBehaviour
{
    /// <summary>
    /// Seconds waited after each reviewed objective in CheckProgress.
    /// </summary>
    const float SUCCESS_TIME = 1.0f;
    public Animation DoorAnimation;

    private bool mTriggered = false;

    void Awake()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        if (renderer != null)
            Destroy(renderer);

        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter != null)
            Destroy(filter);

        if (GetComponents<Goal>().Length > 1)
        {
            Debug.LogError("Multiple Goal component on gameobject " + name +
                                       " at pos " + transform.localPosition);
            Destroy(this);
        }
    }

    void Start()
    {
        if (DoorAnimation == null)
        {
            Debug.LogWarning("Door animation not set", this.transform);
        }
    }

    void OnTriggerStay(Collider other)
    {
        // The player character must have stopped, so walking through the goal does not end the
        // level.
        if (!mTriggered && !Game.Get.Chouchou.IsMoving)
        {
            Trigger();
            this.enabled = false;
        }
    }

    void OnTriggerExit()
    {
        mTriggered = false;
    }

    private void Trigger()
    {
        mTriggered = true;

        // One completed objective is enough to finish the level.
        bool someObjectiveCompleted = Game.Get.Objectives.Where(objective => objective.IsCompleted()).Any();

        if (someObjectiveCompleted)
        {
            CameraShake3D.Get.shakeTime = 0f;
            Game.Get.InputDisabled = true;
            StartCoroutine(FinishLevel());
        }
        else
        {
            GameUI.Get.ShowSpells(false);
            MessageBox.Get.Close += new MessageBox.EventHandler(HandleClose);
            MessageBox.Get.Show("OBJECTIVE_NOT_COMPLETED", MessageBox.Icon.PaoPao, true);
        }
    }

    IEnumerator FinishLevel()
    {
        foreach (Transform child in this.transform)
        {
            child.gameObject.SetActive(false);
        }

        Game.Get.TakeScreenshot();

        // Waits one frame after the screenshot request before starting the door.
        yield return null;

        if (DoorAnimation != null)
        {
            Sound.Get.Play3D("SFX_DoorOpening_3D", this.transform.localPosition);            
            DoorAnimation["OpenGate"].normalizedTime = 0f;
            DoorAnimation["OpenGate"].speed = 1f;
            DoorAnimation.Play();

            var rays = DoorAnimation.transform.Find("Rays_door");
            if (rays != null)
            {                                
                rays.gameObject.SetActive(true);
            }

            // The end-level screen is delayed by the full length of the OpenGate clip.
            Invoke("ShowEndLevel", DoorAnimation["OpenGate"].length);            
        }
        else
        {
            Debug.LogWarning("Door animation not set");
            EndLevel.Get.Show();
        }

        // The door and end screen run on their own timers while this coroutine goes on to review
        // objectives.
        yield return StartCoroutine(CheckProgress());
    }

    IEnumerator CheckProgress()
    {
        var icons = FindObjectsOfType<InGameObjective>();
        // Only these four objective types get a completion popup here.
        var objectives = Game.Get.Objectives.Where(objective => objective.Type == Objective.ObjectiveType.LimitedMoves ||
            objective.Type == Objective.ObjectiveType.NotInUse ||
            objective.Type == Objective.ObjectiveType.NoKill ||
            objective.Type == Objective.ObjectiveType.NoTrap).ToArray();

        for (int i = 0; i < icons.Length; i++)
        {
            icons[i].ReviewState();
        }

        foreach (var objective in objectives)
        {
            if (objective.IsCompleted() && !objective.AlreadyCompleted)
            {
                ObjectiveComplete.Get.Show(objective.GetSpriteName());
            }

            // The wait happens for every listed objective, whether its popup is shown or not, so
            // three such objectives take three seconds.
            yield return new WaitForSeconds(SUCCESS_TIME);
        }

        yield return null;
    }

    private void HandleClose(object sender, System.EventArgs e)
    {
        MessageBox.Get.Close -= new MessageBox.EventHandler(HandleClose);
        // Restores spells unless Ultimate is on, undoing the hide done before the message.
        GameUI.Get.ShowSpells(!Ultimate.Get.IsOn);
    }

    void ShowEndLevel()
    {
        EndLevel.Get.Show();
    }
}
