// The start: does the engine's part (creates the objects a scene would hold, sets their
// serialized fields, steps frames) and runs one job on the user's input.
using System;
using System.Collections.Generic;
using System.Linq;

public static partial class Program
{
    /// <summary>
    /// Jobs are listed in the order they are registered. When two jobs share a name, FirstOrDefault
    /// picks the first one registered.
    /// </summary>
    private static readonly List<Job> s_jobs = new List<Job>();

    private sealed class Job
    {
        public string name;
        public string usage;
        public Action<string[]> run;
    }

    private static void Add(string name, string usage, Action<string[]> run)
    {
        s_jobs.Add(new Job { name = name, usage = usage, run = run });
    }

    public static int Main(string[] args)
    {
        RegisterJobs();
        // The first argument is the job name and must match exactly, including case.
        var job = args.Length == 0 ? null : s_jobs.FirstOrDefault(j => j.name == args[0]);
        if (job == null)
        {
            if (args.Length > 0)
                Console.WriteLine("Unknown job: " + args[0]);
            Console.WriteLine("Usage: dotnet run --project example -- <job> <input...>");
            Console.WriteLine("Jobs:");
            foreach (var j in s_jobs)
                Console.WriteLine("  " + j.name + " " + j.usage);
            // Running with no arguments prints the help and exits with 0. An unknown job name
            // exits with 1.
            return args.Length == 0 ? 0 : 1;
        }
        // Only argument, I/O and format errors become a message plus the job's usage, and
        // FileNotFoundException counts as an I/O error. Any other exception leaves Main.
        try
        {
            // The job gets its own arguments without the job name.
            job.run(args.Skip(1).ToArray());
            return 0;
        }
        catch (Exception e) when (e is ArgumentException || e is System.IO.IOException || e is FormatException)
        {
            Console.WriteLine("Error: " + e.Message);
            Console.WriteLine("Usage: " + job.name + " " + job.usage);
            return 1;
        }
    }

    private static string Arg(string[] args, int index, string what)
    {
        // Any index past the end throws ArgumentException, naming what was expected. Main reports
        // it together with the job's usage.
        if (index >= args.Length)
            throw new ArgumentException("missing " + what);
        return args[index];
    }

    /// <summary>Each area adds its jobs here.</summary>
    static partial void RegisterAreaJobs();

    private static void RegisterJobs()
    {
        // Each key is looked up on its own and printed as "key = text".
        Add("text", "<key...>", args =>
        {
            foreach (var key in args)
                Console.WriteLine(key + " = " + QuameVio.Frameworks.Localization.Localization.GetText(key));
        });
        // If no part of Program implements this partial method, the call does nothing.
        RegisterAreaJobs();
        RegisterConsentJobs();
        RegisterLevelJobs();
        RegisterBubbleJobs();
        RegisterHudJobs();
        RegisterServiceJobs();
        RegisterPlayerJobs();
        RegisterCloudJobs();
        RegisterBoosterJobs();
        RegisterStoreJobs();
        RegisterShopJobs();
    }
}
