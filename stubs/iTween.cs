// Stand-in for the iTween animation plug-in: MoveTo, RotateBy, ValueTo and Stop as the game calls
// them. Each tween is a component on its target, animated frame by frame, eased or linear.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only two ease types exist in this stub, while iTween offers many more, such as easeInOutQuad
    /// and spring.
    /// </summary>
    public enum EaseType { easeOutExpo, linear }
    public enum LoopType { none, loop, pingPong }

    string kind;
    Hashtable args;
    Vector3 from, to;
    float elapsed, time = 1;
    bool backwards;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        // Only the position key is read here; iTween's MoveTo also accepts keys such as x, y, z,
        // path and islocal, which this stub ignores.
        Launch(target, "move", args, target.transform.position, (Vector3)args["position"]);
    }

    public static void RotateBy(GameObject target, Hashtable args)
    {
        Vector3 angles = target.transform.rotation.eulerAngles;
        Launch(target, "rotate", args, angles, angles + new Vector3(0, 0, 360 * (float)args["z"]));
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        // Only float from and to values are read here; iTween's ValueTo also tweens Vector3, Color
        // and Rect values.
        Launch(target, "value", args, new Vector3((float)args["from"], 0), new Vector3((float)args["to"], 0));
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.components.OfType<iTween>().ToArray()) Destroy(tween);
    }

    // A new tween replaces the one of its kind that runs on the target.
    static void Launch(GameObject target, string kind, Hashtable args, Vector3 from, Vector3 to)
    {
        foreach (iTween old in target.components.OfType<iTween>().Where(t => t.kind == kind).ToArray()) Destroy(old);
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.from = from;
        tween.to = to;
        if (args["time"] != null) tween.time = (float)args["time"];
    }

    void Update()
    {
        elapsed += Equals(args["ignoretimescale"], true) ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = Math.Min(elapsed / time, 1);
        float eased = Equals(args["easetype"], EaseType.linear) || t == 1 ? t : 1 - (float)Math.Pow(2, -10 * t);
        Vector3 value = backwards ? to + (from - to) * eased : from + (to - from) * eased;
        if (kind == "move") transform.position = value;
        else if (kind == "rotate") transform.rotation = Quaternion.Euler(value.x, value.y, value.z);
        else Send("onupdate", value.x);
        if (elapsed < time) return;
        elapsed -= time;
        if (Equals(args["looptype"], LoopType.pingPong)) backwards = !backwards;
        else if (!Equals(args["looptype"], LoopType.loop))
        {
            Destroy(this);
            Send("oncomplete", null);
        }
    }

    void Send(string key, object value)
    {
        if (args[key] == null) return;
        var target = (GameObject)(args[key + "target"] ?? gameObject);
        target.SendMessage((string)args[key], value);
    }
}
