/*
 * Tests drive one shared purchase service, opened once per process with two priced packs, and step
 * the engine loop frame by frame until the asynchronous callbacks arrive. Whether the local store
 * charges a purchase is a static switch. The constructor turns it off before every test, and paid
 * tests turn it on. Receipt checks hit a ReceiptCheckServer built on the invoke URL's host with
 * either a wrong or the expected signing key. Other tests cover rewarded-video view counting
 * against display rules, and the coin store popup granting coins from a resource file.
 */
using System;
using QuameVio.Purchasing;
using QuameVio.Services;
using QuameVio.Smurfs;
using ReceiptCheck;
using Sony;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
    private const string Pack = "com.example.bubblestore.coinpack1";
    private const string Pack2 = "com.example.bubblestore.coinpack2";
    /// <summary>
    /// Static so the store, once opened, survives across test instances; the constructor's null
    /// check keeps a second test from opening it again.
    /// </summary>
    private static BasePurchaseServiceInitializer s_runner;

    public StoreTests()
    {
        // The purchase service is one instance for the process: the store opens once.
        if (s_runner == null)
            s_runner = Program.OpenStore(new[] { Pack + "=0.99", Pack2 + "=1.99" });
        // xUnit builds a new instance per test, so every test starts with unpaid purchases unless
        // it switches payment on itself.
        LocalStore.PaysPurchases = false;
    }

    /// <summary>
    /// Starts a purchase and steps at most 10 frames, stopping early once the callback sets
    /// success. If no callback arrives, success.Value throws and the test fails there.
    /// </summary>
    private static (bool success, Action fulfill) Buy(string sku)
    {
        bool? success = null;
        Action fulfill = null;
        PurchaseService.Instance.PurchaseProduct(sku, (s, p, ok, f) => { success = ok; fulfill = f; });
        for (int frame = 0; frame < 10 && success == null; frame++)
            EngineLoop.Step();
        return (success.Value, fulfill);
    }

    [Fact]
    public void StoreListsPricesAndAnswersPurchasesUnpaid()
    {
        Assert.Equal("$0.99", PurchaseService.Instance.GetProductPrice(Pack));
        Assert.True(PurchaseService.Instance.PurchaseEnabled());
        var (success, fulfill) = Buy(Pack);
        Assert.False(success);
        Assert.Null(fulfill);
        // An SKU not among the opened packs is refused too.
        Assert.False(Buy("com.example.bubblestore.unsold").success);
    }

    [Fact]
    public void PaidPurchaseIsValidatedAndConfirmedOnlyWhenFulfilled()
    {
        LocalStore.PaysPurchases = true;
        string host = new Uri(Keys.LAMBDA_INVOC_URL).Host;
        // A failed receipt check frees the store for the next purchase.
        new ReceiptCheckServer(host, "other secret");
        Assert.False(Buy(Pack).success);
        // This server uses the key the client expects, so the same pack now validates and returns
        // a fulfil action.
        new ReceiptCheckServer(host, Keys.LAMBDA_SEC_SIG);
        var (success, fulfill) = Buy(Pack);
        Assert.True(success);

        // The store delivers another product while that purchase waits for the game.
        var store = (IStoreController)typeof(PurchaseService).GetField("StoreController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(PurchaseService.Instance);
        // Bypasses PurchaseProduct to mimic a purchase the store delivers on its own. The loop
        // waits until it shows up among unfulfilled products.
        store.InitiatePurchase(Pack2);
        for (int frame = 0; frame < 10 && PurchaseService.Instance.GetUnfulfilledProducts().Count == 0; frame++)
            EngineLoop.Step();
        // Assert.Single requires exactly one pending product. Fulfilling it does not release the
        // first Pack purchase, which still waits for its own fulfil call.
        PurchaseService.Instance.FulfillUnfulfilled(Assert.Single(PurchaseService.Instance.GetUnfulfilledProducts()));
        // Until the game fulfils, no other purchase may start.
        Assert.False(Buy(Pack).success);
        // Only this call frees the store, which is why the next Buy succeeds. The final fulfil
        // leaves the store free for later tests.
        fulfill();
        (success, fulfill) = Buy(Pack);
        Assert.True(success);
        fulfill();
    }

    [Fact]
    public void ReceiptSignedWithAnotherSecretIsInvalid()
    {
        // Exercises verification without the store, and one frame is enough for the answer.
        var verification = new GameObject("v").AddComponent<IapVerification>();
        bool? valid = null;
        new ReceiptCheckServer(new Uri(Keys.LAMBDA_INVOC_URL).Host, "other secret");
        verification.Verify(Pack, "token", ok => valid = ok);
        EngineLoop.Step();
        Assert.False(valid);
        new ReceiptCheckServer(new Uri(Keys.LAMBDA_INVOC_URL).Host, Keys.LAMBDA_SEC_SIG);
        verification.Verify(Pack, "token", ok => valid = ok);
        EngineLoop.Step();
        Assert.True(valid);
    }

    [Fact]
    public void RewardedVideoCountsViewsUpToTheDailyCap()
    {
        // Level 20 clears the minimumLevel of 5 set in the display rules.
        Program.LoadPlayer(ServiceTests.WriteTemp("{\"lastLevelCompleted\": 20}"));
        Program.StartServices();
        new GameObject("audio").AddComponent<AudioManager>();
        SmurfsSaveService.cloudSyncSuccessful = true;
        Advertising.SetDisplayRules(new AdDisplayRules { allowOutOfHearts = true, sharedViewsPerDay = 2, minimumLevel = 5 });
        int finished = 0;
        // No frames are stepped, so the view must be counted within the call.
        Advertising.PlayRewardedVideo(AdLocation.OUTOFHEARTS, "hearts", watched => finished++);
        Assert.Equal(1, SmurfsSaveService.Instance.playerData.rvViewsToday);
        // The shared timer of 0 minutes still needs the clock to pass the last view.
        SmurfsSaveService.Instance.playerData.rvLastViewTime = DateTimeOffset.Now.AddMinutes(-1);
        Assert.True(Advertising.IsPlacementReady(AdLocation.OUTOFHEARTS));
        Advertising.PlayRewardedVideo(AdLocation.OUTOFHEARTS, "hearts", watched => finished++);
        // Pushes the timer back again, so that at the next asserts only the shared cap of 2 views
        // makes both placements unready.
        SmurfsSaveService.Instance.playerData.rvLastViewTime = DateTimeOffset.Now.AddMinutes(-1);
        Assert.Equal(2, finished);
        Assert.False(Advertising.IsPlacementReady(AdLocation.OUTOFHEARTS));
        Assert.False(Advertising.IsPlacementReady(AdLocation.SECONDCHANCE));

        // A skipped video counts no view but gives the music back.
        AudioManager.instance.SetBackgroundMusicVolume(0.7f);
        // The next video is skipped. Its callback still runs (finished becomes 3), but
        // rvViewsToday stays at 2 and the 0.7 music volume is restored.
        UnityEngine.Object.FindObjectOfType<AdService>().viewerWatchesToEnd = false;
        Advertising.PlayRewardedVideo(AdLocation.OUTOFHEARTS, "hearts", watched => finished++);
        Assert.Equal((3, 2, 0.7f), (finished, SmurfsSaveService.Instance.playerData.rvViewsToday, AudioManager.instance.bgmVolume));
    }

    [Fact]
    public void CoinStoreGrantsThePackOnlyWhenPaid()
    {
        // 100 starting coins plus the 500-coin pack gives the 600 asserted below.
        string player = ServiceTests.WriteTemp("{\"coinTransactions\": {\"start\": 100}}");
        string resources = ServiceTests.WriteTemp("{\"COINPACK1\": {\"sku\": \"coinpack1\", \"amount\": 500}}");
        var popup = Program.OpenCoinStore(resources, player);
        var results = new System.Collections.Generic.List<string>();
        popup.PurchaseSuccessful += sku => results.Add("paid");
        popup.PurchaseFailed += (sku, error) => results.Add(error);
        var pack = Array.Find(popup.GetComponentsInChildren<Pickle.MivilinPurchasingButton>(), b => b.Sku == Pack && b.gameObject.activeInHierarchy);
        var click = pack.transform.Find("m_button").GetComponent<UnityEngine.UI.Button>().onClick;

        // Payment is still off from the constructor, so this click reports "Error" through
        // PurchaseFailed.
        click.Invoke();
        for (int frame = 0; frame < 5; frame++)
            EngineLoop.Step();
        LocalStore.PaysPurchases = true;
        click.Invoke();
        for (int frame = 0; frame < 5; frame++)
            EngineLoop.Step();

        // The failed click comes first and adds no history entry; only the paid one is recorded.
        Assert.Equal(new[] { "Error", "paid" }, results);
        Assert.Equal(600, SmurfInventory.coinCount);
        Assert.Single(SmurfsSaveService.Instance.playerData.iapPurchaseHistory);
        // The remote settings load once a session: the other tests start before it.
        typeof(GameConstants).GetProperty("ConstantsLoaded").SetValue(null, false);
    }
}
