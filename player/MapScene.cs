// The "Map3D" scene (placeholder: filled by another part of the player).
public static class MapScene
{
    public static void Build() { }
    public static void RegisterAssets() { }
}
