/*
 * Keeps the pre-level booster choice in the level configuration under "startBoosters", the
 * player's saved booster inventory and the level info popup's booster HUD in step. BindTo empties
 * that configuration, subscribes to the HUD's toggle requests and fills in inventory counts. A
 * toggle request either flips the booster's configuration entry or, when the booster is off and
 * none is owned, opens the buy popup; confirming there spends coins, while a finished rewarded
 * video turns the booster on and pins it. m_boosterForSale carries the booster being bought across
 * the buy popup, video and success popup, and a coin-bought booster is switched on when the level
 * info popup's intro starts.
 */
using System;
using System.Collections.Generic;
using Smurfs.MobileLink;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.Analytics;
using QuameVio.ServiceProxies;
using QuameVio.Popups;
using UnityEngine;

namespace QuameVio.Smurfs
{
    public class BoosterHelper
    {
        /// <summary>
        /// Assigned in BindTo, which therefore has to run before any handler below.
        /// </summary>
        IPopupService popupService;
        LevelInfoBoosterHud boosterHud;
        BoosterDatabase m_boosterDatabase;
        IconDatabase m_iconDatabase;

        /// <summary>
        /// Reads the singleton on each access instead of caching it.
        /// </summary>
        SmurfsSaveService SaveService { get {return SmurfsSaveService.Instance;} }

        /// <summary>
        /// Captures the popup given to BindTo; the rewarded-video path calls it to hide that
        /// popup's close button.
        /// </summary>
        Action doDisableCloseButton;

        RewardedVideoAttachment m_rewardedVideoAttachment;
        RewardedVideoAttachment rewardedVideoAttachment
        {
            get
            {
                // Looks up the first scene instance lazily and caches it; while none is found the
                // lookup repeats on every access and null is returned.
                if (m_rewardedVideoAttachment == null)
                {
                    m_rewardedVideoAttachment = GameObject.FindObjectOfType<RewardedVideoAttachment>();
                }
                return m_rewardedVideoAttachment;
            }
        }

        /// <summary>
        /// Set when a rewarded video grants the booster; the matching Toggle method then returns at
        /// once, so the booster stays on. BindTo resets them.
        /// </summary>
        private bool isForcingStarShower;
        private bool isForcingSuperFill;
        private bool isForcingMoreBubbles;
        /// <summary>
        /// Set by a coin purchase and consumed by the intro-start handler; the video path does not
        /// set it.
        /// </summary>
        private bool hasPurchasedBooster;

        CoinStoreFlowController m_coinStoreFlowController;

        /// <summary>
        /// The booster that the open buy popup, its confirm handler, the video reward and the
        /// success popup all refer to.
        /// </summary>
        BoosterType m_boosterForSale;
        BuyBoosterPopup m_currentBuyBoosterPopup;

