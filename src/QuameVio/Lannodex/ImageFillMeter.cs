using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// A meter drawn as an image's fill. fillAmount is the value to show; between Begin and Finish
    /// the image's fill moves toward it at fillSpeed a second, and Finish shows it at once.
    /// </summary>
    public class ImageFillMeter : MonoBehaviour
    {
        [SerializeField]
        private Image m_image;

        [SerializeField]
        private float m_fillSpeed = 1f;

        private bool m_running;

        public float fillAmount { get; set; }

        public void SetInitialValue(float value)
        {
            fillAmount = value;
            m_image.fillAmount = value;
        }

        public void Begin()
        {
            m_running = true;
        }

        public void Finish()
        {
            m_running = false;
            m_image.fillAmount = fillAmount;
        }

        void Update()
        {
            if (m_running)
                m_image.fillAmount = Mathf.MoveTowards(m_image.fillAmount, fillAmount, m_fillSpeed * Time.deltaTime);
        }
    }
}
