/*
 * Drives one pre-level booster button: it shows the owned count or a buy-more plus, swaps locked
 * and unlocked art, shows a highlight while the booster is selected, and raises Clicked when an
 * unlocked press is allowed. Setting isLocked or quantity redraws the count visuals through one
 * shared refresh. EnforceActive pins a lit highlight so neither clicks nor the setter can clear it
 * until the component is next enabled.
 */
using System;
using UnityEngine.Events;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using QuameVio.ToolTips;
using QuameVio.Popups;

//This is used for the booster buttons before the level starts. See SmurfLevelInfoPopup.
public class BoosterButton : MonoBehaviour
{
    /// <summary>
    /// Starting with an empty delegate lets HandleButtonClick invoke Clicked without a null check
    /// when nobody has subscribed.
    /// </summary>
    public event Action Clicked = delegate { };

    [SerializeField] Button m_button;
    [SerializeField] Text m_quantityText;
    [SerializeField] Image m_buyMorePlus;
    [SerializeField] Image m_quantityBackground;
    [SerializeField] Image m_boosterActiveHighlight;
    /// <summary>
    /// Used here only as the number filled into the locked tooltip; locking itself comes from
    /// isLocked.
    /// </summary>
    public int requiredLevelToBeatToUnlock { get; set; }
    [SerializeField] GameObject freeBanner;

    [SerializeField] GameObject m_lockedArt;
    [SerializeField] GameObject m_unlockedArt;

    [SerializeField] Transform m_lockedTooltipPosition;

    bool m_isLocked;

    public bool isLocked
    {
        get { return m_isLocked; }
        set
        {
            // Locking hides the plus, count background and count text through UpdateQuantityPlus,
            // whatever the quantity.
            m_isLocked = value;
            if (m_unlockedArt)
                m_unlockedArt.SetActive(!value);
            if (m_lockedArt)
                m_lockedArt.SetActive(value);
            UpdateQuantityPlus();
        }
    }

    public Vector3 TooltipPosition { get { return m_lockedTooltipPosition.position; } }

    public bool isBoosterActive
    {
        get
        {
            return m_boosterActiveHighlight.gameObject.activeSelf;
        }
        set
        {
            // Once EnforceActive was called and the highlight is on, every change is ignored, so
            // the highlight cannot be turned off.
            if (isBoosterActive && m_enforcedActive) { return; }
            m_highlightWanted = value;
            GameObject parent = m_boosterActiveHighlight.transform.parent.gameObject;

            // When the booster popup opens for the 1st time (since last app launch)
            // this causes an annoying white flash where the "wand" booster button
            // highlight flashes white when it should be simply transparent due to
            // the shrunken popup's animation not having finished yet.  This change
            // makes the highlight appear only after the popup is fully open/active.
            if (!parent.activeInHierarchy && value == true)
            {
                // The coroutine runs on CoroutineRunner.Instance, not this component, and once the
                // parent is active applies the value last set, so a later false wins; a false
                // value while the parent is inactive skips this and applies at once.
                CoroutineRunner.Instance.StartCoroutine(ActivateHighlightWhenAvailable(parent));
                return;
            }
            m_boosterActiveHighlight.gameObject.SetActive(value);
        }
    }

    private IEnumerator ActivateHighlightWhenAvailable(GameObject go)
    {
        while(!go.activeInHierarchy)
        {
            yield return null;
        }
        m_boosterActiveHighlight.gameObject.SetActive(m_highlightWanted);
        yield break;
    }

    /// <summary>
    /// The value last given to isBoosterActive, which a highlight waiting for its parent applies.
    /// </summary>
    bool m_highlightWanted;

    /// <summary>
    /// Cleared again in OnEnable, so the pin lasts until the button is next enabled.
    /// </summary>
    bool m_enforcedActive;
    public void EnforceActive()
    {
        m_enforcedActive = true;
    }

    int m_quantity;
    public int quantity
    {
        get
        {
            return m_quantity;
        }
        set
        {
            m_quantity = value;
            UpdateQuantityPlus();
        }
    }

    void UpdateQuantityPlus()
    {
        // A negative count is only logged; it then displays like zero, with the plus shown.
        if (m_quantity < 0)
        {
            LogIt.Error("BoosterButton", "m_quantity is " + m_quantity);
        }

        // Example: unlocked with 3 shows the background and text "3" and hides the plus; unlocked
        // with 0 shows only the plus.
        m_buyMorePlus.gameObject.SetActive(!isLocked && m_quantity <= 0);
        m_quantityBackground.gameObject.SetActive(!isLocked && m_quantity > 0);
        if (m_quantityText != null)
        {
            m_quantityText.text = m_quantity.ToString();
            m_quantityText.gameObject.SetActive(!isLocked && m_quantity > 0);
        }
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable so the handler is registered at most once while
        // enabled.
        m_button.onClick.AddListener(HandleButtonClick);
        m_enforcedActive = false;
        isBoosterActive = false;
        if (freeBanner != null)
        {
            freeBanner.SetActive(false);
        }
    }

    void OnDisable()
    {
        m_button.onClick.RemoveListener(HandleButtonClick);
    }

    void HandleButtonClick()
    {
        // A locked press still shows its tooltip before the return below; the input lock only
        // blocks Clicked.
        if (isLocked)
        {
            ShowLockedTooltip();
        }
        if (isLocked || InputLocker.IsLocked(InputLocker.Inputs.BOOST)) { return; }
        if (isBoosterActive && m_enforcedActive) { return; }
        Clicked();
    }

    public void ToggleFreeBanner(bool enabled)
    {
        if (freeBanner != null)
        {
            if (freeBanner.activeSelf == enabled)
                return;
            
            freeBanner.SetActive(enabled);
        }
    }

    private void ShowLockedTooltip()
    {
        ToolTipText toolTip = ToolTipService.instance.GetToolTip<ToolTipText>("BoosterLockedToolTip");
        toolTip.toolTipText.fields = new[] { requiredLevelToBeatToUnlock.ToString() };
        toolTip.toolTipText.id = "DecorationSubTabLocked_Text";

        ToolTipService.instance.OpenAt(toolTip, m_lockedTooltipPosition.position);
    }
}
