using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// A whole number shown in a text. amount is the number to show; each frame the shown number
    /// counts toward it, covering countRate of the remaining gap a second and at least one.
    /// </summary>
    public class UITextInteger : MonoBehaviour
    {
        [SerializeField]
        private Text m_text;

        [SerializeField]
        private float m_countRate = 4f;

        private float m_shown;

        public int amount { get; set; }

        public void SetInitialValue(int value)
        {
            m_shown = value;
            m_text.text = value.ToString();
        }

        void Update()
        {
            if (m_shown == amount)
                return;
            m_shown = Mathf.MoveTowards(m_shown, amount, Mathf.Max(1f, Mathf.Abs(amount - m_shown) * m_countRate * Time.deltaTime));
            m_text.text = Mathf.RoundToInt(m_shown).ToString();
        }
    }
}
