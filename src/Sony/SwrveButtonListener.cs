/*
 * Passes each custom button action from an in-app message straight to Deeplinks.Process.
 */
using UnityEngine;

namespace Sony
{
    public class SwrveButtonListener : SwrveUnity.Messaging.ISwrveCustomButtonListener
    {
        #region ISwrveCustomButtonListener implementation
        public void OnAction(string customAction)
        {
            Deeplinks.Process(customAction);
        }
        #endregion

    }

}
