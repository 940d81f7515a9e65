// Stand-in for the NGUI UI library: the drawable parts (rects, widgets, labels, sprites, textures, panels).
// Nothing is drawn; they hold the state the game sets and reads.
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public Transform cachedTransform { get { return transform; } }

    // Anchors the rect on the target: it takes the target's centre and, for two widgets, its size.
    public void SetAnchor(GameObject go)
    {
        transform.position = go.transform.position;
        UIWidget self = this as UIWidget;
        UIWidget target = go.GetComponent<UIWidget>();
        if (self != null && target != null)
        {
            self.width = target.width;
            self.height = target.height;
        }
    }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    // Snaps the widget to whole pixels at unit scale.
    public void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
        transform.localScale = new Vector3(1f, 1f, transform.localScale.z);
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally }

    public Flip flip = Flip.Nothing;
    public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIDrawCall
{
    public enum Clipping { None, SoftClip }
}

public class UIPanel : UIRect
{
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    // Centre (x, y) and size (z, w) of the clip area in the panel's space; clipOffset shifts the centre.
    public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
    public Vector2 clipOffset = Vector2.zero;
}
