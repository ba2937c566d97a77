using UnityEngine.UI;

namespace QuameVio.ToolTips
{
    /// <summary>Progress of a quest, from one count to the next out of its total.</summary>
    public struct QuestProgressToolTipData
    {
        public readonly int previousProgress;
        public readonly int currentProgress;
        public readonly int totalProgress;
        public readonly string titleLocKey;

        public QuestProgressToolTipData(int previousProgress, int currentProgress, int totalProgress, string titleLocKey)
        {
            this.previousProgress = previousProgress;
            this.currentProgress = currentProgress;
            this.totalProgress = totalProgress;
            this.titleLocKey = titleLocKey;
        }
    }

    /// <summary>Shows a quest's title and its progress as "current/total".</summary>
    public class QuestProgressToolTip : ToolTip
    {
        public Text titleText;
        public Text progressText;

        public void InitData(QuestProgressToolTipData data)
        {
            titleText.text = Frameworks.Localization.Localization.GetText(data.titleLocKey);
            progressText.text = data.currentProgress + "/" + data.totalProgress;
        }
    }
}
