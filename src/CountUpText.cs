/*
 * Counts the Text up from 0 to a target over m_duration seconds, restarting each time the object
 * is enabled. SetTargetValue changes the target without restarting the clock.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Text))]
public class CountUpText : MonoBehaviour
{
    [SerializeField]
    private int m_targetValue = 999;

    [SerializeField]
    private float m_duration = 1;

    private int m_currentValue;
    private float m_startTime;
    private Text m_text;

    public void SetTargetValue (int targetValue)
    {
        m_currentValue = 0;
        m_targetValue = targetValue;
    }

    void Awake()
    {
        m_text = GetComponent<Text>();
    }

    void OnEnable()
    {
        m_currentValue = 0;
        m_startTime = Time.time;
        UpdateText();
    }

    void Update()
    {
        // The cast truncates: with a target of 200 and a duration of 1, half a second in gives
        // 100.
        m_currentValue = (int)Interpolate.Linear(0, m_targetValue, Time.time - m_startTime, m_duration);
        UpdateText();
    }

    void UpdateText()
    {
        if (m_text)
        {
            m_text.text = m_currentValue.ToString();
        }
    }
}
