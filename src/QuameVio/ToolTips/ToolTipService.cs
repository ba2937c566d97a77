/*
 * Tooltips are children of the service, looked up by name and shown by activating them through
 * OnOpen.
 */
using QuameVio.Frameworks.Localization;
using UnityEngine;

namespace QuameVio.ToolTips
{
    /// <summary>A short note shown over the game; the tooltip service holds them as its children.</summary>
    public class ToolTip : MonoBehaviour
    {
        protected internal virtual void OnOpen()
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>A tooltip of one localized text.</summary>
    public class ToolTipText : ToolTip
    {
        public BaseLocalizer toolTipText;

        /// <summary>
        /// Activates first, then refreshes the localized text on every open.
        /// </summary>
        protected internal override void OnOpen()
        {
            base.OnOpen();
            toolTipText.RefreshText();
        }
    }

    public class ToolTipService : MonoBehaviour
    {
        public static ToolTipService instance;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Searches direct children by name only, and returns null if no child matches or the child
        /// has no T component.
        /// </summary>
        public T GetToolTip<T>(string toolTipName) where T : ToolTip
        {
            Transform child = transform.Find(toolTipName);
            return child == null ? null : child.GetComponent<T>();
        }

        public void Open(ToolTip toolTip)
        {
            toolTip.OnOpen();
        }

        /// <summary>
        /// Moves the tooltip in world space before OnOpen, so it appears already in place.
        /// </summary>
        public void OpenAt(ToolTip toolTip, Vector3 position)
        {
            toolTip.transform.position = position;
            toolTip.OnOpen();
        }
    }
}
