// Sign-in and cloud jobs: the sign-in service and the cloud table are the stand-ins in stubs/;
// every request is printed with its answer.
using System;
using System.IO;
using System.Threading;
using QuameVio.Smurfs;
using SignIn;
using UnityEngine;

public static partial class Program
{
    /// <summary>
    /// Requests to this host are answered by the local accounts service registered below.
    /// </summary>
    private const string SignInHost = "accounts.us1.gigya.com";

    private static void RegisterCloudJobs()
    {
        Add("signin", "<email> <first name> <last name> [player id]", args =>
        {
            var accounts = new AccountsService();
            // The handler prints the request path and its decoded query. '+' is replaced before
            // unescaping because form encoding writes a space as '+'.
            WWW.RegisterHandler(SignInHost, request =>
            {
                string answer = accounts.Handle(request);
                Console.WriteLine(new Uri(request.url).AbsolutePath + " " + Uri.UnescapeDataString(new Uri(request.url).Query.Replace('+', ' ')) + "\n  -> " + answer);
                return answer;
            });
            // The player id defaults to "player-1".
            RunSignIn(Arg(args, 0, "email"), Arg(args, 1, "first name"), Arg(args, 2, "last name"), args.Length > 3 ? args[3] : "player-1");
        });
        Add("cloud", "save <playerdata.json> | load <playerId | fb:facebookId>", args =>
        {
            var cloud = new GameObject("Cloud").AddComponent<SmurfsDynamoDB>();
            switch (Arg(args, 0, "save or load"))
            {
                case "save":
                    var save = new SavePlayerYieldable(cloud, LoadPlayer(Arg(args, 1, "player data file")).playerData);
                    WaitFor(save);
                    Console.WriteLine("saved: isSuccessful " + save.isSuccessful);
                    break;
                case "load":
                    string id = Arg(args, 1, "player id");
                    // An "fb:" prefix is stripped, three characters, and the id is looked up as a
                    // social id; e.g. "fb:123" looks up "123" with the flag true.
                    var load = new LoadPlayerYieldable(cloud, id.StartsWith("fb:") ? id.Substring(3) : id, id.StartsWith("fb:"));
                    WaitFor(load);
                    Console.WriteLine("loaded: isSuccessful " + load.isSuccessful + ", notFound " + load.notFound + ", isCorrupted " + load.isCorrupted);
                    if (load.playerData != null)
                        Console.WriteLine("player " + load.playerData.playerId + ": coins " + load.playerData.GetCoins() + ", level " + load.playerData.highestLevelCompletedIndex);
                    break;
                default:
                    throw new ArgumentException("cloud takes save or load");
            }
        });
    }

    /// <summary>Registers through GigyaRegistration, printing each request to the sign-in service and its answer.</summary>
    public static void RunSignIn(string email, string firstName, string lastName, string playerId)
    {
        var registration = new GameObject("Registration").AddComponent<GigyaRegistration>();
        registration.setEmail(email);
        registration.setFirstName(firstName);
        registration.setLastName(lastName);
        registration.setPlayerId(playerId);
        registration.setProductVersion(Application.version);
        registration.Send();
        // Unity's overloaded == makes a destroyed component equal null, so the loop stops once the
        // registration object is destroyed, or after 10 frames.
        for (int frame = 0; frame < 10 && registration != null; frame++)
            EngineLoop.Step();
        Console.WriteLine(registration == null ? "registration ended" : "registration still running");
    }

    /// <summary>Steps frames until the request has answered.</summary>
    public static void WaitFor(CustomYieldInstruction request)
    {
        // Steps until keepWaiting turns false, sleeping 1 ms between frames; there is no frame
        // limit.
        while (request.keepWaiting)
        {
            EngineLoop.Step();
            Thread.Sleep(1);
        }
    }
}
