// Stand-in for the NGUI UI library: controls and layout (event delegate, button, progress bar, slider, toggle, grid,
// scroll view, centring on a child) and the NGUITools helpers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class NGUITools
{
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    // Position of a point given in t's space, in the space of root (an ancestor of t).
    internal static Vector3 PointIn(Transform t, Vector3 point, Transform root)
    {
        for (; t != null && t != root; t = t.parent)
        {
            Vector3 s = t.localScale;
            point = t.localPosition + t.localRotation * new Vector3(point.x * s.x, point.y * s.y, point.z * s.z);
        }
        return point;
    }
}

// A method the scene names on a target behaviour (a button's On Click, a toggle's or slider's On Value Change), called
// with its parameters read from an object's property (e.g. a slider's value).
[Serializable]
public class EventDelegate
{
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;

        public Parameter(UnityEngine.Object obj, string field)
        {
            this.obj = obj;
            this.field = field;
        }
    }

    public MonoBehaviour target;
    public string methodName;
    public Parameter[] parameters = new Parameter[0];

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute()
    {
        object[] args = Array.ConvertAll(parameters, p => p.obj.GetType().GetProperty(p.field).GetValue(p.obj));
        MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            d.Execute();
        }
    }
}

public class UIButton : MonoBehaviour
{
    private string mNormalSprite;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        EventDelegate.Execute(onClick);
    }

    // A disabled button takes no clicks: its collider is off.
    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return enabled && (col == null || col.enabled);
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
        }
    }

    public string normalSprite
    {
        get { return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = value;
            }
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

// A touch sets the value from the touch's x across the screen.
public class UISlider : UIProgressBar
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            value = Input.mousePosition.x / Screen.width;
            EventDelegate.Execute(onChange);
        }
    }
}

// Toggles of one group (not 0) are options: turning one on turns the others off.
public class UIToggle : MonoBehaviour
{
    public bool value;
    public int group;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    void OnClick()
    {
        if (group == 0 || optionCanBeNone || !value)
        {
            Set(!value);
        }
    }

    void Set(bool state)
    {
        if (state && group != 0)
        {
            foreach (UIToggle other in FindObjectsOfType<UIToggle>())
            {
                if (other != this && other.group == group && other.value)
                {
                    other.Set(false);
                }
            }
        }
        value = state;
        EventDelegate.Execute(onChange);
    }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    // Lays the active children out one cell apart, left to right or top to bottom.
    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            float z = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(i * cellWidth, 0f, z) : new Vector3(0f, -i * cellHeight, z);
            i++;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    private UIPanel mPanel;
    private bool mSpring;
    private Vector3 mSpringTarget;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
            }
            return mPanel;
        }
    }

    public void DisableSpring()
    {
        mSpring = false;
    }

    // Keeps the content (its widgets) inside the clip area: content larger than the area covers it, smaller content
    // stays within it. Returns whether it had to move.
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        UIPanel p = panel;
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
        if (p == null || p.clipping == UIDrawCall.Clipping.None || widgets.Length == 0)
        {
            return false;
        }
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, 0f);
        foreach (UIWidget w in widgets)
        {
            for (int c = 0; c < 4; c++)
            {
                Vector3 corner = new Vector3((c % 2 == 0 ? -0.5f : 0.5f) * w.width, (c < 2 ? -0.5f : 0.5f) * w.height, 0f);
                Vector3 q = NGUITools.PointIn(w.transform, corner, transform);
                min = new Vector3(Mathf.Min(min.x, q.x), Mathf.Min(min.y, q.y), 0f);
                max = new Vector3(Mathf.Max(max.x, q.x), Mathf.Max(max.y, q.y), 0f);
            }
        }
        Vector4 r = p.baseClipRegion;
        Vector2 centre = new Vector2(r.x + p.clipOffset.x, r.y + p.clipOffset.y);
        Vector3 offset = new Vector3(horizontal ? Constrain(min.x, max.x, centre.x - r.z * 0.5f, centre.x + r.z * 0.5f) : 0f,
            vertical ? Constrain(min.y, max.y, centre.y - r.w * 0.5f, centre.y + r.w * 0.5f) : 0f, 0f);
        if (offset.sqrMagnitude < 0.0001f)
        {
            return false;
        }
        MoveBy(offset, instant);
        return true;
    }

    private static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        bool larger = max - min > areaMax - areaMin;
        if (larger ? min > areaMin : min < areaMin)
        {
            return areaMin - min;
        }
        if (larger ? max < areaMax : max > areaMax)
        {
            return areaMax - max;
        }
        return 0f;
    }

    // Moves the content by offset (in the scroll view's space): the view moves, the clip area stays where it was.
    internal void MoveBy(Vector3 offset, bool instant)
    {
        mSpringTarget = (mSpring ? mSpringTarget : transform.localPosition) + offset;
        mSpring = true;
        if (instant)
        {
            Step(1f);
        }
    }

    void Update()
    {
        if (mSpring)
        {
            Step(Mathf.Clamp01(Time.unscaledDeltaTime * 8f));
        }
    }

    private void Step(float t)
    {
        Vector3 pos = transform.localPosition;
        Vector3 next = (mSpringTarget - pos).sqrMagnitude < 0.01f ? mSpringTarget : Vector3.Lerp(pos, mSpringTarget, t);
        transform.localPosition = next;
        if (panel != null)
        {
            panel.clipOffset -= new Vector2(next.x - pos.x, next.y - pos.y);
        }
        mSpring = next != mSpringTarget;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject;

    // Springs the scroll view above so that target sits at the centre of its clip area (along the grid's axis when
    // this object holds a grid).
    public void CenterOn(Transform target)
    {
        centeredObject = target != null ? target.gameObject : null;
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (target == null || view == null || view.panel == null)
        {
            return;
        }
        UIPanel p = view.panel;
        Vector3 pos = NGUITools.PointIn(target, Vector3.zero, view.transform);
        Vector3 offset = new Vector3(p.baseClipRegion.x + p.clipOffset.x - pos.x, p.baseClipRegion.y + p.clipOffset.y - pos.y, 0f);
        UIGrid grid = GetComponent<UIGrid>();
        if (grid != null)
        {
            offset = grid.arrangement == UIGrid.Arrangement.Horizontal ? new Vector3(offset.x, 0f, 0f) : new Vector3(0f, offset.y, 0f);
        }
        view.MoveBy(offset, false);
    }
}
