using System;

namespace QuameVio.Services
{
    /// <summary>
    /// Tells whoever shows network errors that a service could not be reached; retry is what to
    /// run if the player tries again.
    /// </summary>
    public static class NetworkServiceErrorHandler
    {
        public static event Action<Action> GenericNoInternetEvent;

        public static void CallGenericNoInternetEvent(Action retry)
        {
            if (GenericNoInternetEvent != null)
            {
                GenericNoInternetEvent(retry);
            }
        }
    }
}
