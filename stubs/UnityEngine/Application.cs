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