        string m_levelInfoPopupName = "LevelInfoPopup";
        internal void BindTo(SmurfLevelInfoPopup smurfLevelInfoPopup, IPopupService popupService, BoosterDatabase boosterDatabase, IconDatabase iconDatabase)
        {
            isForcingStarShower = false;
            isForcingSuperFill = false;
            isForcingMoreBubbles = false;

            // The close button starts enabled; doDisableCloseButton later hides it on the popup
            // passed here.
            smurfLevelInfoPopup.ToggleCloseButton(true);
            doDisableCloseButton = () =>
            {
                smurfLevelInfoPopup.ToggleCloseButton(false);
            };
            m_iconDatabase = iconDatabase;
            this.popupService = popupService;
            m_boosterDatabase = boosterDatabase;
            boosterHud = smurfLevelInfoPopup.boosters;
            // Removing before adding keeps one subscription per handler when BindTo runs again on
            // the same HUD.
            boosterHud.SuperFillToggleRequested -= ToggleSuperFillBooster;
            boosterHud.SuperFillToggleRequested += ToggleSuperFillBooster;
            boosterHud.MoreBubblesRequested -= ToggleMoreBubblesBooster;
            boosterHud.MoreBubblesRequested += ToggleMoreBubblesBooster;
            boosterHud.StarShowerToggleRequested -= ToggleStarShowerBooster;
            boosterHud.StarShowerToggleRequested += ToggleStarShowerBooster;
            // Clearing first empties the starting set that the startWith getters below read.
            ClearPrelevelBoosters();
            boosterHud.superFillIsOn = startWithSuperFill;
            boosterHud.moreBubblesIsOn = startWithMoreBubbles;
            boosterHud.starShowerIsOn = startWithStarShower;

            //Only making specific boosters available for now.
            LogIt.Warn("No inventory for boosters yet! Making only implemented ones available.");
            // Counts come from the saved inventory; the HUD then redraws them through
            // UpdateInventoryCount.
            boosterHud.starShowerInvCount = SaveService.playerData.boosterInventory.GetQuantity(BoosterType.StarShower);
            boosterHud.superFillInvCount = SaveService.playerData.boosterInventory.GetQuantity(BoosterType.SuperFill);
            boosterHud.moreBubblesInvCount = SaveService.playerData.boosterInventory.GetQuantity(BoosterType.MoreBubbles);
            boosterHud.starShowerInvCount = SaveService.playerData.boosterInventory.GetQuantity(BoosterType.StarShower);
            boosterHud.playerData = SaveService.playerData;
            boosterHud.UpdateInventoryCount();

            smurfLevelInfoPopup.IntroStartEvent += SmurfLevelInfoPopupOnIntroStartEvent;
        }

        private void SmurfLevelInfoPopupOnIntroStartEvent(IPopup obj)
        {
            //Now that the prelevel stuff is complete, we would like to activate the boosters we bought in the popup
            if (m_boosterForSale != BoosterType.InvalidBooster)
            {
                if (hasPurchasedBooster)
                {
                    hasPurchasedBooster = false;

                    switch (m_boosterForSale)
                    {
                        case BoosterType.SuperFill:
                            ToggleSuperFillBooster();
                            break;
                        case BoosterType.MoreBubbles:
                            ToggleMoreBubblesBooster();
                            break;
                        case BoosterType.StarShower:
                            ToggleStarShowerBooster();
                            break;
                    }
                }
            }
        }

        private void OpenAndSendToFrontBoosterStorePopup(BoosterType boost)
        {
            // Recorded first; the confirm, video and success handlers all read it later.
            m_boosterForSale = boost;

            if(popupService == null)
            {
                LogIt.Error(this, "null popupService");
                return;
            }

            // A missing service or popup is logged and the method returns, with m_boosterForSale
            // already changed.
            m_currentBuyBoosterPopup = popupService.GetPopup<BuyBoosterPopup>("BuyBoosterPopup");
            if (m_currentBuyBoosterPopup == null)
            {
                LogIt.Error(this, "null m_currentBuyBoosterPopup");
                return;
            }

            // The popup instance can be reused, so handlers are removed before being added to keep
            // one confirm from buying twice.
            m_currentBuyBoosterPopup.CancelEvent -= HandleCancelBuyBooster;
            m_currentBuyBoosterPopup.CancelEvent += HandleCancelBuyBooster;

            m_currentBuyBoosterPopup.ConfirmEvent -= HandleConfirmBuyBooster;
            m_currentBuyBoosterPopup.ConfirmEvent += HandleConfirmBuyBooster;

            m_currentBuyBoosterPopup.DisplayBooster(boost);
            popupService.OpenAndGoToFrontOfQueue(m_currentBuyBoosterPopup);

            // The video offer is attached only when the ad placement is ready; its label is the
            // enum name upper-cased, e.g. MoreBubbles gives "MOREBUBBLES".
            if (Sony.Advertising.IsPlacementReady(Sony.AdLocation.PRELEVELBOOSTER))
            {
                if (rewardedVideoAttachment == null)
                {
                    LogIt.Error(this, "null rewardedVideoAttachment");
                    return;
                }

                rewardedVideoAttachment.onVideoFinished -= HandleRewardedVideoWatched;
                rewardedVideoAttachment.onVideoFinished += HandleRewardedVideoWatched;

                rewardedVideoAttachment.Attach(m_currentBuyBoosterPopup.attachPoint,Sony.AdLocation.PRELEVELBOOSTER,  boost.ToString().ToUpper());
            }
        }

