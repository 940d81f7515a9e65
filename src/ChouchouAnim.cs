using UnityEngine;

// The hero's model: also plays the transformation into the Ultimate form.
public class ChouchouAnim : Anim
{
    public void PlayUltimate()
    {
        PlayClip("Ultimate");
    }
}
