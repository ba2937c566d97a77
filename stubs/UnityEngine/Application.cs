// Stand-in for the Unity engine: the app's facts. The host sets them; here they default to a
// folder under the working directory.
namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Folder where the app keeps its own files between runs.</summary>
        public static string persistentDataPath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "PersistentData");
        /// <summary>The build's version text, as the host's build settings give it.</summary>
        public static string version = "1.0";
        /// <summary>Whether the device has a network; the host sets it.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The app's bundle id, as the host's build settings give it.</summary>
        public static string identifier = "com.example.bubblestore";
        /// <summary>False: the scripts run as on a device, not inside the editor.</summary>
        public static bool isEditor = false;
    }

    public enum AndroidActivityIndicatorStyle
    {
        DontShow,
        Large,
        InversedLarge,
        Small,
        InversedSmall
    }

    /// <summary>The device's own UI; here it only keeps the spinner style it was given.</summary>
    public static class Handheld
    {
        public static AndroidActivityIndicatorStyle activityIndicatorStyle { get; private set; }

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
        {
            activityIndicatorStyle = style;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class SystemInfo
    {
        /// <summary>The device's id; the host sets it, here the machine's name.</summary>
        public static string deviceUniqueIdentifier = System.Environment.MachineName;
    }
}
