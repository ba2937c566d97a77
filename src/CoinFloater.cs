/*
 * Moves one pooled coin in two timed phases from a coroutine: an eased burst from its spawn
 * position out to its burst point, an optional pause, then a curve-shaped flight to the target.
 * When the flight ends, DoneFloater tells the owner the coin has finished.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoinFloater : QuameVio.BubbleShooter.BasePoolable
{
    public long FloatId { get; private set; }

    public event Action<CoinFloater> DoneFloater;

    private Vector3 m_sourceVector;
    private Vector3 m_burstVector;
    private Vector3 m_targetVector;
    private float m_burstDuration;
    private float m_floatDelay;
    private float m_floatDuration;
    private AnimationCurve m_xCurve;
    private AnimationCurve m_yCurve;

    public void InitFloater(long floatId, Vector3 burstVector, Vector3 targetVector, AnimationCurve xCurve, AnimationCurve yCurve, float burstDuration, float floatDelay, float floatDuration)
    {
        FloatId = floatId;
        // The start point is the current position, so the caller must place the object before
        // calling InitFloater.
        m_sourceVector = transform.position;
        m_targetVector = targetVector;
        m_burstVector = burstVector;
        m_burstDuration = burstDuration;
        m_floatDelay = floatDelay;
        m_floatDuration = floatDuration;
        m_xCurve = xCurve;
        m_yCurve = yCurve;

        StartCoroutine(FloatToTarget());
    }

    IEnumerator FloatToTarget()
    {
         var startFloatTime = Time.time;
         var endFloatTime = Time.time + m_burstDuration;

        do
        {
            // The do-while waits a frame before each step, so even a zero duration runs exactly
            // one step.
            yield return new WaitForEndOfFrame();

            var t = Interpolate.EaseOutCubic(0, 1, (Time.time - startFloatTime), m_burstDuration);

            transform.position = Vector3.Lerp(m_sourceVector, m_burstVector, t);

        } while (endFloatTime > Time.time);

        if(m_floatDelay > 0)
        {
            yield return new WaitForSeconds(m_floatDelay);
        }

        startFloatTime = Time.time;
        endFloatTime = Time.time + m_floatDuration;
        var pos = transform.position;

        do
        {
            yield return new WaitForEndOfFrame();

            var t = Interpolate.EaseInCubic(0, 1, (Time.time - startFloatTime), m_floatDuration);

            // Each axis blends the target and the burst point through its curve. With a linear
            // curve at t 0.25, x is 0.25 of the target plus 0.75 of the burst point. The z value
            // stays as it was when this phase began.
            pos.x = m_targetVector.x * m_xCurve.Evaluate(t) + m_burstVector.x * m_xCurve.Evaluate(1f - t);
            pos.y = m_targetVector.y * m_yCurve.Evaluate(t) + m_burstVector.y * m_yCurve.Evaluate(1f - t);

            transform.position = pos;

        } while (endFloatTime > Time.time);

        if (DoneFloater != null)
            DoneFloater(this);
    }


}
