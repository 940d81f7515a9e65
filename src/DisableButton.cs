/*
 * Turns a UI button on or off, graying its optional sprite when off and making it white again when
 * on. Sprite may be unassigned, but Button must be set.
 */
using UnityEngine;

public class DisableButton : MonoBehaviour
{
    // === PUBLIC MEMBERS ===
    public UIButton  Button;
    public UISprite  Sprite;

    public void Enable( bool enable )
    {
        if ( !enable )
        {
            Button.isEnabled = false;
            if ( Sprite )
            {
                Sprite.color = Color.gray;
            }
        }
        else
        {
            Button.isEnabled = true;
            if ( Sprite )
            {
                Sprite.color = Color.white;
            }
        }
    }
}
