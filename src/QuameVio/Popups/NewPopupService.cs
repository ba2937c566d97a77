using UnityEngine;

namespace QuameVio.Popups
{
    /// <summary>
    /// Shows the game's popups and the loading indicator over them.
    /// </summary>
    public class NewPopupService : MonoBehaviour
    {
        public static NewPopupService Instance;

        public bool LoadingIndicatorVisible { get; set; }

        private void Awake()
        {
            Instance = this;
        }
    }
}
