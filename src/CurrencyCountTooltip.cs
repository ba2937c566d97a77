/*
 * Shows a "+N" popup that, for m_delay seconds, can drift upward and fade out, then raises
 * DoneTooltip so its owner can pool it.
 */
using System;
using System.Collections;
using UnityEngine;

public class CurrencyCountTooltip : QuameVio.BubbleShooter.BasePoolable
{
    [SerializeField]
    UnityEngine.UI.Text m_numberText;

    [SerializeField]
    private CanvasGroup m_canvasGroup;

    [SerializeField]
    private Canvas m_canvas;

    [SerializeField]
    private bool m_isMoving;

    [SerializeField]
    private bool m_isFading;

    [SerializeField]
    private float m_delay = 1;

    [SerializeField]
    private float m_moveSize = 1;

    public event Action<CurrencyCountTooltip> DoneTooltip;

    public void InitTooltip(int value)
    {
        // Overriding sorting makes this canvas use its own sorting order instead of its parent
        // canvas's.
        m_canvas.overrideSorting = true;
        // The N0 format adds group separators and no decimals, so 1234 shows as "+1,234", using
        // the current culture's separator.
        m_numberText.text = string.Format ("+{0:N0}", value);
        StartCoroutine (DelayDoneFloater ());
    }

    IEnumerator DelayDoneFloater()
    {
        float timeEnd = Time.time + m_delay;
        float timeStart = Time.time;

        while(Time.time < timeEnd)
        {
            if (m_isFading) 
            {
                m_canvasGroup.alpha = 1f - Interpolate.EaseInCubic (0, 1, Time.time - timeStart, m_delay);
            }

            if (m_isMoving) 
            {
                // Scaling by deltaTime makes m_moveSize a speed in units per second.
                transform.position += Vector3.up * m_moveSize * Time.deltaTime;
            }
            yield return new WaitForEndOfFrame();
        }

        if (DoneTooltip != null)
            DoneTooltip(this);
    }
}
