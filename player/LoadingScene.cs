// The "Loading" scene: the overlay's copy that loads the level Global names and shows the progress.
using UnityEngine;

public static class LoadingScene
{
    public static void Build()
    {
        global::Build.LoadingPanel(global::Build.Node("UI Root", null), true);
    }
}
