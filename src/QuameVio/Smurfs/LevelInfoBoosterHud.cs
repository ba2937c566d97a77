/*
 * Links three booster buttons to the level info popup. Clicks are passed on only as request
 * events, and a listener answers by setting the IsOn properties, which read and write the buttons
 * directly. UpdateInventoryCount refreshes locks and counts from playerData. RememberToggles and
 * ConsumeRememberedToggles work as a pair: each save can be restored once.
 */
using System;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// The booster buttons of the level info popup. A press asks for a toggle, which the booster
    /// helper decides; the buttons show the owned counts, the locks and which boosters are on.
    /// The toggles can be remembered while the popup is away and put back when it returns.
    /// </summary>
    public class LevelInfoBoosterHud : MonoBehaviour
    {
        public event Action SuperFillToggleRequested;
        public event Action MoreBubblesRequested;
        public event Action StarShowerToggleRequested;

        [SerializeField] private BoosterButton m_superFillButton;
        [SerializeField] private BoosterButton m_moreBubblesButton;
        [SerializeField] private BoosterButton m_starShowerButton;
        [SerializeField] private BoosterDatabase m_boosterDatabase;

        /// <summary>
        /// Must be set before UpdateInventoryCount; while it is null, that call leaves every button
        /// as it is.
        /// </summary>
        public SmurfsPlayerData playerData;

        private bool[] m_rememberedToggles;

        private void Awake()
        {
            // The handlers forward clicks without changing any button state, so a toggle appears
            // only when a listener sets the matching IsOn property.
            m_superFillButton.Clicked += () => SuperFillToggleRequested.Dispatch();
            m_moreBubblesButton.Clicked += () => MoreBubblesRequested.Dispatch();
            m_starShowerButton.Clicked += () => StarShowerToggleRequested.Dispatch();
        }

        public bool superFillIsOn
        {
            get { return m_superFillButton.isBoosterActive; }
            set { m_superFillButton.isBoosterActive = value; }
        }

        public bool moreBubblesIsOn
        {
            get { return m_moreBubblesButton.isBoosterActive; }
            set { m_moreBubblesButton.isBoosterActive = value; }
        }

        public bool starShowerIsOn
        {
            get { return m_starShowerButton.isBoosterActive; }
            set { m_starShowerButton.isBoosterActive = value; }
        }

        public int superFillInvCount
        {
            get { return m_superFillButton.quantity; }
            set { m_superFillButton.quantity = value; }
        }

        public int moreBubblesInvCount
        {
            get { return m_moreBubblesButton.quantity; }
            set { m_moreBubblesButton.quantity = value; }
        }

        public int starShowerInvCount
        {
            get { return m_starShowerButton.quantity; }
            set { m_starShowerButton.quantity = value; }
        }

        /// <summary>Reads the owned counts; a booster stays locked until its level is beaten.</summary>
        public void UpdateInventoryCount()
        {
            if (playerData == null)
            {
                return;
            }
            UpdateButton(m_superFillButton, BoosterType.SuperFill);
            UpdateButton(m_moreBubblesButton, BoosterType.MoreBubbles);
            UpdateButton(m_starShowerButton, BoosterType.StarShower);
        }

        private void UpdateButton(BoosterButton button, BoosterType boosterType)
        {
            // A booster missing from the database gives -1.
            int requiredLevel = m_boosterDatabase.GetRequiredLevelToComplete(boosterType);
            button.requiredLevelToBeatToUnlock = requiredLevel;
            // Locked while the next level to play is below the requirement. With
            // highestLevelCompletedIndex 3 and a requirement of 5, 4 < 5, so the button is locked.
            // With the -1 of an unlisted booster, it is never locked.
            button.isLocked = playerData.highestLevelCompletedIndex + 1 < requiredLevel;
            button.quantity = playerData.boosterInventory.GetQuantity(boosterType);
        }

        public void RememberToggles()
        {
            // The order is superFill, moreBubbles, starShower, and ConsumeRememberedToggles reads
            // the same indices.
            m_rememberedToggles = new[] { superFillIsOn, moreBubblesIsOn, starShowerIsOn };
        }

        public void ConsumeRememberedToggles()
        {
            // Without a prior RememberToggles, or after one has already been consumed, the states
            // are left as they are.
            if (m_rememberedToggles == null)
            {
                return;
            }
            superFillIsOn = m_rememberedToggles[0];
            moreBubblesIsOn = m_rememberedToggles[1];
            starShowerIsOn = m_rememberedToggles[2];
            // Cleared so that a second call without a new RememberToggles does nothing rather than
            // restoring old states again.
            m_rememberedToggles = null;
        }
    }
}
