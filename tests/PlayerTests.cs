/*
 * Tests the currency arithmetic of player data loaded from JSON: removing coins with clamping and
 * the events, spending stats and low-coin request it triggers, converting coins to berries,
 * clearing transactions, and keeping the best level score. Load writes the JSON to a temp file and
 * returns the loaded save service's player data.
 */
using System.Collections.Generic;
using System.Linq;
using QuameVio.Smurfs;
using Sony;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    public PlayerTests()
    {
        EngineLoop.Reset();
    }

    private static SmurfsPlayerData Load(string json)
    {
        return Program.LoadPlayer(ServiceTests.WriteTemp(json)).playerData;
    }

    [Fact]
    public void RemovingCoinsClampsAtZeroAndReportsLowCoinsAndSpending()
    {
        var data = Load("{\"coinTransactions\": {\"NewGame\": 1200}}");
        var changes = new List<int>();
        // Only the balance argument is recorded, so the list shows the balance after each change.
        SmurfInventory.CoinCountChanged += (change, balance, floater, at) => changes.Add(balance);
        int spent = UserLevelStats.currencySpentSoft;
        // The in-app message state is dismissed first, so the null check that follows reflects
        // only the first removal.
        IAM.Dismiss();

        // 1200 - 40 = 1160. Removing 2000 more reports 0, but the unadjusted total is 1160 - 2000
        // = -840. Spending stats grow by the full 40 + 2040 asked for, and only the second removal
        // raises the low-coins request.
        Assert.Equal(1160, SmurfInventory.RemoveCoins(40, CoinEffector.BUYEXTRABUBBLES));
        Assert.Null(IAM.lastRequestor);
        Assert.Equal(0, SmurfInventory.RemoveCoins(2000, CoinEffector.BUYEXTRABUBBLES));
        Assert.Equal("iam.lowCoinsReached", IAM.lastRequestor);
        Assert.Equal(spent + 2040, UserLevelStats.currencySpentSoft);
        Assert.Equal(-840, data.GetUnadjustedCoins());

        // A positive entry after a negative balance first pardons the debt.
        data.AddCoinTransaction("reward", 100);
        Assert.Equal(100, data.GetCoins());
        Assert.Equal(new[] { 1160, 0 }, changes.Take(2));
    }

    [Fact]
    public void ConversionAndClearShareOneFlagAndNewPlayersKeepTheirStartingCoins()
    {
        var data = Load("{\"coinTransactions\": {\"NewGame\": 3000, \"won\": 12000}, \"smurfBerryTransactions\": {\"old\": 5}}");
        // Converting does not lower coins: 3000 + 12000 stays 15000, the NewGame entry survives
        // under NewCoinsGuid, and berries total 17500.
        data.ConvertCoinsToSmurfberries();
        Assert.Equal(15000, data.GetCoins());
        Assert.Equal(3000, data.coinTransactions[SmurfsPlayerData.NewCoinsGuid]);
        Assert.Equal(10000 + 7500, data.GetSmurfBerries());
        // Clearing after a conversion keeps the coins. On a player cleared first, the 500-coin
        // entry is gone, a later 20 coins stay coins, and converting adds no berries.
        data.ClearCurrencyTransactions();
        Assert.Equal(15000, data.GetCoins());

        var cleared = Load("{\"coinTransactions\": {\"won\": 500}}");
        cleared.ClearCurrencyTransactions();
        cleared.AddCoin(20);
        cleared.ConvertCoinsToSmurfberries();
        Assert.Equal(20, cleared.GetCoins());
        Assert.Equal(0, cleared.GetSmurfBerries());

        // More coins never give fewer berries than 400000 coins do.
        var rich = Load("{\"coinTransactions\": {\"won\": 500000}}");
        rich.ConvertCoinsToSmurfberries();
        // 500000 coins give 100000 berries, the same amount the comment above sets for 400000.
        Assert.Equal(100000, rich.GetSmurfBerries());
    }

    [Fact]
    public void LevelScoreKeepsTheBest()
    {
        var data = Load("{\"levelScores\": {\"4\": {\"score\": 900}}}");
        // 800 is below the stored 900 and returns false. 950 beats it and is kept, and a level
        // with no score yet returns true.
        Assert.False(data.AddLevelScore(4, 800));
        Assert.True(data.AddLevelScore(4, 950));
        Assert.True(data.AddLevelScore(5, 10));
        Assert.Equal(950, data.levelScores[4].score);
    }
}
