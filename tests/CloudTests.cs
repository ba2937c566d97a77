/*
 * These tests check the sign-in flow and the cloud player store. Requests to the sign-in host are
 * answered by an in-process accounts service, and each answer is recorded, so a test can count the
 * requests made. Log text is collected too. Each test gets a fresh temp folder as the cloud root.
 */
using System.Collections.Generic;
using System.IO;
using CloudStore;
using QuameVio.Smurfs;
using SignIn;
using UnityEngine;
using Xunit;

public class CloudTests
{
    private readonly List<string> answers = new List<string>();
    private readonly List<string> logged = new List<string>();

    public CloudTests()
    {
        EngineLoop.Reset();
        var accounts = new AccountsService();
        // Recording each answer lets the tests count requests and read their replies by index.
        WWW.RegisterHandler("accounts.us1.gigya.com", request => { string a = accounts.Handle(request); answers.Add(a); return a; });
        Debug.logMessageReceived += (text, type) => logged.Add(text);
        CloudTable.Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    }

    [Fact]
    public void SignInRegistersOnceAndStopsOnAnswersItCannotUse()
    {
        // A new user makes three requests, and the third answer shows the user registered. Signing
        // in again makes two more and logs that the user is already registered.
        Program.RunSignIn("ann@example.com", "Ann", "Lee", "p1");
        Assert.Equal(3, answers.Count);
        Assert.Contains("\"isRegistered\":true", answers[2]);

        Program.RunSignIn("ann@example.com", "Ann", "Lee", "p1");
        Assert.Equal(5, answers.Count);
        Assert.Contains("Already Gigya registered.", logged);

        // A refused register ends the registration: no finalize follows.
        Program.RunSignIn("", "Ann", "Lee", "p1");
        // An empty email gets error 400002 on register, and the flow stops there.
        Assert.Contains("\"errorCode\":400002", answers[6]);
        Assert.Equal(7, answers.Count);

        Application.internetReachability = NetworkReachability.NotReachable;
        Program.RunSignIn("bo@example.com", "Bo", "Lee", "p2");
        // Reachability is static, so it is restored at once.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Equal(7, answers.Count);
        Assert.Contains("Gigya not reachable.", logged);
    }

    [Fact]
    public void CloudSavesAndLoadsPlayersAndReportsMissingAndCorruptOnes()
    {
        var cloud = new GameObject("Cloud").AddComponent<SmurfsDynamoDB>();
        var player = new SmurfsPlayerData { playerId = "p7", facebookId = "fb7", highestLevelCompletedIndex = 9 };
        player.AddCoin(450);
        var save = new SavePlayerYieldable(cloud, player);
        Program.WaitFor(save);
        Assert.True(save.isSuccessful);

        // The player is found again by its facebook id. Its coins and level both come back.
        var load = new LoadPlayerYieldable(cloud, "fb7", true);
        Program.WaitFor(load);
        Assert.True(load.isSuccessful);
        Assert.Equal(450, load.playerData.GetCoins());
        Assert.Equal(9, load.playerData.highestLevelCompletedIndex);

        var missing = new LoadPlayerYieldable(cloud, "p8", false);
        Program.WaitFor(missing);
        Assert.True(missing.notFound && !missing.isSuccessful && missing.playerData == null);

        // The file stores hearts as text, so it loads as corrupted and not as missing.
        File.WriteAllText(Path.Combine(CloudTable.Root, "SmurfsPlayers", "p9.json"), "{\"hearts\": \"many\"}");
        var corrupt = new LoadPlayerYieldable(cloud, "p9", false);
        Program.WaitFor(corrupt);
        Assert.True(corrupt.isCorrupted && !corrupt.isSuccessful);

        // A player without an id cannot be saved.
        var unnamed = new SavePlayerYieldable(cloud, new SmurfsPlayerData());
        Program.WaitFor(unnamed);
        Assert.False(unnamed.isSuccessful);
    }
}
