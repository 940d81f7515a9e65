// Stand-in for the iTween animation library: a component added to the moved object that moves, scales or rotates it
// over a time with an easing curve, then sends its "oncomplete" message; and paths through points (a Catmull-Rom
// curve, walked by distance along it).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
        easeInSine, easeOutSine, easeInOutSine, easeInExpo
    }

    private enum Kind { Move, Scale, Rotate }

    private const int PATH_STEPS = 16;

    private Kind mKind;
    private bool mIsLocal;
    private Vector3 mFrom;
    private Vector3 mTo;
    private Vector3[] mPath;
    private float mTime;
    private float mElapsed;
    private EaseType mEase;
    private bool mOrientToPath;
    private string mOnComplete;
    private object mOnCompleteParams;
    private GameObject mOnCompleteTarget;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        // A trailing key without a value is dropped here, whereas iTween logs an error for an odd
        // number of arguments and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    // Keys: position or path, islocal, time, easetype (a name or an EaseType), orienttopath, oncomplete, oncompleteparams,
    // oncompletetarget (the object the message goes to; the moved one by default).
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Move, args, "position");
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.Scale, Hash("scale", scale, "time", time), "scale");
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        Launch(target, Kind.Rotate, Hash("rotation", rotation, "time", time), "rotation");
    }

    private static void Launch(GameObject target, Kind kind, Hashtable args, string toKey)
    {
        Hashtable a = new Hashtable();
        foreach (DictionaryEntry e in args)
        {
            a[e.Key.ToString().ToLowerInvariant()] = e.Value;
        }
        // A new tween of a kind replaces the running one.
        foreach (iTween other in target.GetComponents<iTween>())
        {
            if (other.mKind == kind)
            {
                other.enabled = false;
                Destroy(other);
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.mKind = kind;
        tween.mIsLocal = a["islocal"] is bool && (bool)a["islocal"];
        tween.mTime = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
        tween.mPath = a["path"] as Vector3[];
        tween.mFrom = tween.Current();
        tween.mTo = a.ContainsKey(toKey) ? (Vector3)a[toKey] : tween.mFrom;
        object ease = a["easetype"];
        // With no easetype given this stub eases out quadratically; iTween's own default is
        // easeOutExpo.
        tween.mEase = ease is EaseType ? (EaseType)ease : ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true) : EaseType.easeOutQuad;
        tween.mOrientToPath = a["orienttopath"] is bool && (bool)a["orienttopath"];
        tween.mOnComplete = a["oncomplete"] as string;
        tween.mOnCompleteParams = a["oncompleteparams"];
        tween.mOnCompleteTarget = a["oncompletetarget"] as GameObject ?? target;
    }

    private Vector3 Current()
    {
        switch (mKind)
        {
            case Kind.Scale:
                return transform.localScale;
            case Kind.Rotate:
                return transform.eulerAngles;
            default:
                return mIsLocal ? transform.localPosition : transform.position;
        }
    }

    void Update()
    {
        mElapsed += Time.deltaTime;
        float t = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
        float e = Ease(mEase, t);
        switch (mKind)
        {
            case Kind.Scale:
                transform.localScale = Vector3.Lerp(mFrom, mTo, e);
                break;
            case Kind.Rotate:
                Vector3 d = mTo - mFrom;
                transform.eulerAngles = mFrom + e * new Vector3(Shortest(d.x), Shortest(d.y), Shortest(d.z));
                break;
            default:
                Vector3 before = transform.position;
                Vector3 pos = mPath != null ? PointOnPath(mPath, e) : Vector3.Lerp(mFrom, mTo, e);
                if (mIsLocal)
                {
                    transform.localPosition = pos;
                }
                else
                {
                    transform.position = pos;
                }
                if (mOrientToPath && transform.position != before)
                {
                    transform.LookAt(2f * transform.position - before);
                }
                break;
        }
        if (t >= 1f)
        {
            enabled = false;
            Destroy(this);
            if (mOnComplete != null)
            {
                mOnCompleteTarget.SendMessage(mOnComplete, mOnCompleteParams, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private static float Shortest(float angle)
    {
        return ((angle % 360f) + 540f) % 360f - 180f;
    }

    private static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2f - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
            case EaseType.easeInOutSine: return 0.5f * (1f - Mathf.Cos(t * Mathf.PI));
            default: return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1f));
        }
    }

    // Points along the curve through the path's points; the ends are extended by mirroring their neighbours.
    private static List<Vector3> Sample(Vector3[] path)
    {
        List<Vector3> points = new List<Vector3>();
        int n = path.Length;
        for (int i = 0; i + 1 < n; i++)
        {
            Vector3 a = i > 0 ? path[i - 1] : 2f * path[0] - path[1];
            Vector3 d = i + 2 < n ? path[i + 2] : 2f * path[n - 1] - path[n - 2];
            Vector3 b = path[i], c = path[i + 1];
            for (int k = 0; k < PATH_STEPS; k++)
            {
                float t = (float)k / PATH_STEPS;
                points.Add(0.5f * (2f * b + (c - a) * t + (2f * a - 5f * b + 4f * c - d) * (t * t) + (3f * b - a - 3f * c + d) * (t * t * t)));
            }
        }
        points.Add(path[n - 1]);
        return points;
    }

    public static float PathLength(Vector3[] path)
    {
        return Length(Sample(path));
    }

    private static float Length(List<Vector3> points)
    {
        float length = 0f;
        for (int i = 1; i < points.Count; i++)
        {
            length += Vector3.Distance(points[i - 1], points[i]);
        }
        return length;
    }

    // The point at the fraction percent (0..1) of the path's length.
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        List<Vector3> points = Sample(path);
        float left = Mathf.Clamp01(percent) * Length(points);
        for (int i = 1; i < points.Count; i++)
        {
            float step = Vector3.Distance(points[i - 1], points[i]);
            if (step > 0f && left <= step)
            {
                return Vector3.Lerp(points[i - 1], points[i], left / step);
            }
            left -= step;
        }
        return points[points.Count - 1];
    }

    public static void PutOnPath(GameObject target, Vector3[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }
}
