/*
 * Swaps intact pipes for broken ones after a delay. Break starts a coroutine that waits Delay
 * seconds and plays a positional pipe sound. It then spawns a death effect at each FX position,
 * hides every Pipes entry and shows every BrokenPipes entry.
 */
using UnityEngine;
using System.Collections;

public class BreakablePipes : MonoBehaviour
{
    public float Delay;
    public GameObject[] Pipes;
    public GameObject[] BrokenPipes;
    public Transform[] FxPositions;

    public void Break()
    {
        StartCoroutine(_Break());
    }

    private IEnumerator _Break()
    {
        yield return new WaitForSeconds(Delay);

        Sound.Get.Play3D("SFX_Pipes", transform.position);

        for (int i = 0; i < FxPositions.Length; i++)
        {
            FxManager.Get.Play(FX.Death, FxPositions[i].position);
        }

        for (int i = 0; i < Pipes.Length; i++)
        {
            Pipes[i].SetActive(false);
        }

        for (int i = 0; i < BrokenPipes.Length; i++)
        {
            BrokenPipes[i].SetActive(true);
        }
    }
}
