// Player data jobs: loads a player's saved data and changes its balances through the inventory,
// as the game's stores and rewards do.
using System;
using QuameVio.Smurfs;

public static partial class Program
{
    private static void RegisterPlayerJobs()
    {
        Add("player", "<playerdata.json> [addcoins N | removecoins N | addberries N | removeberries N | convert | clear | score LEVEL N ...]", args =>
        {
            // LoadPlayer copies the file into the save folder and initializes a save service. Only
            // that service's playerData is kept here.
            SmurfsPlayerData data = LoadPlayer(Arg(args, 0, "player data file")).playerData;
            // Both handlers are attached before any operation runs, so every coin and berry change
            // made below is printed with its new balance.
            SmurfInventory.CoinCountChanged += (change, balance, floater, at) => Console.WriteLine("  CoinCountChanged " + change + " -> " + balance);
            SmurfInventory.SmurfBerryCountChanged += (change, balance, floater, at) => Console.WriteLine("  SmurfBerryCountChanged " + change + " -> " + balance);
            // Operations are read left to right. An operation that takes numbers moves i past them
            // with ++i. For example, "addcoins 50 convert" reads 50 as the amount and then runs
            // convert.
            for (int i = 1; i < args.Length; i++)
            {
                Console.WriteLine(args[i] + ":");
                switch (args[i])
                {
                    case "addcoins": SmurfInventory.AddCoins(ParseInt(args, ++i), CoinEffector.BUYCOINS); break;
                    case "removecoins": SmurfInventory.RemoveCoins(ParseInt(args, ++i), CoinEffector.BUYEXTRABUBBLES); break;
                    case "addberries": SmurfInventory.AddBerries(ParseInt(args, ++i), BerryEffector.ONETIMECHANGE); break;
                    case "removeberries": SmurfInventory.RemoveBerries(ParseInt(args, ++i), BerryEffector.DECORPURCHASE); break;
                    case "convert": data.ConvertCoinsToSmurfberries(); break;
                    case "clear": data.ClearCurrencyTransactions(); break;
                    case "score":
                        int level = ParseInt(args, ++i);
                        // AddLevelScore runs before levelScores[level] is read, because the string
                        // is built left to right. The best shown therefore already counts this
                        // score.
                        Console.WriteLine("  new best " + data.AddLevelScore(level, ParseInt(args, ++i)) + ", best " + data.levelScores[level].score);
                        break;
                    default: throw new ArgumentException("unknown operation " + args[i]);
                }
            }
            Console.WriteLine("GetCoins " + data.GetCoins() + ", GetSmurfBerries " + data.GetSmurfBerries() + ", boosters " + data.GetTotalBoosters());
            Console.Write(data.Dump());
        });
    }

    /// <summary>
    /// A missing number throws ArgumentException and a non-number throws FormatException. Main
    /// reports both with the job's usage.
    /// </summary>
    private static int ParseInt(string[] args, int index)
    {
        return int.Parse(Arg(args, index, "number"), System.Globalization.CultureInfo.InvariantCulture);
    }
}
