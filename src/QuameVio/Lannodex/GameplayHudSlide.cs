/*
 * Slides every enabled HUD panel in or out at once. The static SlideIn and SlideOut raise static
 * events that each enabled instance listens to, and each handler sets its animator bool.
 */
using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class GameplayHudSlide : MonoBehaviour
    {
        [SerializeField]
        private Animator m_slideAnimation;

        [SerializeField]
        private string m_animBoolName = "SlideOut";

        /// <summary>
        /// This is the bool value that means slid out; sliding in writes its opposite, so panels
        /// whose animators use reversed values can share the same calls.
        /// </summary>
        [SerializeField]
        private bool m_animValueToSlideOut = true;

        /// <summary>
        /// Starting each event with an empty delegate lets SlideIn and SlideOut be called with no
        /// listeners and no null check.
        /// </summary>
        static event Action SlideInEvent = delegate {};
        static event Action SlideOutEvent = delegate {};

        public static void SlideOut() {
            SlideOutEvent();
        }

        public static void SlideIn() {
            SlideInEvent();
        }

        void OnEnable() 
        {
            SlideInEvent += HandleSlideIn;
            SlideOutEvent += HandleSlideOut;
        }

        /// <summary>
        /// Unsubscribing on disable stops hidden panels from animating and keeps the static events
        /// from holding destroyed instances.
        /// </summary>
        void OnDisable() 
        {
            SlideInEvent -= HandleSlideIn;
            SlideOutEvent -= HandleSlideOut;
        }

        private void HandleSlideIn() 
        {
            if (m_slideAnimation == null)
            {
                LogIt.Error ("GameplayHudSlide", "m_slideAnimation cannot be null");
                return; 
            }
            m_slideAnimation.SetBool(m_animBoolName, !m_animValueToSlideOut);
        }

        private void HandleSlideOut() 
        {
            if (m_slideAnimation == null)
            {
                LogIt.Error ("GameplayHudSlide", "m_slideAnimation cannot be null");
                return; 
            }
            m_slideAnimation.SetBool(m_animBoolName, m_animValueToSlideOut); 
        }
    }
}
