using System;
using UnityEngine;

/// <summary>
/// A sound with a clip per language: audio is the clip of the device's language, or the default
/// clip when that language has none.
/// </summary>
[Serializable]
public class LocalizedAudio
{
    public AudioClip defaultAudio;

    public BossAnimationController.AudioCoupling[] languageAudio = new BossAnimationController.AudioCoupling[0];

    public AudioClip audio
    {
        get
        {
            string language = LocaleGetter.GetLocale();
            foreach (var coupling in languageAudio)
            {
                if (coupling.bossSFX != null && language.StartsWith(coupling.language, StringComparison.OrdinalIgnoreCase))
                    return coupling.bossSFX;
            }
            return defaultAudio;
        }
    }
}
