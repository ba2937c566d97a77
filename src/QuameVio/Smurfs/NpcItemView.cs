/*
 * Models one collection item, shows it as a grid cell, and loads an item's graphic a frame after
 * it is asked for. The view model's flags and callbacks are fixed at construction, and only
 * QuantityStored changes afterwards, through a setter that raises a change named QuantityStored.
 * The view wires its buttons in Awake, fills every widget in RefreshView, and redraws the count
 * and place button in RefreshProperty. Buying and placing go out through BuyAction and
 * PlaceAction.
 */
using System;
using System.Collections;
using QuameVio.Frameworks.Localization;
using QuameVio.Windowing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace QuameVio.Smurfs
{
    public enum NpcType
    {
        DECORATION
    }

    /// <summary>One item of a collection grid; its stored quantity tells the view when it changes.</summary>
    public class NpcItemViewModel : BaseViewModel
    {
        /// <summary>
        /// The constructor writes this directly, so building a model raises no change notice.
        /// </summary>
        private int m_quantityStored;

        public DecorationData NpcData { get; private set; }
        public NpcType Type { get; private set; }
        public int Price { get; private set; }
        public bool IsQuestObject { get; private set; }
        public bool IsUnlocked { get; private set; }
        public bool IsBuyable { get; private set; }
        public bool IsRecentlyUnlocked { get; private set; }
        public bool IsSeenByPlayer { get; private set; }
        public Action<Vector3, string> PlaceAction { get; private set; }
        public Action BuyAction { get; private set; }

        public int QuantityStored
        {
            get
            {
                return m_quantityStored;
            }

            set
            {
                m_quantityStored = value;
                RaisePropertyChanged("QuantityStored");
            }
        }

        public NpcItemViewModel(DecorationData npcData, NpcType type, int price, bool isStored, bool isQuestObject, int quantityStored, bool isUnlocked, bool isBuyable, bool isRecentlyUnlocked, bool isSeenByPlayer, Action<Vector3, string> placeAction, Action buyAction)
        {
            NpcData = npcData;
            Type = type;
            Price = price;
            IsQuestObject = isQuestObject;
            // The count only holds when isStored is set: isStored false with quantityStored 3
            // gives 0, which hides the place button.
            m_quantityStored = isStored ? quantityStored : 0;
            IsUnlocked = isUnlocked;
            IsBuyable = isBuyable;
            IsRecentlyUnlocked = isRecentlyUnlocked;
            IsSeenByPlayer = isSeenByPlayer;
            PlaceAction = placeAction;
            BuyAction = buyAction;
        }

        /// <summary>An item to buy that the player has none of.</summary>
        public NpcItemViewModel(DecorationData npcData, NpcType type, int price, bool isStored, bool isUnlocked, bool isBuyable, bool isRecentlyUnlocked, bool isSeenByPlayer, Action<Vector3, string> placeAction, Action buyAction)
            : this(npcData, type, price, isStored, false, 0, isUnlocked, isBuyable, isRecentlyUnlocked, isSeenByPlayer, placeAction, buyAction)
        {
        }
    }

    /// <summary>
    /// Shows one collection item: name, price, how many are stored, locked or new. Clicking a
    /// buyable item runs its buy action; the place button puts a stored one on the placemat.
    /// </summary>
    public class NpcItemView : BaseView<NpcItemViewModel>
    {
        [SerializeField]
        private Button m_button;

        [SerializeField]
        private Button m_placeButton;

        [SerializeField]
        private Text m_nameText;

        [SerializeField]
        private Text m_priceText;

        [SerializeField]
        private Text m_quantityText;

        [SerializeField]
        private GameObject m_lockedObject;

        [SerializeField]
        private GameObject m_newObject;

        [SerializeField]
        private Animator m_animator;

        /// <summary>The tutorial's copy of an item is only there to be clicked, never placed.</summary>
        private bool m_isFtueItem;

        /// <summary>
        /// Both handlers read ViewModel at click time, so a model must be bound before the first
        /// click.
        /// </summary>
        private void Awake()
        {
            m_button.onClick.AddListener(HandleButtonClick);
            m_placeButton.onClick.AddListener(HandlePlaceButtonClick);
        }

        /// <summary>
        /// Added listeners fire on every click, whether or not the item is buyable; remove them
        /// with the same delegate instance.
        /// </summary>
        public void AddButtonEvent(UnityAction action)
        {
            m_button.onClick.AddListener(action);
        }

        public void RemoveButtonEvent(UnityAction action)
        {
            m_button.onClick.RemoveListener(action);
        }

        /// <summary>
        /// The flag is never cleared and is read by ShowPlaceButton and RefreshProperty, so set it
        /// before the first refresh to keep the place button hidden.
        /// </summary>
        public void SetFtuiItem()
        {
            m_isFtueItem = true;
        }

        /// <summary>
        /// This ignores the quantity; the next RefreshProperty hides the button again when the
        /// quantity is zero.
        /// </summary>
        public void ShowPlaceButton()
        {
            m_placeButton.gameObject.SetActive(!m_isFtueItem);
        }

        public void IncrementQuanity()
        {
            ViewModel.QuantityStored++;
        }

        public void ShowUnlockSequence()
        {
            m_animator.SetTrigger("Unlock");
        }

        private void HandleButtonClick()
        {
            if (ViewModel.IsBuyable)
            {
                ViewModel.BuyAction();
            }
        }

        /// <summary>
        /// Places first, then lowers the count through the setter (for example 1 becomes 0);
        /// RefreshProperty shows this button only while the count is above zero.
        /// </summary>
        private void HandlePlaceButtonClick()
        {
            ViewModel.PlaceAction(transform.position, ViewModel.NpcData.id);
            ViewModel.QuantityStored--;
        }

        /// <summary>
        /// The new badge needs the item unlocked and unseen: a locked item shows only the lock, and
        /// an unlocked, seen item shows neither badge.
        /// </summary>
        protected override void RefreshView()
        {
            m_nameText.text = Localization.GetText(ViewModel.NpcData.nameLocalizationId);
            m_priceText.text = Localization.ConvertInt(ViewModel.Price);
            RefreshProperty("QuantityStored");
            m_lockedObject.SetActive(!ViewModel.IsUnlocked);
            m_newObject.SetActive(ViewModel.IsUnlocked && !ViewModel.IsSeenByPlayer);
        }

        /// <summary>
        /// Ignores key and redraws both quantity-dependent widgets on every call.
        /// </summary>
        protected override void RefreshProperty(string key)
        {
            m_quantityText.text = ViewModel.QuantityStored.ToString();
            m_placeButton.gameObject.SetActive(!m_isFtueItem && ViewModel.QuantityStored > 0);
        }
    }

    /// <summary>A character's or decoration's art, placed where the loader was asked.</summary>
    public class CollectNpcGraphicController : MonoBehaviour
    {
    }

    /// <summary>
    /// Loads a collection item's art on the given runner and hands it over on a later frame. The
    /// art is a blank object named after the item.
    /// </summary>
    public class CollectionNpcGraphicLoader
    {
        /// <summary>
        /// If this runner's GameObject is disabled or destroyed mid-load, Unity stops the coroutine
        /// and the callback never runs.
        /// </summary>
        private readonly MonoBehaviour m_runner;

        public CollectionNpcGraphicLoader(MonoBehaviour runner)
        {
            m_runner = runner;
        }

        public void GetGraphicInstance(string npcId, Action<CollectNpcGraphicController> callback, Transform parent)
        {
            m_runner.StartCoroutine(LoadRoutine(npcId, callback, parent));
        }

        private IEnumerator LoadRoutine(string npcId, Action<CollectNpcGraphicController> callback, Transform parent)
        {
            // Waiting one frame keeps the callback from running inside the GetGraphicInstance call
            // itself.
            yield return null;
            var graphic = new GameObject(npcId).AddComponent<CollectNpcGraphicController>();
            // With worldPositionStays false the new object keeps a local position of zero, so it
            // sits at parent's origin.
            graphic.transform.SetParent(parent, false);
            callback(graphic);
        }
    }
}
