using System.Collections.Generic;

namespace QuameVio.Smurfs
{
    /// <summary>A pinned quest: buy PinnedQuestAmount quest decorations while in its location.</summary>
    public struct PinnedQuestData
    {
        public string Id;
        public string LocationId;
        public int PinnedQuestAmount;
        public string QuestTitleLocKey;
    }

    /// <summary>
    /// The pinned quests on offer; the player's current one is named by currentPinnedQuestId, and
    /// its progress is kept in the player's quest status list.
    /// </summary>
    public static class PinnedQuestsManager
    {
        public static readonly List<PinnedQuestData> quests = new List<PinnedQuestData>();

        /// <summary>The player's current pinned quest, or null when there is none.</summary>
        public static PinnedQuestData? GetActiveEvent()
        {
            var index = quests.FindIndex(q => q.Id == SmurfsSaveService.Instance.playerData.currentPinnedQuestId);
            return index < 0 ? (PinnedQuestData?)null : quests[index];
        }

        public static float GetProgressForQuest(PinnedQuestData quest)
        {
            var status = SmurfsSaveService.Instance.playerData.currentQuestStatusList.Find(s => s.id == quest.Id);
            return status == null ? 0 : status.progress;
        }
    }
}
