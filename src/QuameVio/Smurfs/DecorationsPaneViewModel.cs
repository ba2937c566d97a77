/*
 * Serves the decorations pane from the player's saved data and saves after every change. Each
 * GetDecorationsForLocation call rebuilds every item's state from that data, so nothing is cached
 * between calls. The unseen count, the recently unlocked id and the clearing of new marks all go
 * through NewDecorations, so they always agree. The info and pane-loaded actions come from whoever
 * builds the model, and they run only when they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuameVio.Smurfs.Collection;
using QuameVio.ToolTips;
using QuameVio.Windowing;
using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>A decoration of the collection: where it goes, what it costs and when it opens.</summary>
    public class DecorationData
    {
        public string id;
        public string nameLocalizationId;
        public string locationId;
        public int price;
        public int requiredLevelNumber;
        public bool isPurchaseable;
        public bool isRainbowChestable;
        public bool isQuestObject;
    }

    public interface IDecorationDetailViewModel
    {
        DecorationData NpcData { get; }
        int NpcPrice { get; }
        void BuyButtonClick();
        void CancelButtonClick();
        void ShowNotEnoughCurrency(Vector3 position);
        bool CanUserPurchase();
    }

    public interface IDecorationsPaneViewModel
    {
        void InfoButtonClicked();
        bool IsStoreFTUEShown();
        string GetCurrentLocation();
        bool IsLocationUnlocked(string locationId);
        int GetUnseenNpcCountForLocation(string locationId);
        void HandleTabClickedEvent(string locationId);
        List<DecorationsPaneViewModel.DecorationItemData> GetDecorationsForLocation(string locationId);
        string GetRecentlyUnlockedId(string locationId);
        void ClearRecentlyUnlockedId(string locationId);
        void PlaceDecoration(Vector3 position, string decorationId);
        void BuyDecoration(DecorationsPaneViewModel.DecorationItemData itemData, Vector3 position);
        void ShowNotEnoughCurrency(Vector3 position);
        void PaneLoaded();
    }

    /// <summary>
    /// The decorations shop over the player's data: a location opens at its level (or when the
    /// player has it), a decoration at its own level inside an open location. New decorations are
    /// the open ones the player has not seen yet.
    /// </summary>
    public class DecorationsPaneViewModel : BaseViewModel, IDecorationsPaneViewModel
    {
        public class DecorationItemData
        {
            public string decorationId;
            public DecorationData decorationData;
            public int npcItemPrice;
            /// <summary>
            /// unlockedNPCs holds one entry per stored copy, so a decoration bought twice has a
            /// count of 2.
            /// </summary>
            public int quantityStored;
            public bool isStored;
            public bool isUnlocked;
            public bool isBuyable;
            public bool isQuestObject;
            /// <summary>
            /// True once the id is in decorationsSeenInventory, which ClearRecentlyUnlockedId
            /// fills.
            /// </summary>
            public bool isSeenByPlayer;
        }

        private readonly List<DecorationData> m_decorations;
        private readonly Action m_infoButtonAction;
        private readonly Action m_paneLoadedAction;

        public DecorationsPaneViewModel(List<DecorationData> decorations, Action infoButtonAction, Action paneLoadedAction)
        {
            m_decorations = decorations;
            m_infoButtonAction = infoButtonAction;
            m_paneLoadedAction = paneLoadedAction;
        }

        private static SmurfsPlayerData PlayerData
        {
            get { return SmurfsSaveService.Instance.playerData; }
        }

        /// <summary>
        /// A level counts as reached when it is at most the next one to play. With
        /// highestLevelCompletedIndex 4, a requirement of 5 passes (4 + 1 &gt;= 5) and a
        /// requirement of 6 does not.
        /// </summary>
        private static bool IsLevelReached(int levelNumber)
        {
            return PlayerData.highestLevelCompletedIndex + 1 >= levelNumber;
        }

        public void InfoButtonClicked()
        {
            if (m_infoButtonAction != null)
            {
                m_infoButtonAction();
            }
        }

        public bool IsStoreFTUEShown()
        {
            return PlayerData.smurfberryDecorationsFTUEShown;
        }

        public string GetCurrentLocation()
        {
            return PlayerData.CurrentCollectionLocationId;
        }

        public bool IsLocationUnlocked(string locationId)
        {
            var location = CollectionLocationDatabase.Instance.GetLocationData(locationId);
            // The player's own unlock list wins over the level rule. A location missing from the
            // database has no value, so only that list can open it.
            return PlayerData.UnlockedCollectionLocations.Contains(locationId) || location.HasValue && IsLevelReached(location.Value.RequiredLevelNumber);
        }

        private IEnumerable<DecorationData> NewDecorations(string locationId)
        {
            // Builds the full item list and keeps the open, unseen items. A decoration in a closed
            // location is never new, whatever its own level.
            return GetDecorationsForLocation(locationId).Where(d => d.isUnlocked && !d.isSeenByPlayer).Select(d => d.decorationData);
        }

        public int GetUnseenNpcCountForLocation(string locationId)
        {
            return NewDecorations(locationId).Count();
        }

        /// <summary>
        /// The chosen tab becomes the current location, which GetCurrentLocation returns and
        /// BuyDecoration compares with the pinned quest's location.
        /// </summary>
        public void HandleTabClickedEvent(string locationId)
        {
            PlayerData.CurrentCollectionLocationId = locationId;
            SmurfsSaveService.Instance.Save(false);
        }

        public List<DecorationItemData> GetDecorationsForLocation(string locationId)
        {
            var isLocationUnlocked = IsLocationUnlocked(locationId);
            // Items keep the order of the list given to the constructor.
            return m_decorations.Where(d => d.locationId == locationId).Select(d =>
            {
                // Counts duplicates, one per stored copy.
                var quantity = PlayerData.unlockedNPCs.Count(id => id == d.id);
                // A decoration opens only inside an open location. If the location is open and
                // highestLevelCompletedIndex is 2, a decoration needing level 3 is unlocked and
                // one needing level 4 is not.
                var isUnlocked = isLocationUnlocked && IsLevelReached(d.requiredLevelNumber);
                return new DecorationItemData
                {
                    decorationId = d.id,
                    decorationData = d,
                    npcItemPrice = d.price,
                    quantityStored = quantity,
                    isStored = quantity > 0,
                    isUnlocked = isUnlocked,
                    isBuyable = isUnlocked && d.isPurchaseable,
                    isQuestObject = d.isQuestObject,
                    isSeenByPlayer = PlayerData.decorationsSeenInventory.Contains(d.id)
                };
            }).ToList();
        }

        public string GetRecentlyUnlockedId(string locationId)
        {
            // The first new decoration in list order, or null when the location has none.
            var decoration = NewDecorations(locationId).FirstOrDefault();
            return decoration == null ? null : decoration.id;
        }

        public void ClearRecentlyUnlockedId(string locationId)
        {
            // The ids are collected into a list before they are added, so the query that reads
            // decorationsSeenInventory finishes before that list changes. Afterwards the
            // location's unseen count is 0 and GetRecentlyUnlockedId returns null until another
            // decoration opens.
            PlayerData.decorationsSeenInventory.AddRange(NewDecorations(locationId).Select(d => d.id).ToList());
            SmurfsSaveService.Instance.Save(false);
        }

        /// <summary>A stored decoration goes out of the store onto the placemat.</summary>
        public void PlaceDecoration(Vector3 position, string decorationId)
        {
            // Remove takes out a single copy, so a stored count of 2 drops to 1.
            PlayerData.unlockedNPCs.Remove(decorationId);
            // A null npcs array is treated as empty. The id is appended into a new array, so
            // placing the same decoration twice lists it twice.
            PlayerData.placematPositions.npcs = (PlayerData.placematPositions.npcs ?? new string[0]).Concat(new[] { decorationId }).ToArray();
            SmurfsSaveService.Instance.Save(false);
        }

        /// <summary>
        /// Stores the bought decoration; a quest decoration bought in the pinned quest's location
        /// counts towards that quest.
        /// </summary>
        public void BuyDecoration(DecorationItemData itemData, Vector3 position)
        {
            // The copy is stored before the quest check, so it is kept whether or not the quest
            // counts it.
            PlayerData.unlockedNPCs.Add(itemData.decorationId);
            var quest = PinnedQuestsManager.GetActiveEvent();
            // Counts only a quest object bought while the current tab location equals the pinned
            // event's location. The quest is a nullable value, which is why .Value is used.
            if (itemData.isQuestObject && quest != null && PlayerData.CurrentCollectionLocationId == quest.Value.LocationId)
            {
                // The first purchase for a quest creates its status at progress 0, and the
                // increment below makes it 1.
                var status = PlayerData.currentQuestStatusList.Find(s => s.id == quest.Value.Id);
                if (status == null)
                {
                    status = new QuestStatus { id = quest.Value.Id };
                    PlayerData.currentQuestStatusList.Add(status);
                }
                status.progress++;
            }
            SmurfsSaveService.Instance.Save(false);
        }

        public void ShowNotEnoughCurrency(Vector3 position)
        {
            // Opens the tooltip looked up by name at the given position.
            ToolTipService.instance.OpenAt(ToolTipService.instance.GetToolTip<ToolTip>("NotEnoughCurrencyToolTip"), position);
        }

        public void PaneLoaded()
        {
            if (m_paneLoadedAction != null)
            {
                m_paneLoadedAction();
            }
        }
    }
}
