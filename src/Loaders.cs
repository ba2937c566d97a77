/*
 * Wraps the cloud store's callback-based player load and save as Unity custom yield instructions,
 * so a coroutine can yield on the wrapper and read the outcome afterwards. Each constructor starts
 * its request at once and hands the store a private callback. keepWaiting stays true until that
 * callback runs, after which the result properties can be read.
 */
using UnityEngine;
using QuameVio.Smurfs;

public class LoadPlayerYieldable : CustomYieldInstruction
{
    public bool isDone { get; private set; }
    public bool isSuccessful { get; private set; }
    public bool notFound { get; private set; }
    public bool isCorrupted { get; private set; }
    public SmurfsPlayerData playerData { get; private set; }

    public LoadPlayerYieldable(SmurfsDynamoDB smurfsDynamoDB, string idToLoad, bool isFacebookId, bool retry = true)
    {
        // Both flags go straight through to the store; the request is already running when the
        // constructor returns.
        smurfsDynamoDB.LoadPlayerById(HandleResult, idToLoad, isFacebookId, retry);
    }

    public override bool keepWaiting
    {
        get
        {
            // Unity polls this while the coroutine is suspended, so the coroutine resumes only
            // after HandleResult has run and stays suspended if it never does.
            return !isDone;
        }
    }

    private void HandleResult(bool isSuccessful, bool notFound, bool isCorrupted, SmurfsPlayerData playerData)
    {
        this.isSuccessful = isSuccessful;
        this.notFound = notFound;
        this.isCorrupted = isCorrupted;
        this.playerData = playerData;
        // isDone is written last so every result field is already set by the time keepWaiting
        // turns false.
        this.isDone = true;
    }

}

public class SavePlayerYieldable : CustomYieldInstruction
{
    public bool isDone { get; private set; }
    public bool isSuccessful { get; private set; }

    public SavePlayerYieldable(SmurfsDynamoDB smurfsDynamoDB, SmurfsPlayerData playerData)
    {
        smurfsDynamoDB.SavePlayer(HandleResult, playerData);
    }

    public override bool keepWaiting
    {
        get
        {
            return !isDone;
        }
    }

    private void HandleResult(bool isSuccessful)
    {
        this.isSuccessful = isSuccessful;
        // Written after isSuccessful for the same reason as in the load wrapper.
        this.isDone = true;
    }

}
