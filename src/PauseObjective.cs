/*
 * Sets up an objective entry in the pause menu: completed objectives hide the objective button and
 * keep the star, while the others hide the star and show the objective's sprite.
 */
using UnityEngine;

public class PauseObjective : MonoBehaviour
{
    public UISprite ObjectiveSprite;
    public GameObject ObjectiveButton;
    public GameObject StarButton;

    //--------------------------------------------------------------

    public void Configure(Objective objective)
    {
        if (objective.AlreadyCompleted)
        {
            ObjectiveButton.SetActive(false);
        }
        else
        {
            StarButton.SetActive(false);
            ObjectiveSprite.spriteName = objective.GetSpriteName();
        }
    }
}
