// The splat and footstep stamps the project's art holds (Resources/GIBS/Splats, GIBS/blood): placeholders drawn as filled discs.
using UnityEngine;

public static class BloodSplats
{
    public static void Register()
    {
        foreach (int size in new[] { 32, 64 })
        {
            int s = size;
            Resources.HostAssets["GIBS/Splats/Splat" + s + "-1"] = () => Disc(s);
        }
        foreach (var foot in new[] { "Left", "Right" }) Resources.HostAssets["GIBS/blood/" + foot + "Footstep"] = () => Disc(16);   // the bloody footprints
    }

    static Texture2D Disc(int size)
    {
        var tex = new Texture2D(size, size);
        float r = size / 2f;
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
                tex.SetPixel(x, y, new Vector2(x + 0.5f - r, y + 0.5f - r).magnitude < r ? Color.white : Color.black);
        return tex;
    }
}
