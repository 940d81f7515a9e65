/*
 * Plays the crystal's death animation, then hides the object once the clip's full length has
 * elapsed.
 */
using UnityEngine;

public class Crystal : MonoBehaviour {

	public Animation CrystalAnimation;

    // methode appelé dans le pouvoir Trap_Carriage
	public void PlayDeathAnim () 
    {
		CrystalAnimation.Play("CrystalFxDeath");
        Invoke("DestroyCrystal", CrystalAnimation["CrystalFxDeath"].length);
	}

    private void DestroyCrystal()
    {
        gameObject.SetActive(false);
    }
}
