using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Popups
{
    /// <summary>
    /// Shows the game's popups, which are its children, and the loading indicator over them. A
    /// popup sent to the front opens over the others; when the front popup closes, the one behind
    /// it comes to the front and runs its intro again.
    /// </summary>
    public class NewPopupService : MonoBehaviour, IPopupService
    {
        public static NewPopupService Instance;

        private readonly List<IPopup> m_queue = new List<IPopup>();

        public bool LoadingIndicatorVisible { get; set; }

        private void Awake()
        {
            Instance = this;
        }

        public T GetPopup<T>(string popupName) where T : class, IPopup
        {
            Transform child = transform.Find(popupName);
            return child == null ? null : child.GetComponent<T>();
        }

        public void OpenAndGoToFrontOfQueue(IPopup popup)
        {
            m_queue.Remove(popup);
            m_queue.Insert(0, popup);
            popup.Open();
        }

        public void ClosePopup(IPopup popup)
        {
            int index = m_queue.IndexOf(popup);
            if (index < 0)
            {
                return;
            }
            m_queue.RemoveAt(index);
            popup.Close();
            if (index == 0 && m_queue.Count > 0)
            {
                m_queue[0].Open();
            }
        }
    }
}