        private void HandleConfirmBuyBooster()
        {


            try
            {
                if (m_boosterDatabase == null || SaveService == null || SaveService.playerData == null)
                {
                    LogIt.Error(this, "Cannot buy boosters without a booster database and player data.");
                    return;
                }

                //Buy our booster!
                SmurfsPlayerData playerData = SaveService.playerData;

                // Buys only with a positive balance that covers the cost: cost 50 with 60 coins
                // buys, 40 coins opens the coin store and leaves the buy popup open; 0 coins never
                // buys, even at cost 0.
                int boostCost = m_boosterDatabase.GetCoinCost(m_boosterForSale);
                int coinCount = playerData.GetCoins();
                if (coinCount > 0 && coinCount >= boostCost)
                {
                    // One unit goes into inventory before coins are removed; the case picks the
                    // purchase stat and the CoinEffector tag passed with the coin removal.
                    SaveService.playerData.boosterInventory.Add(m_boosterForSale, 1);

                    switch (m_boosterForSale)
                    {

                        case BoosterType.MoreBubbles:
                            UserLevelStats.boostersPurchased_extraBubbles = true;
                            SmurfInventory.RemoveCoins(boostCost, CoinEffector.BUYEXTRABUBBLES);
                            break;
                        case BoosterType.QueueExtend:
                            SmurfInventory.RemoveCoins(boostCost, CoinEffector.BUYEXTRASWAP);
                            break;
                        case BoosterType.VerticalZap:
                            UserLevelStats.boostersPurchased_verticalZap++;
                            SmurfInventory.RemoveCoins(boostCost, CoinEffector.BUYVERTICALZAP);
                            break;
                        case BoosterType.HorizontalZap:
                            UserLevelStats.boostersPurchased_horizontalZap++;
                            SmurfInventory.RemoveCoins(boostCost, CoinEffector.BUYHORIZONTALZAP);
                            break;
                        case BoosterType.RainbowBubble:
                            UserLevelStats.boostersPurchased_rainbowBubble++;
                            SmurfInventory.RemoveCoins(boostCost, CoinEffector.BUYRAINBOWBUBBLE);
                            break;
                        case BoosterType.SuperFill:
                            UserLevelStats.boostersPurchased_superfill++;
                            SmurfInventory.RemoveCoins(boostCost, CoinEffector.BUYSUPERFILL);
                            break;
                        case BoosterType.ColorClear:
                            UserLevelStats.boostersPurchased_colorClear++;
                            SmurfInventory.RemoveCoins(boostCost, CoinEffector.BUYCOLORCLEAR);
                            break;
                        case BoosterType.StarShower:
                            UserLevelStats.boostersPurchased_starShower = true;
                            SmurfInventory.RemoveCoins(boostCost, CoinEffector.BUYSTARSHOWER);
                            break;
                    }

                    // Makes the intro-start handler switch this booster on later.
                    hasPurchasedBooster = true;

                    // Saves the new inventory and coin state before the buy popup closes and the
                    // success popup opens.
                    SaveService.Save(true);
                    CloseBoosterStorePopup();
                    OpenAndSendToFrontPurchaseSuccessfulPopup(m_boosterForSale);

                    //Post an analytic for tracking purchases
                    Sony.Analytics.VirtualPurchase_Event(m_boosterForSale.ToString(),boostCost,-1);
                }
                else
                {
                    OpenAndSendToFrontCoinShopPopup();
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged here and not rethrown.
                LogIt.Error(this, "Received " + e + ": " + e.Message);
            }
        }

        /// <summary>
        /// Treats an externally granted booster like a completed video: it is turned on, pinned and
        /// added to inventory.
        /// </summary>
        public void HandleRandomBoosterAwarded(BoosterType type)
        {
            m_boosterForSale = type;
            HandleRewardedVideoWatched(true);
        }

        private void HandleRewardedVideoWatched(bool didCompleteVideo)
        {
            // An incomplete video changes nothing.
            if (didCompleteVideo)
            {
                //TurnOnBooster
                BoosterType booster = m_boosterForSale;
                switch (booster)
                {
                    case BoosterType.StarShower:
                        // Each case writes the level configuration, shows the HUD toggle on, sets
                        // the forcing flag so later toggles are ignored, and tells
                        // RewardedBoosterHelper. Other booster types skip this but still get the
                        // inventory unit below.
                        startWithStarShower = true;
                        boosterHud.starShowerIsOn = true;
                        isForcingStarShower = true;
                        RewardedBoosterHelper.SetBlockincrement(BoosterType.StarShower);
                        break;
                    case BoosterType.SuperFill:
                        startWithSuperFill = true;
                        boosterHud.superFillIsOn = true;
                        isForcingSuperFill = true;
                        RewardedBoosterHelper.SetBlockincrement(BoosterType.SuperFill);
                        break;
                    case BoosterType.MoreBubbles:
                        startWithMoreBubbles = true;
                        boosterHud.moreBubblesIsOn = true;
                        isForcingMoreBubbles = true;
                        RewardedBoosterHelper.SetBlockincrement(BoosterType.MoreBubbles);
                        break;
                }

                //Remember which boosters were active before this one was turned on so we don't lose them
                SmurfLevelInfoPopup peekPopup = popupService.GetPopup<SmurfLevelInfoPopup>(m_levelInfoPopupName);
                peekPopup.boosters.RememberToggles();

                // Once a video booster is granted the level info popup loses its close button.
                doDisableCloseButton();


                // The granted unit is also added to inventory, in addition to the starting flag
                // set above.
                SaveService.playerData.boosterInventory.Add(m_boosterForSale, 1);

                // Logs and does nothing more if no buy popup has been opened during this helper's
                // life.
                CloseBoosterStorePopup();
                OpenAndSendToFrontPurchaseSuccessfulPopup(m_boosterForSale);
            }
        }

        private void OpenAndSendToFrontPurchaseSuccessfulPopup(BoosterType soldBooster)
        {
            PurchaseSuccessPopup popup = popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");
            if (popup == null)
            {
                LogIt.Error(this, "Unable to get PurchaseSuccessPopup");
                return;
            }

            // Always shows quantity 1, matching the single unit added by both the coin and video
            // paths.
            popup.productIcon = m_iconDatabase.GetIcon(soldBooster);

            popup.quantity = 1;

            popup.CloseEvent -= HandlePurchaseSuccessfulPopupCloseEvent;
            popup.CloseEvent += HandlePurchaseSuccessfulPopupCloseEvent;

            popupService.OpenAndGoToFrontOfQueue(popup);
        }

        private void HandlePurchaseSuccessfulPopupCloseEvent()
        {
            // Fetched again by name, then unsubscribed so the handler does not stay attached to
            // the reused popup.
            PurchaseSuccessPopup popup = popupService.GetPopup<PurchaseSuccessPopup>("PurchaseSuccessPopup");
            popup.CloseEvent -= HandlePurchaseSuccessfulPopupCloseEvent;
            popupService.ClosePopup(popup);
        }

        private void OpenAndSendToFrontCoinShopPopup()
        {
            // A new flow controller each time; the field keeps only the latest.
            m_coinStoreFlowController = new CoinStoreFlowController();
            m_coinStoreFlowController.StartFlow(m_iconDatabase);
        }

        private void HandleCancelBuyBooster()
        {
            CloseBoosterStorePopup();
        }

        private void CloseBoosterStorePopup()
        {
            if (m_currentBuyBoosterPopup == null)
            {
                LogIt.Error("BoosterHelper", "Cannot close a null booster popup.");
                return;
            }
            // Unhooks both buy handlers and the video handler and detaches the video attachment,
            // when the scene has one, before closing, so a later popup does not reach stale
            // handlers.
            m_currentBuyBoosterPopup.CancelEvent -= HandleCancelBuyBooster;
            m_currentBuyBoosterPopup.ConfirmEvent -= HandleConfirmBuyBooster;
            if (rewardedVideoAttachment != null)
            {
                rewardedVideoAttachment.onVideoFinished -= HandleRewardedVideoWatched;
                rewardedVideoAttachment.Detach();
            }
            popupService.ClosePopup(m_currentBuyBoosterPopup);
        }

        private void ToggleMoreBubblesBooster()
        {
            // A booster granted by video cannot be toggled off.
            if (isForcingMoreBubbles)
            {
                return;
            }

            // Turning off is always allowed; turning on needs at least one owned. Example: off
            // with 0 owned opens the store; off with 2 owned turns on and the HUD shows 2, since
            // inventory is not spent here.
            if (!startWithMoreBubbles && moreBubblesQuantity < 1)
            {
                //Remember which boosters were active before we open the booster store popup  so we don't lose them
                SmurfLevelInfoPopup peekPopup = popupService.GetPopup<SmurfLevelInfoPopup>(m_levelInfoPopupName);
                peekPopup.boosters.RememberToggles();

                //If booster is off and there is none left in inventory, toggle off and open the booster store popup and go to the front
                OpenAndSendToFrontBoosterStorePopup(BoosterType.MoreBubbles);
            }
            else
            {
                //Otherwise, flip the booster toggle on/off
                startWithMoreBubbles = !startWithMoreBubbles;

                SmurfLevelInfoPopup popup = popupService.GetPopup<SmurfLevelInfoPopup>(m_levelInfoPopupName);
                // Refreshes the HUD on the popup fetched by name on each call.
                popup.boosters.moreBubblesIsOn = startWithMoreBubbles;
                popup.boosters.moreBubblesInvCount = SaveService.playerData.boosterInventory.GetQuantity(BoosterType.MoreBubbles);
            }
        }

        private void ToggleStarShowerBooster()
        {
            // Same rules as ToggleMoreBubblesBooster, for StarShower.
            if (isForcingStarShower)
            {
                return;
            }

            if (!startWithStarShower && starShowerQuantity < 1)
            {
                //Remember which boosters were active before we open the booster store popup  so we don't lose them
                SmurfLevelInfoPopup peekPopup = popupService.GetPopup<SmurfLevelInfoPopup>(m_levelInfoPopupName);
                peekPopup.boosters.RememberToggles();

                //If booster is off and there is none left in inventory, toggle off and open the booster store popup and go to the front
                OpenAndSendToFrontBoosterStorePopup(BoosterType.StarShower);
            }
            else
            {
                //Otherwise, flip the booster toggle on/off
                startWithStarShower = !startWithStarShower;

                SmurfLevelInfoPopup popup = popupService.GetPopup<SmurfLevelInfoPopup>(m_levelInfoPopupName);
                popup.boosters.starShowerIsOn = startWithStarShower;
                popup.boosters.starShowerInvCount = SaveService.playerData.boosterInventory.GetQuantity(BoosterType.StarShower);
            }
        }

        private void ToggleSuperFillBooster()
        {
            // Same rules as ToggleMoreBubblesBooster, for SuperFill.
            if (isForcingSuperFill)
            {
                return;
            }

            if (!startWithSuperFill && superFillQuantity < 1)
            {
                //Remember which boosters were active before we open the booster store popup  so we don't lose them
                SmurfLevelInfoPopup peekPopup = popupService.GetPopup<SmurfLevelInfoPopup>(m_levelInfoPopupName);
                peekPopup.boosters.RememberToggles();

                //If booster is off and there is none left in inventory, toggle off and open the booster store popup and go to the front
                OpenAndSendToFrontBoosterStorePopup(BoosterType.SuperFill);
            }
            else
            {
                //Otherwise, flip the booster toggle on/off
                startWithSuperFill = !startWithSuperFill;

                SmurfLevelInfoPopup popup = popupService.GetPopup<SmurfLevelInfoPopup>(m_levelInfoPopupName);
                popup.boosters.superFillIsOn = startWithSuperFill;
                popup.boosters.superFillInvCount = SaveService.playerData.boosterInventory.GetQuantity(BoosterType.SuperFill);
            }
        }

        internal void UnbindFrom(SmurfLevelInfoPopup smurfLevelInfoPopup)
        {
            // Reverses the event subscriptions made in BindTo; buy-popup and video handlers are
            // left to CloseBoosterStorePopup.
            smurfLevelInfoPopup.boosters.SuperFillToggleRequested -= ToggleSuperFillBooster;
            smurfLevelInfoPopup.boosters.MoreBubblesRequested -= ToggleMoreBubblesBooster;
            smurfLevelInfoPopup.boosters.StarShowerToggleRequested -= ToggleStarShowerBooster;
            smurfLevelInfoPopup.IntroStartEvent -= SmurfLevelInfoPopupOnIntroStartEvent;
        }

        #region Configs
        /// <summary>
        /// The startWith properties keep no state of their own; each get and set goes to the
        /// "startBoosters" set in the level configuration.
        /// </summary>
        private bool startWithSuperFill
        {
            get { return LevelConfigHasStartingBooster(BoosterType.SuperFill); }
            set { LevelConfigSetStartingBoosterUse(BoosterType.SuperFill, useOnLevelStart: value); }
        }

        /// <summary>
        /// Uses the same configuration set; neither the Toggle methods nor Finish change it.
        /// </summary>
        public bool startWithQueueExtend
        {
            get { return LevelConfigHasStartingBooster(BoosterType.QueueExtend); }
            set { LevelConfigSetStartingBoosterUse(BoosterType.QueueExtend, useOnLevelStart: value); }
        }

        internal void Finish()
        {
            // Clears the three boosters this helper toggles; QueueExtend is left as it is.
            startWithStarShower = false;
            startWithSuperFill = false;
            startWithMoreBubbles = false;
        }

        public bool startWithMoreBubbles
        {
            get { return LevelConfigHasStartingBooster(BoosterType.MoreBubbles); }
            set { LevelConfigSetStartingBoosterUse(BoosterType.MoreBubbles, useOnLevelStart: value); }
        }

        public bool startWithStarShower
        {
            get { return LevelConfigHasStartingBooster(BoosterType.StarShower); }
            set { LevelConfigSetStartingBoosterUse(BoosterType.StarShower, useOnLevelStart: value); }
        }

        /// <summary>
        /// Live inventory counts, read on every access.
        /// </summary>
        public int moreBubblesQuantity { get { return SaveService.playerData.boosterInventory.GetQuantity(BoosterType.MoreBubbles); } }

        public int starShowerQuantity { get { return SaveService.playerData.boosterInventory.GetQuantity(BoosterType.StarShower); } }

        public int superFillQuantity { get { return SaveService.playerData.boosterInventory.GetQuantity(BoosterType.SuperFill); } }

        private bool LevelConfigHasStartingBooster(BoosterType boosterType)
        {
            string LEVEL_CONFIG_KEY = "startBoosters";
            // Read fresh on each call, under the same key the setter and ClearPrelevelBoosters
            // use.
            HashSet<BoosterType> configValue = BaseGameInitializer.GetLevelConfiguration<HashSet<BoosterType>>(LEVEL_CONFIG_KEY, null);
            // No stored set means no starting boosters.
            if (configValue == null)
            {
                return false;
            }

            return configValue.Contains(boosterType);
        }

        private void LevelConfigSetStartingBoosterUse(BoosterType boosterType, bool useOnLevelStart = true)
        {
            string LEVEL_CONFIG_KEY = "startBoosters";
            HashSet<BoosterType> configValue = BaseGameInitializer.GetLevelConfiguration<HashSet<BoosterType>>(LEVEL_CONFIG_KEY, null);
            if (configValue == null)
            {
                // Example: with no stored set, enabling SuperFill creates {SuperFill} and stores
                // it; disabling a booster not in the set writes the set back unchanged.
                configValue = new HashSet<BoosterType>();
            }

            if (useOnLevelStart && !configValue.Contains(boosterType))
            {
                configValue.Add(boosterType);
            }
            else if (!useOnLevelStart && configValue.Contains(boosterType))
            {
                configValue.Remove(boosterType);
            }

            // Written back on every call, which also stores a newly created set.
            BaseGameInitializer.SetLevelConfiguration(LEVEL_CONFIG_KEY, configValue);
        }

        private void ClearPrelevelBoosters()
        {
            BaseGameInitializer.SetLevelConfiguration("startBoosters", new HashSet<BoosterType>());
        }
        #endregion
    }
}
