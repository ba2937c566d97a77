// Remote settings, local notification and messaging jobs: creates the services the game's start
// scene holds, then feeds them the user's files as the messaging service would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Agasper.Notification;
using QuameVio.Popups;
using QuameVio.Services;
using QuameVio.Smurfs;
using Sony;
using SwrveUnity;
using SwrveUnity.Messaging;
using UnityEngine;

public static partial class Program
{
    private static void RegisterServiceJobs()
    {
        // An optional .json resources file comes first. Typed queries follow it.
        Add("constants", "[resources.json] [int:KEY | float:KEY | string:KEY | iap:PRODUCT_ID | version:BUILD_VERSION ...]", RunConstants);
        Add("notify", "<playerdata.json> [hours left in the running challenge]", args =>
        {
            // The player data is loaded for its effect only, and the returned service is not kept.
            LoadPlayer(Arg(args, 0, "player data file"));
            if (args.Length > 1)
                ActiveChallengeData.timeRemaining = TimeSpan.FromHours(ParseFloat(args[1]));
            // Both lists are cleared first, so the printout shows only what this Init cancels and
            // schedules.
            LocalNotification.Pending.Clear();
            LocalNotification.Cancelled.Clear();
            new GameObject("Notifications").AddComponent<LocalNotifications>().Init();
            Console.WriteLine("cancelled: " + string.Join(", ", LocalNotification.Cancelled));
            foreach (var n in LocalNotification.Pending)
                Console.WriteLine("scheduled " + n.id + " in " + (int)n.delay.TotalMinutes + " min: " + n.title + " - " + n.message);
        });
        Add("swrve", "message <format.json> | button <action> | push <json> [opened]", RunSwrve);
    }

    /// <summary>The services that read the remote settings, as the start scene holds them.</summary>
    public static void StartServices()
    {
        var services = new GameObject("Services");
        // The instance is assigned before the other services are added. GameConstants.Init and
        // Advertising.Init therefore run with it already set.
        SwrveComponent.Instance = services.AddComponent<SwrveComponent>();
        services.AddComponent<GameConstants>().Init();
        services.AddComponent<AdService>();
        services.AddComponent<Advertising>().Init();
        services.AddComponent<NewPopupService>();
    }

    public static SmurfsSaveService LoadPlayer(string path)
    {
        if (!File.Exists(path))
            throw new FileNotFoundException("no player data file " + path);
        // The game keeps its save in its own folder: the given file is copied there first.
        string savePath = Path.Combine(Application.persistentDataPath, "playerdata.json");
        // CreateDirectory does nothing if the folder exists. File.Copy overwrites any copy left by
        // an earlier run.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.Copy(path, savePath, true);
        var saveService = new GameObject("SaveService").AddComponent<SmurfsSaveService>();
        saveService.Init(savePath);
        return saveService;
    }

    private static void RunConstants(string[] args)
    {
        StartServices();
        // The first argument counts as the resources file only if it ends in .json, in any case.
        // Otherwise every argument is a query. For example, "constants int:LIVES" prints the
        // defaults only.
        string file = args.Length > 0 && args[0].EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? args[0] : null;
        string[] queries = file == null ? args : args.Skip(1).ToArray();
        // Version queries are applied before anything prints, and the last one wins. GetMaxLevel
        // is then reported for that version.
        foreach (var query in queries.Where(q => q.StartsWith("version:")))
            Application.version = query.Substring("version:".Length);
        Console.WriteLine("defaults:");
        PrintConstants(queries);
        if (file == null)
            return;
        if (!File.Exists(file))
            throw new FileNotFoundException("no resources file " + file);
        SwrveComponent.Instance.SDK.ResourceManager.LoadFile(file);
        // The handler is attached before the update is triggered, so an event raised by that
        // update is printed.
        GameConstants.ConstantsLoadedEvent += () => Console.WriteLine("ConstantsLoadedEvent");
        GameConstants.OnSwrveResourcesUpdated();
        Console.WriteLine("after " + file + ": ConstantsLoaded " + GameConstants.ConstantsLoaded);
        PrintConstants(queries);
    }

