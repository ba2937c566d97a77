using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Shows how many of the objective's bubbles are left to pop.
    /// </summary>
    public class SingleBubbleObjectiveHud : MonoBehaviour
    {
        [SerializeField]
        private Text m_quantityText;

        private int m_quantityLeft;

        public int quantityLeft
        {
            get { return m_quantityLeft; }
            set
            {
                m_quantityLeft = value;
                m_quantityText.text = value.ToString();
            }
        }
    }
}
