// Stand-in for the Swrve SDK: the component and SDK instance, the remote resources (read from a
// JSON file the user gives: {"RESOURCE": {"attribute": value, ...}, ...}) and the messaging and
// push listener types. No network.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using SwrveUnity.ResourceManager;

namespace SwrveUnity
{
    public class SwrveComponent : UnityEngine.MonoBehaviour
    {
        public static SwrveComponent Instance;
        public SwrveSDK SDK = new SwrveSDK();
    }

    public class SwrveSDK
    {
        public SwrveResourceManager ResourceManager = new SwrveResourceManager();
    }

    public interface ISwrvePushNotificationListener
    {
        void OnNotificationReceived(Dictionary<string, object> notificationJson);
        void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
    }
}

namespace SwrveUnity.ResourceManager
{
    public class SwrveResource
    {
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();

        public T GetAttribute<T>(string attributeName, T defaultValue)
        {
            string value;
            if (!Attributes.TryGetValue(attributeName, out value))
                return defaultValue;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class SwrveResourceManager
    {
        public Dictionary<string, SwrveResource> UserResources = new Dictionary<string, SwrveResource>();

        /// <summary>Replaces the resources with those of a JSON file; attribute values keep their text.</summary>
        public void LoadFile(string path)
        {
            // The real SDK fills these resources from what it downloads; here each load replaces
            // them with the file's contents.
            UserResources.Clear();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (JsonProperty resource in doc.RootElement.EnumerateObject())
                {
                    var r = new SwrveResource();
                    foreach (JsonProperty attribute in resource.Value.EnumerateObject())
                        r.Attributes[attribute.Name] = attribute.Value.ValueKind == JsonValueKind.String ? attribute.Value.GetString() : attribute.Value.GetRawText();
                    UserResources[resource.Name] = r;
                }
            }
        }

        public SwrveResource GetResource(string resourceId)
        {
            SwrveResource resource;
            return UserResources.TryGetValue(resourceId, out resource) ? resource : null;
        }

        public T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
        {
            SwrveResource resource = GetResource(resourceId);
            return resource == null ? defaultValue : resource.GetAttribute(attributeName, defaultValue);
        }
    }
}

namespace SwrveUnity.Messaging
{
    public class SwrveButton
    {
        public string Action;
    }

    public class SwrveMessageFormat
    {
        public List<SwrveButton> Buttons = new List<SwrveButton>();
    }

    public interface ISwrveMessageListener
    {
        void OnShow(SwrveMessageFormat format);
        void OnShowing(SwrveMessageFormat format);
        void OnDismiss(SwrveMessageFormat format);
    }

    public interface ISwrveCustomButtonListener
    {
        void OnAction(string customAction);
    }
}
