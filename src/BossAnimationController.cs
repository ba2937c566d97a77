/*
 * Controls a boss's animator and sounds: Awake hides the boss, Intro shows it and starts its
 * sounds, and GetHit, Cast, RaiseBubbles, LowHealth and Die drive animator parameters. Sound
 * effects played through PlaySFX share one gate: while the intro sound is still playing they are
 * skipped. The cast sound is delayed by a coroutine and goes straight to the AudioManager, outside
 * that gate.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BossAnimationController : MonoBehaviour
{
    [Serializable]
    public struct AudioCoupling
    {
        public string language;
        public AudioClip bossSFX;
    }

    [SerializeField]
    LocalizedAudio m_bossCastSFX = new LocalizedAudio();

    [SerializeField]
    LocalizedAudio m_bossRaiseBubblesSFX = new LocalizedAudio();

    [SerializeField]
    Animator m_bossAnimator;

    [SerializeField]
    SortingLayer m_sortingLayer;

    [SerializeField]
    MeshRenderer m_renderer;

    [SerializeField]
    AudioClip m_bossHitSFX;

    [SerializeField]
    AudioClip m_bossIntroSFX;

    /// <summary>
    /// Holds the AudioManager id of the intro sound; null means none was recorded, which leaves
    /// PlaySFX ungated.
    /// </summary>
    int? m_introSfxId;

    /// <summary>
    /// Hash of the animator state name, compared against the current state on layer 0 in GetHit.
    /// </summary>
    readonly int GetHitStateHash = Animator.StringToHash("Get Hit");

    void Awake()
    {
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Awake() is running. Setting renderer.enabled to false.");
        // Until Intro runs, the mesh is hidden and the animator's object inactive.
        m_renderer.enabled = false;
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Awake() set renderer.enabled to false. Going to deactivate the m_bossAnimator.gameObject");
        m_bossAnimator.gameObject.SetActive(false);
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Awake() deactivated the m_bossAnimator.gameObject. Setting m_introSfxId to null");
        m_introSfxId = null;
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Awake() complete");
    }

    public void Intro()
    {
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Intro() is running. Going to StartCoroutine(WaitThenPlaySound(2.6f))");
        // The delayed sound is the cast clip, played 2.6 seconds after Intro.
        StartCoroutine(WaitThenPlaySound(2.6f));
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Intro() started coroutine(WaitThenPlaySound(2.6f)). Now setting m_introSfxId");
        // m_introSfxId is still null at this call on a first Intro, so the intro clip itself is
        // not gated; its id is stored afterwards to gate later sounds.
        m_introSfxId = PlaySFX(m_bossIntroSFX);
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Intro() set m_introSfxId to " + m_introSfxId + ". Setting boss animator game object to true.");
        m_bossAnimator.gameObject.SetActive(true);
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Intro() set boss animator game object to true. Going to start the show renderer coroutine");
        // The renderer comes on at the end of this frame, after the animator object has been
        // activated.
        StartCoroutine(ShowRenderer());
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Intro() is done");
    }

    private IEnumerator ShowRenderer()
    {
        LogIt.Log(this, Time.frameCount + " BossAnimationController.ShowRenderer is running. Going to wait for end of frame.");
        yield return new WaitForEndOfFrame();
        LogIt.Log(this, Time.frameCount + " BossAnimationController.ShowRenderer waited for the end of frame. Going to enable the renderer now.");
        m_renderer.enabled = true;
        LogIt.Log(this, Time.frameCount + " BossAnimationController.ShowRenderer renderer is enabled. Coroutine complete");
    }

    internal void GetHit()
    {
        PlaySFX(m_bossHitSFX);

        // Setting the trigger only when not already in the Get Hit state keeps repeated hits from
        // queuing a replay; the hit sound still plays every time, subject to the PlaySFX gate.
        if(m_bossAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != GetHitStateHash)
        {
            m_bossAnimator.SetTrigger("GetHitState");
        }
    }

    internal void Cast()
    {
        StartCoroutine(WaitThenPlaySound(1.1f));
        m_bossAnimator.SetTrigger("CastState");
    }

    private IEnumerator WaitThenPlaySound(float delay)
    {
        yield return new WaitForSeconds(delay);
        // PlaySFXOnceWithinOneSecond is used here, not PlaySFX, so the intro gate does not apply.
        AudioManager.instance.PlaySFXOnceWithinOneSecond(m_bossCastSFX.audio);
    }

    internal void Die()
    {
        m_bossAnimator.SetTrigger("DeathState");

        //A child of the main bubble will leave this layer. The only way that will happen is death, so just change the layer now
        m_sortingLayer.sortingLayerName = "Default";
    }

    internal void LowHealth()
    {
        // Nothing in this class sets WhichIdle back to another value.
        m_bossAnimator.SetInteger("WhichIdle", 1);
    }

    internal void RaiseBubbles()
    {
        PlaySFX(m_bossRaiseBubblesSFX.audio);
        m_bossAnimator.SetTrigger("RaiseBubblesState");
    }

    /// <summary>
    /// Returns the id only when a clip was given, the intro sound is not playing and AudioManager
    /// reports it started; otherwise null.
    /// </summary>
    private int? PlaySFX(AudioClip sfx)
    {
        LogIt.Log(this, Time.frameCount + " PlaySFX is running.");

        int soundEffectId = 0;
        if (sfx != null)
        {
            if (m_introSfxId == null || !AudioManager.instance.IsSoundEffectPlaying((int)m_introSfxId))
            {
                if (AudioManager.instance.PlaySoundEffect(sfx, out soundEffectId))
                {
                    LogIt.Log(this, Time.frameCount + " Got the id of the boss sound effect playing.");
                    return soundEffectId;
                }
            }
        }

        LogIt.Log(this, Time.frameCount + " did not play sound effect. returning null.");
        return null;
    }
}
