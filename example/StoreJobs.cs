// Purchase and ad jobs: the store is the stand-in in stubs/ (prices from the command line; it
// answers every purchase unpaid), the receipt-check server answers in process for the host in Keys.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Pickle;
using QuameVio.Popups;
using QuameVio.Purchasing;
using QuameVio.ServiceProxies;
using QuameVio.Services;
using QuameVio.Smurfs;
using ReceiptCheck;
using Sony;
using SwrveUnity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static partial class Program
{
    /// <summary>
    /// Registers the store, coinstore, verify and ads jobs with their usage texts.
    /// </summary>
    private static void RegisterStoreJobs()
    {
        Add("store", "<sku=price ...> [buy SKU]", args =>
        {
            // Arguments before "buy" are the priced skus, and the one after it is bought. For
            // example, "a=0.99 b=1.99 buy a" opens the store with two skus and buys a.
            var runner = OpenStore(args.TakeWhile(a => a != "buy").ToArray());
            if (args.Contains("buy"))
                Buy(runner, Arg(args, Array.IndexOf(args, "buy") + 1, "sku to buy"));
        });
        Add("coinstore", "<resources.json> <playerdata.json> <pack 0-5> <sku=price ...>", args =>
        {
            // Arguments from index 3 on are the skus. The store is opened before the coin store
            // popup, which needs it open.
            OpenStore(args.Skip(3).ToArray());
            var popup = OpenCoinStore(Arg(args, 0, "resources file"), Arg(args, 1, "player data file"));
            // Only active buttons are kept, in hierarchy order. The pack argument indexes this
            // array, and an index past its end throws.
            var buttons = popup.GetComponentsInChildren<MivilinPurchasingButton>().Where(b => b.gameObject.activeInHierarchy).ToArray();
            foreach (var button in buttons)
                Console.WriteLine(button.Sku + ": " + button.transform.Find("m_coinsText").GetComponent<Text>().text + " coins for " + button.transform.Find("m_priceText").GetComponent<Text>().text);
            buttons[ParseInt(args, 2)].transform.Find("m_button").GetComponent<Button>().onClick.Invoke();
            // Ten frames are given for the purchase answer to arrive before the coin count is
            // read.
            for (int frame = 0; frame < 10; frame++)
                EngineLoop.Step();
            Console.WriteLine("coins " + SmurfInventory.coinCount);
        });
        Add("verify", "<productId> <receipt token>", args =>
        {
            // The receipt-check server is constructed for the host of the configured URL. One
            // frame is then stepped so the verification answer can arrive.
            new ReceiptCheckServer(new Uri(Keys.LAMBDA_INVOC_URL).Host, Keys.LAMBDA_SEC_SIG);
            var verification = new GameObject("IapVerification").AddComponent<IapVerification>();
            verification.Init();
            verification.Verify(Arg(args, 0, "product id"), Arg(args, 1, "receipt token"), valid => Console.WriteLine("receipt " + (valid ? "valid" : "invalid")));
            EngineLoop.Step();
        });
        Add("ads", "<placement> <resources.json> <playerdata.json> [plays]", args =>
        {
            // The placement name is matched case-insensitively against AdLocation, and an unknown
            // name throws.
            var placement = (AdLocation)Enum.Parse(typeof(AdLocation), Arg(args, 0, "placement"), true);
            LoadPlayer(Arg(args, 2, "player data file"));
            StartServices();
            if (AudioManager.instance == null)
                new GameObject("AudioManager").AddComponent<AudioManager>();
            SwrveComponent.Instance.SDK.ResourceManager.LoadFile(Arg(args, 1, "resources file"));
            GameConstants.OnSwrveResourcesUpdated();
            // The start scene syncs the player with the cloud before ads are offered.
            var sync = new SavePlayerYieldable(new GameObject("Cloud").AddComponent<SmurfsDynamoDB>(), SmurfsSaveService.Instance.playerData);
            WaitFor(sync);
            SmurfsSaveService.cloudSyncSuccessful = sync.isSuccessful;
            // Plays defaults to one, and the loop stops at the first play whose placement is not
            // ready.
            int plays = args.Length > 3 ? ParseInt(args, 3) : 1;
            for (int i = 0; i < plays; i++)
            {
                // IsPlacementReady resets and saves the counters, so it is asked once a play.
                bool ready = Advertising.IsPlacementReady(placement);
                Console.WriteLine(placement + ": enabled " + Advertising.IsPlacementEnabled(placement) + ", ready " + ready);
                if (!ready)
                    break;
                Advertising.PlayRewardedVideo(placement, "reward", watched => Console.WriteLine("video finished, watched " + watched));
                var data = SmurfsSaveService.Instance.playerData;
                Console.WriteLine("views today " + data.rvViewsToday + ", collection views " + data.rvCollectionViews);
            }
        });
    }

    /// <summary>Opens the coin store popup with the packs of the remote settings (the store must be open).</summary>
    public static CoinStorePopup OpenCoinStore(string resources, string playerFile)
    {
        LoadPlayer(playerFile);
        StartServices();
        SwrveComponent.Instance.SDK.ResourceManager.LoadFile(resources);
        GameConstants.OnSwrveResourcesUpdated();
        // The store popup as the scene holds it: two layouts of six pack buttons.
        var popup = Build<CoinStorePopup>("CoinStorePopup", NewPopupService.Instance.transform);
        var grids = new Transform[2];
        for (int g = 0; g < grids.Length; g++)
        {
            grids[g] = new GameObject("grid" + g).transform;
            grids[g].SetParent(popup.transform, false);
            for (int i = 0; i < 6; i++)
                Build<MivilinPurchasingButton>("pack" + i, grids[g]).gameObject.SetActive(true);
        }
        SetSerialized(popup, "m_buttonGrids", grids);
        popup.PurchaseSuccessful += sku => Console.WriteLine("PurchaseSuccessful " + sku);
        popup.PurchaseFailed += (sku, error) => Console.WriteLine("PurchaseFailed " + sku + ": " + error);
        // The popup sits in the scene from the start, so its Start has run before it opens.
        popup.gameObject.SetActive(true);
        EngineLoop.Step();
        new CoinStoreFlowController().StartFlow(null);
        EngineLoop.Step();
        return popup;
    }

    /// <summary>Starts the purchase service on the stand-in store with the given sku=price list.</summary>
    public static BasePurchaseServiceInitializer OpenStore(string[] pricedSkus)
    {
        var runner = new GameObject("PurchaseRunner").AddComponent<BasePurchaseServiceInitializer>();
        var verification = runner.gameObject.AddComponent<IapVerification>();
        verification.Init();
        // The server is built for the same host that IapVerification uses, before the purchase
        // service starts.
        new ReceiptCheckServer(new Uri(Keys.LAMBDA_INVOC_URL).Host, Keys.LAMBDA_SEC_SIG);
        foreach (string pair in pricedSkus.Where(p => p.Contains('=')))
            LocalStore.Prices[pair.Split('=')[0]] = decimal.Parse(pair.Split('=')[1], CultureInfo.InvariantCulture);
        // Every argument's part before '=' becomes a sku, so a bare sku is passed to the service
        // without a price.
        string[] skus = pricedSkus.Select(p => p.Split('=')[0]).ToArray();
        PurchaseService.Instance.InitService(skus, "", verification, true, ok => Console.WriteLine("store initialized: " + ok), runner);
        foreach (string sku in skus)
            Console.WriteLine(sku + ": " + (PurchaseService.Instance.GetProductPrice(sku) ?? "not sold"));
        Console.WriteLine("PurchaseEnabled " + PurchaseService.Instance.PurchaseEnabled());
        return runner;
    }

    private static void Buy(BasePurchaseServiceInitializer runner, string sku)
    {
        // Set from the purchase callback, so the frame loop below ends as soon as the answer
        // comes, or after ten frames.
        bool answered = false;
        PurchaseService.Instance.PurchaseProduct(sku, (s, product, success, fulfill) =>
        {
            answered = true;
            Console.WriteLine("purchase " + s + ": success " + success + (fulfill == null ? ", nothing to fulfill" : ", fulfilling"));
            // Dispatch does nothing when fulfill is null, so a purchase without fulfillment still
            // completes here.
            fulfill.Dispatch();
        });
        for (int frame = 0; frame < 10 && !answered; frame++)
            EngineLoop.Step();
        // The count shows how many purchases remain unfulfilled once the callback has run.
        Console.WriteLine("unfulfilled: " + PurchaseService.Instance.GetUnfulfilledProducts().Count);
    }
}
