/*
 * Fills an objective row from an Objective, setting the caption and sprite only if they are
 * assigned. The star shows only when the objective is already completed, and Star must be
 * assigned.
 */
using UnityEngine;

public class UILevelObjective : MonoBehaviour
{
    public UILabel   ObjLabel;
    public UISprite  ObjSprite;
    public UISprite  Star;

    private void OnDisable()
    {
        // When a parent is disabled, this object switches itself off, so it stays hidden after the
        // parent is enabled again.
        gameObject.SetActive( false );
    }

    public void Configure(Objective obj)
    {
        if ( ObjLabel )
        {
            ObjLabel.text = obj.GetCaption();
        }

        if ( ObjSprite )
        {
            ObjSprite.spriteName = obj.GetSpriteName();
        }

        if ( obj.AlreadyCompleted )
        {
            Star.enabled = true;
        }
        else
        {
            Star.enabled = false;
        }
    }

}
