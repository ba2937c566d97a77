// Consent and locale jobs: the device language is the culture the user gives.
using System;
using System.Globalization;
using UnityEngine;

public static partial class Program
{
    private static void RegisterConsentJobs()
    {
        // The culture is set before any check runs, so every call below sees the culture given on
        // the command line. The age is parsed with the invariant culture, so the same digits are
        // read whatever culture is active.
        Add("gdpr", "<device culture, e.g. de-DE> <age>", args =>
        {
            CultureInfo.CurrentUICulture = new CultureInfo(Arg(args, 0, "device culture"));
            int age = int.Parse(Arg(args, 1, "age"), CultureInfo.InvariantCulture);
            GDPRCompliance.CheckIfInEU();
            GDPRCompliance.SetAge(age);
            Console.WriteLine("locale " + LocaleGetter.GetLocale() + ", country " + GDPRCompliance.UserCountry);
            Console.WriteLine("IsInEU " + GDPRCompliance.IsInEU + ", AgeSet " + GDPRCompliance.AgeSet + ", IsMinor " + GDPRCompliance.IsMinor);
        });
        Add("locale", "[device culture]", args =>
        {
            // With no argument, the current UI culture is left as it is. The locale is then read
            // under that culture.
            if (args.Length > 0)
                CultureInfo.CurrentUICulture = new CultureInfo(args[0]);
            Console.WriteLine(LocaleGetter.GetLocale());
        });
    }
}
