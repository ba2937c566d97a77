/*
 * Drives the boss life display. SetUp uses the shooter's concrete type to decide whether the HUD
 * appears at all, picks the portrait, resets every life meter to full and subscribes to the boss's
 * life changes. After that, HandleBossLifeChanged pushes each new value into all meters. Begin and
 * Finish later start and stop the meters and portrait, and Finish also deactivates the whole HUD.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class BossHud : MonoBehaviour
    {
        [SerializeField]
        private ImageFillMeter[] m_bossLifeMeters;

        [SerializeField]
        private UnityEngine.UI.Image m_bossImage;

        [SerializeField]
        private Sprite m_gargamelHeadImage;

        [SerializeField]
        private Sprite m_azraelHeadImage;

        public void SetUp(BubbleShooter.BubbleShooter bubbleShooter)
        {
            // The cast gives null for any shooter that is not a BossBubbleShooter, and that null
            // turns the whole HUD off below.
            var bossBubbleShooter = bubbleShooter as BossBubbleShooter;
            if (bossBubbleShooter)
            {
                if (bossBubbleShooter.hasRainbowChest)
                {
                    // If the chosen sprite field is empty, the Image keeps whatever sprite it
                    // already has.
                    if (m_gargamelHeadImage)
                        m_bossImage.sprite = m_gargamelHeadImage;
                }
                else
                {
                    if (m_azraelHeadImage)
                        m_bossImage.sprite = m_azraelHeadImage;
                }
            }

            // Unity's overloaded null check also treats a destroyed shooter as absent.
            var enable = bossBubbleShooter != null;
            for (var i = 0; i < m_bossLifeMeters.Length; i++)
            {
                if (m_bossLifeMeters[i] == null)
                {
                    Debug.LogWarning (Time.frameCount + " BossHud had a null m_bossLifeMeters["+i+"]");
                }
                else
                {
                    m_bossLifeMeters[i].gameObject.SetActive (enable);
                    // Both the initial value and the fill are set to 1, so each meter starts full,
                    // at the top of the range that HandleBossLifeChanged later writes into.
                    m_bossLifeMeters[i].SetInitialValue(1f);
                    m_bossLifeMeters[i].fillAmount = 1f;
                }
            }
            m_bossImage.gameObject.SetActive(enable);

            if (enable)
                bossBubbleShooter.BossLifeChanged += HandleBossLifeChanged;
            
            gameObject.SetActive(enable);
        }

        /// <summary>
        /// The new life is written unchanged to every meter's fillAmount, on the same scale SetUp
        /// uses, where 1 means full; empty meter slots are skipped, as in SetUp.
        /// </summary>
        public void HandleBossLifeChanged (float newBossLife)
        {
            for (var i = 0; i < m_bossLifeMeters.Length; i++)
            {
                if (m_bossLifeMeters[i] != null)
                    m_bossLifeMeters[i].fillAmount = newBossLife;
            }
        }

        internal void Finish()
        {
            for (var i = 0; i < m_bossLifeMeters.Length; i++)
            {
                if (m_bossLifeMeters[i] != null)
                    m_bossLifeMeters[i].Finish();
            }
            m_bossImage.enabled = false;
            gameObject.SetActive (false);
        }

        internal void Begin()
        {
            for (var i = 0; i < m_bossLifeMeters.Length; i++)
            {
                if (m_bossLifeMeters[i] != null)
                    m_bossLifeMeters[i].Begin();
            }
            m_bossImage.enabled = true;
        }
    }
}