    private static void PrintConstants(string[] queries)
    {
        foreach (var query in queries)
        {
            // The key is everything after the first colon. For a query with no colon, IndexOf
            // gives -1, so the key is the whole query, and the query then falls through to the
            // unknown-query error.
            string key = query.Substring(query.IndexOf(':') + 1);
            if (query.StartsWith("int:"))
                Console.WriteLine("  GetInt(" + key + ") = " + GameConstants.GetInt(key));
            else if (query.StartsWith("float:"))
                Console.WriteLine("  GetFloat(" + key + ") = " + GameConstants.GetFloat(key).ToString(CultureInfo.InvariantCulture));
            else if (query.StartsWith("string:"))
                Console.WriteLine("  GetString(" + key + ") = " + GameConstants.GetString(key));
            else if (query.StartsWith("iap:"))
            {
                IapResource info = GameConstants.GetInfoForIap(key);
                Console.WriteLine("  GetCoinQuantityForIap(" + key + ") = " + GameConstants.GetCoinQuantityForIap(key)
                    + ", GetInfoForIap: " + (info == null ? "null" : info.skuSuffix + " " + info.coinAmount + " coins, banner " + info.saleBanner + ", discount " + info.discount));
            }
            else if (!query.StartsWith("version:"))
                throw new ArgumentException("unknown query " + query);
        }
        Console.WriteLine("  GetMaxLevel() = " + GameConstants.GetMaxLevel() + " for version " + Application.version);
        NotificationRules rules = GameConstants.NotificationRules;
        Console.WriteLine("  notifications: 4hrRetention " + rules.allow4hrRetention + ", heartsRefilled " + rules.allowHeartsRefilled);
        if (GameConstants.iamSaleInfo != null)
            Console.WriteLine("  sale: " + GameConstants.iamSaleInfo.startDate + " to " + GameConstants.iamSaleInfo.endDate + ", max purchases " + GameConstants.iamSaleInfo.maxPurchases);
        if (GameConstants.StoreBannerInfos != null)
            Console.WriteLine("  store banners: " + string.Join(", ", GameConstants.StoreBannerInfos));
    }

    private static void RunSwrve(string[] args)
    {
        switch (Arg(args, 0, "message, button or push"))
        {
            case "message":
                string path = Arg(args, 1, "message format file");
                var format = new SwrveMessageFormat();
                // The file is a JSON array of strings, and each string becomes one button's
                // action. For example, ["a","b"] gives two buttons.
                foreach (var action in JsonSerializer.Deserialize<string[]>(File.ReadAllText(path)))
                    format.Buttons.Add(new SwrveButton { Action = action });
                var listener = new SwrveMessageListener();
                // The same format is shown and then dismissed. The message status and the input
                // blocking are printed after each step.
                listener.OnShow(format);
                Console.WriteLine("shown: " + IAM.InAppMessageStatus + ", input blocked " + IAMBlocker.IsBlocking);
                listener.OnDismiss(format);
                Console.WriteLine("dismissed: " + IAM.InAppMessageStatus + ", input blocked " + IAMBlocker.IsBlocking);
                break;
            case "button":
                new SwrveButtonListener().OnAction(Arg(args, 1, "action"));
                Console.WriteLine("saved deeplink: " + Deeplinks.savedDeeplink);
                break;
            case "push":
                // The notification's values come back as JsonElement objects. A third argument
                // "opened" takes the opened-from-notification path, and any other case is handled
                // as received.
                var json = JsonSerializer.Deserialize<Dictionary<string, object>>(Arg(args, 1, "notification JSON"));
                var push = new SwrvePushNotificationListener();
                if (args.Length > 2 && args[2] == "opened")
                    push.OnOpenedFromPushNotification(json);
                else
                    push.OnNotificationReceived(json);
                // "none" is printed when no deeplink was saved. The button case prints the raw
                // value instead.
                Console.WriteLine("saved deeplink: " + (Deeplinks.savedDeeplink ?? "none"));
                break;
            default:
                throw new ArgumentException("swrve takes message, button or push");
        }
    }
}
