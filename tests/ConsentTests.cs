using System.Globalization;
using UnityEngine;
using Xunit;

public class ConsentTests
{
    // IsInEU is only ever set to true, so both rules are checked in one run, in this order.
    [Fact]
    public void AgeGateNeedsCountryCheckFirstThenFlagsMinorBelowCountryAge()
    {
        EngineLoop.Reset();
        CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
        GDPRCompliance.SetAge(10);
        Assert.True(GDPRCompliance.AgeSet);
        Assert.False(GDPRCompliance.IsMinor);

        GDPRCompliance.CheckIfInEU();
        Assert.Equal("de", LocaleGetter.GetLocale());
        Assert.Equal("DE", GDPRCompliance.UserCountry);
        Assert.True(GDPRCompliance.IsInEU);
        GDPRCompliance.SetAge(16);
        Assert.False(GDPRCompliance.IsMinor);
        GDPRCompliance.SetAge(15);
        Assert.True(GDPRCompliance.IsMinor);
        GDPRCompliance.SetAge(30);
        Assert.True(GDPRCompliance.IsMinor);
    }
}
