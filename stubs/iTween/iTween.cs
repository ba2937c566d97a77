// Stand-in for the iTween library: MoveBy moves the object by an amount over time, frame by frame
// of the engine loop, with its loop type and ease type.
using System.Collections;
using UnityEngine;

/// <summary>
/// In this stub, MoveBy reads only amount, space, time, loopType and easeType, each taken as a
/// ready-made value; iTween's other MoveBy arguments, such as delay, x, y, z and oncomplete, are
/// ignored.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    public enum EaseType
    {
        linear,
        easeInQuad,
        easeOutQuad,
        easeInOutQuad
    }

    private Vector3 m_amount;
    /// <summary>
    /// World space is the default here, while iTween's own MoveBy defaults to Space.Self.
    /// </summary>
    private Space m_space = Space.World;
    private float m_time = 1f;
    private LoopType m_loopType = LoopType.none;
    /// <summary>
    /// iTween's own default ease is easeOutExpo, not easeOutQuad.
    /// </summary>
    private EaseType m_easeType = EaseType.easeOutQuad;
    private float m_elapsed;
    private float m_applied;

    /// <summary>Moves the target by "amount" in "space" over "time" seconds.</summary>
    public static void MoveBy(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        if (args.ContainsKey("amount")) tween.m_amount = (Vector3)args["amount"];
        if (args.ContainsKey("space")) tween.m_space = (Space)args["space"];
        if (args.ContainsKey("time")) tween.m_time = System.Convert.ToSingle(args["time"]);
        if (args.ContainsKey("loopType")) tween.m_loopType = (LoopType)args["loopType"];
        if (args.ContainsKey("easeType")) tween.m_easeType = (EaseType)args["easeType"];
    }

    private void Update()
    {
        m_elapsed += Time.deltaTime;
        float t = m_elapsed / m_time;
        if (m_loopType == LoopType.none)
            t = Mathf.Clamp01(t);
        else if (m_loopType == LoopType.loop)
            t = t - Mathf.Floor(t);
        else
            t = Mathf.PingPong(t, 1f);
        float eased = Ease(t);
        var delta = m_amount * (eased - m_applied);
        m_applied = eased;
        if (m_space == Space.Self)
            transform.localPosition += transform.localRotation * delta;
        else
            transform.position += delta;
        if (m_loopType == LoopType.none && m_elapsed >= m_time)
            Destroy(this);
    }

    private float Ease(float t)
    {
        switch (m_easeType)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return -t * (t - 2f);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            default: return t;
        }
    }
}
