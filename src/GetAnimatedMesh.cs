/*
 * Bakes the skinned renderer's current pose into mesh every frame.
 */
using UnityEngine;

public class GetAnimatedMesh : MonoBehaviour
{
    public SkinnedMeshRenderer meshRenderer;
    public Mesh mesh;

    void Update()
    {
        meshRenderer.BakeMesh(mesh);
    }
}
