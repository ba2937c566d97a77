using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.ExampleProject
{
    /// <summary>
    /// The popup shown before a level: its header names the level unless a mode writes its own.
    /// </summary>
    public class LevelInfoPopup : ClosePopup
    {
        [SerializeField] private Text m_levelHeaderText;

        private int m_levelIndex;

        public int levelIndex
        {
            get { return m_levelIndex; }
            set
            {
                m_levelIndex = value;
                UpdateLevelHeaderText(string.Format(Localization.GetText("Level_Header"), value + 1));
            }
        }

        protected void UpdateLevelHeaderText(string text)
        {
            m_levelHeaderText.text = text;
        }
    }

    /// <summary>Whether a scene is being loaded behind the loading screen.</summary>
    public static class LoadingScreen
    {
        public static bool isLoading;
    }
}
