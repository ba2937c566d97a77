/*
 * Shows a seven-day gift calendar. When the intro starts, earlier days appear collected at once,
 * and when it ends, the current day plays its collect animation.
 */
namespace QuameVio.Smurfs
{
    using BubbleShooter;

    using UnityEngine;
    using UnityEngine.UI;

    public class DailyGiftCalendarPopup : ClosePopup
    {
#pragma warning disable 0649
        [SerializeField]
        private Animator[] m_giftAnimators;
#pragma warning restore 0649

        private int m_dailyGiftDay;

        public int dailyGiftDay
        {
            get
            {
                return m_dailyGiftDay;
            }

            set
            {
                // Stores a 1-based day from a count: 0 gives 1, 6 gives 7 and 9 gives 3.
                m_dailyGiftDay = (value % 7) + 1;
            }
        }

        protected override void OnIntroStart()
        {
            base.OnIntroStart();

            // Expects seven animators. IsInstant skips the transition, and with day 3 only indices
            // 0 and 1 are marked collected.
            for(var i = 0; i < 7; i++)
            {
                m_giftAnimators[i].SetBool("IsCollected", i < m_dailyGiftDay - 1);
                m_giftAnimators[i].SetBool("IsInstant", true);
            }
        }

        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();

            // Clearing IsInstant first lets the current day animate into its collected state
            // instead of snapping to it.
            m_giftAnimators[m_dailyGiftDay - 1].SetBool("IsInstant", false);
            m_giftAnimators[m_dailyGiftDay - 1].SetBool("IsCollected", true);
        }
    }
}
