// Stand-in for the iTween tweening asset: tweens run as coroutines on the engine stand-in's player loop, calling
// the target's "onupdate" method with each value and its "oncomplete" method at the end, as the asset does.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Hashtable args;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args); }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args); }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Launch(target, Hash("position", position, "time", time));
    }

    public static void ColorTo(GameObject target, Color color, float time)
    {
        // This sets the colour at once instead of tweening it over time, and only through a
        // Renderer's material.
        Renderer renderer = target.GetComponent<Renderer>();
        if (renderer != null) renderer.material.color = color;
    }

    /// <summary>Moves the scale one step towards the target, as a call made each frame does.</summary>
    public static void ScaleUpdate(GameObject target, Vector3 scale, float time)
    {
        Transform t = target.transform;
        t.localScale = Vector3.Lerp(t.localScale, scale, time <= 0f ? 1f : Time.deltaTime / time);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>()) Destroy(tween);
    }

    static void Launch(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.StartCoroutine(tween.Run());
    }

    IEnumerator Run()
    {
        float duration = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        GameObject target = gameObject;
        Vector3 startPosition = transform.position;
        for (float t = 0f; ; t += Time.deltaTime)
        {
            // Progress here is linear and any delay is ignored, while the asset eases with
            // easeOutExpo unless an easetype is given.
            float k = duration <= 0f ? 1f : Mathf.Clamp(t / duration, 0f, 1f);
            if (args.ContainsKey("position")) transform.position = Vector3.Lerp(startPosition, (Vector3)args["position"], k);
            if (args.ContainsKey("onupdate") && args.ContainsKey("from")) Call(target, (string)args["onupdate"], Value(args["from"], args["to"], k));
            if (k >= 1f) break;
            yield return null;
        }
        if (args.ContainsKey("oncomplete")) Call(target, (string)args["oncomplete"]);
        Destroy(this);
    }

    static object Value(object from, object to, float k)
    {
        if (from is float) return Mathf.Lerp((float)from, (float)to, k);
        if (from is Vector2) return Vector2.Lerp((Vector2)from, (Vector2)to, k);
        if (from is Vector3) return Vector3.Lerp((Vector3)from, (Vector3)to, k);
        return to;
    }

    static void Call(GameObject target, string method, params object[] args)
    {
        // Callbacks reach only the tween's own object, because onupdatetarget and oncompletetarget
        // are not read.
        foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>()) Engine.Send(b, method, args);
    }
}
