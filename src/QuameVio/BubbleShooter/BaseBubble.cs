/*
 * Implements the shared lifecycle of a grid bubble. A bubble starts with no board and row and col
 * at -1, is placed, and then is either popped (at once or after a scheduled delay) or dropped with
 * a temporary Rigidbody2D before it plays the same pop animation. SchedulePop starts a countdown
 * coroutine that ends in Activate and Pop. Pop and Drop raise their start events at once and their
 * end events after the pooled particle effect finishes, and that effect may fly toward the super
 * meter orb, whose HUD and manager are cached in static fields shared by all bubbles. Row and
 * column are saved and restored by reflection through a key-to-property map that subclasses can
 * extend, and off-screen callbacks disable and later restore renderers and the animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuameVio.Smurfs;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// SelectionBase makes a click in the Unity scene view select this root object rather than a
    /// child art renderer.
    /// </summary>
    [SelectionBase]
    public abstract class BaseBubble : MonoBehaviour, IBubble, IPoolable, IHandleOnOffScreen, IGridCell, ISaveable
    {
        #region Static

        /// <summary>
        /// Colour flags edited in the Inspector as a bit mask and exposed through the virtual
        /// bubbleColorMask property, which subclasses may override.
        /// </summary>
        [SerializeField]
        [BitMask(typeof(BubbleColorMask))]
        protected BubbleColorMask m_bubbleColorMask;

        [SerializeField]
        protected bool m_isAnchor;

        /// <summary>
        /// Shared by every bubble and filled lazily by the properties below, so the scene search
        /// runs once rather than once per bubble.
        /// </summary>
        protected static SuperMeterHud s_superMeterHud;
        protected static SuperManager s_superManager;

        protected static SuperMeterHud superMeterHud
        {
            get
            {
                // Unity's bool check is false both for a never-assigned field and for a destroyed
                // object, so the search runs again after the HUD is destroyed; if none exists,
                // every access searches again.
                if (!s_superMeterHud)
                {
                    s_superMeterHud = FindObjectOfType<SuperMeterHud>();
                }

                return s_superMeterHud;
            }
        }

        protected static SuperManager superManager
        {
            get
            {
                if (!s_superManager)
                {
                    s_superManager = FindObjectOfType<SuperManager>();
                }
                return s_superManager;
            }
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Shared counter: OnSpawn hands out its current value as id and then increments it, so
        /// each spawn, including reuse from the pool, gets a new id.
        /// </summary>
        private static int lastId;
        /// <summary>
        /// One yield instruction reused by every countdown, so no new one is allocated per
        /// scheduled pop.
        /// </summary>
        private static WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        /// <summary>
        /// Backing field of isScheduledToPop; clearing it through the property also stops the
        /// countdown coroutine.
        /// </summary>
        private bool m_isScheduledToPop;

        /// <summary>
        /// Handle of the running PopCountdownSequence, kept so the countdown can be stopped when
        /// Pop, Drop or OnSpawn clears the schedule.
        /// </summary>
        private Coroutine timerCoroutine;

        #endregion

        #region Public Variables

        /// <summary>
        /// Parent transform under which SetArt places pooled art; OnDespawn passes it when
        /// returning the art.
        /// </summary>
        public Transform artPlacement;
        public AudioClip popSfx;

        #endregion

        #region Protected Variables

        private Collider2D m_collider2d;

        [SerializeField]
        private bool m_isChainable;

        /// <summary>
        /// Default score returned by the virtual popScore property.
        /// </summary>
        [SerializeField]
        private int m_popScore = 25;

        [SerializeField]
        protected GameObject popEffectPrefab;

        [SerializeField]
        private int m_onScreenRadius;

        /// <summary>
        /// Each drop samples these ranges once: a random x in the horizontal range and a random y
        /// in the vertical range form one force, so samples of 60 and -20 give AddForce((60, -20)).
        /// </summary>
        [Header("Dropping configurations")]
        [Space(10.0f)]
        [SerializeField]
        protected float minHorizontalForce = -100.0f;

        [SerializeField]
        protected float maxHorizontalForce = 100.0f;

        [SerializeField]
        protected float minVerticalForce = -50.0f;

        [SerializeField]
        protected float maxVerticalForce = 50.0f;

        /// <summary>
        /// Both default to zero, so a dropped bubble gets no spin unless the range is set.
        /// </summary>
        [SerializeField]
        protected float minTorque;

        [SerializeField]
        protected float maxTorque;

        /// <summary>
        /// Picks how a dropped bubble decides when to pop: after a random duration, or once it
        /// falls to popOnYPosition.
        /// </summary>
        [Space(10.0f)]
        [SerializeField]
        protected bool popOnTimer = true;

        [Header("If pop on timer is true, use these options")]
        [SerializeField]
        protected float minDropDuration = 1.5f;

        [SerializeField]
        protected float maxDropDuration = 1.5f;

        [Header("If pop on timer is false, use this option")]
        [SerializeField]
        protected float popOnYPosition = -3.5f;

        /// <summary>
        /// Time.time at which the countdown pops; repeated schedules can only move it earlier.
        /// </summary>
        protected float m_schedulePopEndTime;
        /// <summary>
        /// Whether Activate runs before the scheduled pop; repeated schedules OR it in, so once
        /// requested it stays set until OnSpawn.
        /// </summary>
        protected bool m_activateUponPop;
        /// <summary>
        /// Nothing in this class changes it, so hiding off screen also disables the animator.
        /// </summary>
        private bool disableAnimatorOnHide = true;

        /// <summary>
        /// Pop effect whose EffectReachedTarget this bubble subscribed to, kept so the handler can
        /// unsubscribe once the particles arrive.
        /// </summary>
        private IPopEffectPoolable m_effectListeningTo;

        /// <summary>
        /// Reset to Unknown by OnDespawn.
        /// </summary>
        protected PopCondition m_wasPoppedBy;

        /// <summary>
        /// Number of AddLock calls not yet matched by RemoveLock; OnSpawn resets it to zero.
        /// </summary>
        protected int m_lockCount;

        [SerializeField]
        private bool m_shouldPersistInPool;

        /// <summary>
        /// Filled on the first HandleOnScreenExit after each spawn; OnSpawn clears them so a reused
        /// bubble with different art searches again.
        /// </summary>
        private Renderer[] renderers;
        private Animator animator;

        #endregion

        #region IBubble Implementation

        public bool isOnBoard { get; set; }
        /// <summary>
        /// Assigned from the shared counter in OnSpawn.
        /// </summary>
        public int id { get; private set; }
        /// <summary>
        /// Row and col of -1 mean the bubble has not been placed; OnSpawn sets them so, and
        /// PopAnimationSequence uses this to decide whether the effect is detached.
        /// </summary>
        public int row { get; set; }
        public int col { get; set; }

        /// <summary>
        /// Converts between the stored column and row and a hex vector; the getter builds a new
        /// value on every read, and the setter copies both coordinates.
        /// </summary>
        public VectorHex Position
        {
            get { return VectorHex.FromColumnRowCoordinates(col, row); }
            set
            {
                row = value.row;
                col = value.col;
            }
        }

        public virtual int OnScreenRadius
        {
            get { return m_onScreenRadius; }
        }

        public virtual int layer { get; protected set; }

        public PopCondition wasPoppedBy
        {
            get { return m_wasPoppedBy; }
            set { m_wasPoppedBy = value; }
        }

        public bool isChainable
        {
            get { return m_isChainable; }
            set { m_isChainable = value; }
        }

        /// <summary>
        /// Looked up once and cached; it stays null if the object has no Collider2D, which every
        /// caller here checks before use.
        /// </summary>
        public Collider2D collider2d
        {
            get
            {
                if (m_collider2d == null && gameObject != null)
                {
                    m_collider2d = GetComponent<Collider2D>();
                }
                return m_collider2d;
            }
        }

        /// <summary>
        /// Current art instance, replaced or cleared only through SetArt.
        /// </summary>
        public GameObject bubbleArt { get; protected set; }

        public GameObject prefab { get; set; }

        public bool shouldPersistInPool
        {
            get { return m_shouldPersistInPool; }
        }

        /// <summary>
        /// PopEvent and DropEvent fire when popping or dropping starts, and PopEndEvent and
        /// DropEndEvent after the pop effect finishes; OnDespawn clears the five pop and drop
        /// events.
        /// </summary>
        public event Action<IBubble> PopEvent;

        /// <summary>
        /// Carries the delay passed by the first schedule only, because later calls that shorten
        /// the countdown do not raise it.
        /// </summary>
        public event Action<IBubble, float> PopScheduledEvent;

        public event Action<IBubble> LockEvent;

        public event Action<IBubble> UnlockEvent;

        public event Action<IBubble> DropEvent;

        public event Action<IBubble> PopEndEvent;

        public event Action<IBubble> DropEndEvent;

        public event Action<IBubble> ActivateEvent;

        public event Action<IBubble> ParticlesReachedMeterEvent;

        public IBoard board { get; set; }

        public virtual BubbleColorMask bubbleColorMask
        {
            get { return m_bubbleColorMask; }
            set { m_bubbleColorMask = value; }
        }

        public int bubbleType { get; set; }

        public virtual bool isAnchor
        {
            get { return m_isAnchor; }
            set { m_isAnchor = value; }
        }

        /// <summary>
        /// True when the lock count is zero or below: two AddLock calls and one RemoveLock leave 1,
        /// so the bubble is not poppable. Pop itself does not check this, so callers must.
        /// </summary>
        public virtual bool isPoppable
        {
            get { return m_lockCount <= 0; }
        }

        public bool isScheduledToPop
        {
            get { return m_isScheduledToPop; }
            private set
            {
                m_isScheduledToPop = value;
                // Only clearing the flag stops the timer; setting it just marks the bubble, and
                // SchedulePop then starts the coroutine itself.
                if (!m_isScheduledToPop && timerCoroutine != null)
                {
                    StopCoroutine(timerCoroutine);
                    timerCoroutine = null;
                }
            }
        }

        /// <summary>
        /// Both flags are reset by OnSpawn and guard Pop and SchedulePop against running twice.
        /// </summary>
        public bool isPopped { get; private set; }

        public bool isDropped { get; private set; }

        public virtual int popScore
        {
            get { return m_popScore; }
        }

        /// <summary>
        /// Used instead of popEffectPrefab, but only when popEffectPrefab is also set, because the
        /// early exit in PopAnimationSequence checks that field first.
        /// </summary>
        public GameObject OverridePopEffectPrefab { get; set; }

        #endregion

        #region Life Cycle

        /// <summary>
        /// The object's layer before any drop moves it to the drop layer; OnSpawn puts it back.
        /// </summary>
        private int m_spawnLayer;

        /// <summary>
        /// Calling OnSpawn here gives a freshly created instance the same reset state and a new id.
        /// </summary>
        private void Awake()
        {
            m_spawnLayer = gameObject.layer;
            OnSpawn();
        }

        #endregion

        #region IBubble Methods

        /// <summary>
        /// Ignored once popped or dropped. Scheduled at t=10 with delay 2 the end is 12; a second
        /// call at t=11 with delay 0.5 moves it to min(11.5, 12) = 11.5, and a later call with
        /// delay 5 keeps 11.5.
        /// </summary>
        public virtual void SchedulePop(float delay, bool activateUponPop)
        {
            if (isPopped || isDropped) return;

            if (isScheduledToPop)
            {
                m_schedulePopEndTime = Mathf.Min(Time.time + delay, m_schedulePopEndTime);
                m_activateUponPop = (activateUponPop || m_activateUponPop);
            }
            else
            {
                isScheduledToPop = true;
                m_schedulePopEndTime = Time.time + delay;
                m_activateUponPop = activateUponPop;
                // The flags are set before the coroutine starts, so PopScheduledEvent listeners
                // already see isScheduledToPop as true.
                timerCoroutine = StartCoroutine(PopCountdownSequence());
                PopScheduledEvent.Dispatch(this, delay);
            }
        }

        /// <summary>
        /// Clearing the schedule first stops any pending countdown, so the timer does not pop the
        /// bubble again.
        /// </summary>
        public virtual void Pop()
        {
            if (isPopped || isDropped) return;

            isScheduledToPop = false;
            isPopped = true;
            // PopEvent fires before the animation starts; PopEndEvent follows from
            // PopSequenceRoutine after the effect ends.
            PopEvent.Dispatch(this);

            PopSequence();
        }

        /// <summary>
        /// Clearing isDropped lets Pop pass its guard even for a falling bubble, and the animation
        /// then treats it as a popped bubble when picking the meter action and parenting the
        /// effect.
        /// </summary>
        public virtual void PopIgnoreDrop()
        {
            isDropped = false;
            Pop();
        }

        /// <summary>
        /// Within this class it is called only from PopAnimationSequence, after the on-screen and
        /// effect-prefab checks, so off-screen pops make no sound.
        /// </summary>
        protected void PlayPopSfx()
        {
            if (popSfx != null)
            {
                AudioManager.instance.PlaySoundEffect(popSfx);
            }
        }

        /// <summary>
        /// Cancels any schedule, marks the bubble dropped and raises DropEvent before the fall
        /// starts; isDropped then makes later Pop and SchedulePop calls return early.
        /// </summary>
        public virtual void Drop()
        {
            isScheduledToPop = false;
            isDropped = true;
            DropEvent.Dispatch(this);

            StartCoroutine(DropSequenceRoutine());
        }

        /// <summary>
        /// The base version only raises ActivateEvent; subclasses override it to add their own
        /// effect.
        /// </summary>
        public virtual void Activate()
        {
            DispatchActivateEvent();
        }

        protected void DispatchActivateEvent()
        {
            ActivateEvent.Dispatch(this);
        }

        /// <summary>
        /// Both interfaces declare gameObject, and these explicit members route each one to the
        /// component's own gameObject.
        /// </summary>
        GameObject IBubble.gameObject
        {
            get { return base.gameObject; }
        }

        GameObject IPoolable.gameObject
        {
            get { return base.gameObject; }
        }

        /// <summary>
        /// Adds one entry per key of the mapping and reads the value by property name; with the
        /// base mapping the result holds the current col and row under "col" and "row".
        /// </summary>
        public virtual Dictionary<string, object> GetSaveData()
        {
            Dictionary<string, object> saveData = new Dictionary<string, object>();
            var propertyNameMapping = KeyAndPropertyNameMapping();
            foreach (var key in propertyNameMapping.Keys)
            {
                if (!propertyNameMapping.ContainsKey(key))
                {
                    LogIt.Error(this, "Cannot find key: " + key);
                    continue;
                }
                string propertyName = propertyNameMapping[key];
                object value = PropertyHelper.GetPropertyValue(this, propertyName);
                saveData.Add(key, value);
            }

            return saveData;
        }

        /// <summary>
        /// Skips keys missing from the mapping and names with no public property, then converts
        /// each value to the property's runtime type, so a stored long 3 is set on row as int 3.
        /// </summary>
        public virtual void Load(Dictionary<string, object> saveData)
        {
            if (saveData == null)
            {
                LogIt.Error(this, "Cannot load a null saveData");
                return;
            }
            var propertyNameMapping = KeyAndPropertyNameMapping();
            foreach (var kvp in saveData)
            {
                string key = kvp.Key;
                object value = kvp.Value;
                if (!propertyNameMapping.ContainsKey(key))
                {
                    continue;
                }
                string propertyName = propertyNameMapping[key];
                // GetType gives the runtime subclass, so properties that subclasses add to the
                // mapping are found too.
                var propertyInfo = GetType().GetProperty(propertyName);
                if (propertyInfo != null)
                {
                    //If the property type is an enum, convert value to the enum
                    Type propertyType = propertyInfo.GetValue(this, null).GetType();
                    // Convert.ChangeType cannot build an enum, so Enum.ToObject turns the stored
                    // number into one.
                    if (propertyType.IsEnum)
                    {
                        object convertedValue = Enum.ToObject(propertyType, value);
                        propertyInfo.SetValue(this, convertedValue, null);
                        continue;
                    }

                    propertyInfo.SetValue(this, Convert.ChangeType(value, propertyType), null);
                }
            }
        }

        /// <summary>
        /// Each call must be matched by one RemoveLock; the bubble is poppable only when the count
        /// is back at zero or below.
        /// </summary>
        public void AddLock()
        {
            m_lockCount++;

        }

        public void RemoveLock()
        {
            m_lockCount--;
            // The count is not clamped, so after logging the bubble stays poppable with a negative
            // count.
            if (m_lockCount < 0)
            {
                LogIt.Error(this, "m_lock = " + m_lockCount + ". That doesn't seem right.");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Keys are the save-data names and values the property names that GetSaveData and Load
        /// access by reflection; subclasses override this to add their own entries.
        /// </summary>
        protected virtual Dictionary<string, string> KeyAndPropertyNameMapping()
        {
            var mapping = new Dictionary<string, string>();
            mapping.Add("col", PropertyHelper<BaseBubble>.GetProperty(x => x.col).Name);
            mapping.Add("row", PropertyHelper<BaseBubble>.GetProperty(x => x.row).Name);
            return mapping;
        }

        private IEnumerator PopCountdownSequence()
        {
            yield return waitForEndOfFrame; // wait one frame because our popping code is not idempotent, and this can be called mutliple times during the same frame

            // Polls each frame rather than waiting a fixed time, so a later SchedulePop that moves
            // the end time earlier takes effect without restarting the coroutine.
            while (Time.time < m_schedulePopEndTime)
            {
                yield return null;
            }

            // Activate runs before Pop, so activation effects happen while the bubble is not yet
            // marked popped.
            if (m_activateUponPop)
            {
                Activate();
            }

            // If Activate or another caller already popped the bubble, the second Pop is skipped.
            if (!isPopped)
            {
                Pop();
            }
        }

        protected virtual IEnumerator DropSequenceRoutine()
        {
            if (!gameObject.activeInHierarchy)
            {
                LogIt.Error(this, "Cannot start DropSequenceRoutine on an inactive gameObject");
                yield break;
            }
            gameObject.layer = 10;

            // Added fresh for each drop and destroyed before the pop animation, so the bubble is
            // no longer driven by physics once it pops.
            Rigidbody2D rigidbody2d = gameObject.AddComponent<Rigidbody2D>();

            if (rigidbody2d == null)
            {
                LogIt.Error(this, "Unexpected null rigidbody2d");
                yield break;
            }
            // Non-kinematic with gravity scale 1, so the bubble falls under the project's gravity
            // after the random push and spin.
            rigidbody2d.isKinematic = false;
            rigidbody2d.gravityScale = 1.0f;
            rigidbody2d.AddForce(Vector2.right * UnityEngine.Random.Range(minHorizontalForce, maxHorizontalForce) + Vector2.up * UnityEngine.Random.Range(minVerticalForce, maxVerticalForce));
            var torqueForce = UnityEngine.Random.Range(minTorque, maxTorque);
            rigidbody2d.AddTorque(torqueForce);

            if (popOnTimer)
            {
                float elapsedTime = 0;
                float dropDuration = UnityEngine.Random.Range(minDropDuration, maxDropDuration);
                // Adds Time.deltaTime once per frame, so a 1.5 second drop at 60 frames per second
                // takes about 90 frames.
                while (elapsedTime < dropDuration)
                {
                    elapsedTime += Time.deltaTime;
                    yield return null;

                    if (!gameObject.activeInHierarchy)
                    {
                        LogIt.Error(this, "Unexpected destroy during DropSequenceRoutine");
                        yield break;
                    }
                }
            }
            else
            {
                // Keeps falling while above the threshold; with the default -3.5 it pops on the
                // first frame at or below y = -3.5.
                while (gameObject.transform.position.y > popOnYPosition)
                {
                    yield return null;

                    if (!gameObject.activeInHierarchy)
                    {
                        LogIt.Error(this, "Unexpected destroy during DropSequenceRoutine");
                        yield break;
                    }
                }
            }

            Destroy(rigidbody2d);
            // Waits for the full pop animation before DropEndEvent; a dropped bubble raises
            // DropEndEvent but never PopEndEvent.
            yield return StartCoroutine(PopAnimationSequence());

            if (!gameObject.activeInHierarchy)
            {
                LogIt.Error(this, "Unexpected destroy at the end of the DropSequenceRoutine");
                yield break;
            }
            DispatchDropEndEvent();
        }

        private void PopSequence()
        {
            StartCoroutine(PopSequenceRoutine());
        }

        protected virtual IEnumerator PopSequenceRoutine()
        {
            yield return StartCoroutine(PopAnimationSequence());
            // Raised once the pop animation coroutine ends.
            DispatchPopEndEvent();
        }

        protected virtual IEnumerator PopAnimationSequence()
        {
            // An off-screen bubble leaves here before the collider is disabled or the art is
            // hidden, so it skips the whole effect.
            if (!IsOnScreen(this))
            {
                // Don't play effect if off screen
                yield break;
            }
            // Early out if no particles set
            if (popEffectPrefab == null)
            {
                yield break;
            }
            PlayPopSfx();

            GameObject popEffectGameObject;
            if (OverridePopEffectPrefab != null)
            {
                popEffectGameObject = PoolManager.GetInstance(OverridePopEffectPrefab);
            }
            else
            {
                popEffectGameObject = PoolManager.GetInstance(popEffectPrefab);
            }

            ParticleSystem childParticleSystem = null;

            if (popEffectGameObject != null)
            {
                popEffectGameObject.transform.SetParent(gameObject.transform);
                popEffectGameObject.transform.localPosition = Vector3.zero;
                popEffectGameObject.transform.localScale = Vector3.one;
                popEffectGameObject.transform.localRotation = Quaternion.identity;

                m_effectListeningTo = popEffectGameObject.GetComponent<IPopEffectPoolable>();
                if (m_effectListeningTo != null)
                {
                    // Drop outranks Pop, so a falling bubble reports Drop even if it was also
                    // popped.
                    var action = isDropped ? SuperManager.PopOrDrop.Drop : (isPopped ? SuperManager.PopOrDrop.Pop : SuperManager.PopOrDrop.Unknown);
                    var willExtendSuperMeter = superManager.CanFillSuperMeter(this, action);

                    // Particles fly to the orb only when the manager says the meter will fill and
                    // the orb's height is on screen; otherwise InitTarget(null) sends the effect
                    // straight to its end.
                    if (willExtendSuperMeter && superMeterHud != null && IsPositionOnScreen(superMeterHud.MeterOrbLocationTransform.position))
                    {
                        m_effectListeningTo.InitTarget(superMeterHud.MeterOrbLocationTransform);
                        // Removed again in DispatchParticlesReachedMeterEvent, so each
                        // subscription fires once.
                        m_effectListeningTo.EffectReachedTarget += DispatchParticlesReachedMeterEvent;
                    }
                    else // jump straight into the end of the effect
                    {
                        m_effectListeningTo.InitTarget(null);
                    }
                }
                // Detach to allow finish animation if ligit ( not during startup)
                if (row != -1 && col != -1 && !isDropped)
                {
                    // Moving the effect under the board container lets it finish where the bubble
                    // was; a dropped bubble's effect stays a child of the bubble.
                    popEffectGameObject.transform.parent = board.bubbleContainer;
                }
                childParticleSystem = popEffectGameObject.GetComponentInChildren<ParticleSystem>();
                if (childParticleSystem != null)
                {
                    // Play(true) also starts the particle systems nested under this one.
                    childParticleSystem.Play(true);
                }
            }

            // The collider is disabled and the art hidden as soon as the effect starts, even when
            // no particle system is found.
            if (collider2d != null)
            {
                collider2d.enabled = false;
            }

            if (bubbleArt != null)
            {
                bubbleArt.SetActive(false);
            }

            // Waits while the particles play; with no particle system the loop is skipped and the
            // effect goes back to the pool at once.
            while (childParticleSystem != null && childParticleSystem.isPlaying)
            {
                yield return null;

                // Animation is over or this has been destroyed
                if (!gameObject.activeInHierarchy)
                {
                    yield break;
                }
            }

            PoolManager.PoolObject(popEffectGameObject);
        }

        /// <summary>
        /// Unsubscribes on the first arrival, so a pooled effect reused by another bubble does not
        /// call back into this one.
        /// </summary>
        private void DispatchParticlesReachedMeterEvent()
        {
            ParticlesReachedMeterEvent.Dispatch(this);
            m_effectListeningTo.EffectReachedTarget -= DispatchParticlesReachedMeterEvent;
        }

        private void DispatchPopEndEvent()
        {
            PopEndEvent.Dispatch(this);

        }

        protected void DispatchDropEndEvent()
        {
            DropEndEvent.Dispatch(this);
        }

        /// <summary>
        /// Logs and does nothing when no handler is subscribed; otherwise it invokes the delegate
        /// directly with this bubble.
        /// </summary>
        protected void LockBoard()
        {
            if (LockEvent == null)
            {
                LogIt.Error(this, "LockBoard has a null LockEvent");
                return;
            }
            LockEvent(this);
        }

        protected void UnlockBoard()
        {
            if (UnlockEvent == null)
            {
                LogIt.Error(this, "UnlockBoard has a null UnlockEvent");
                return;
            }
            UnlockEvent(this);
        }

        /// <summary>
        /// Returns the current art to the pool and, if artPrefab is given, takes a new instance and
        /// resets its local transform under artPlacement; passing null only clears the art, as
        /// OnDespawn does.
        /// </summary>
        protected virtual void SetArt(GameObject artPrefab, Transform artPlacement)
        {
            // If player bubble show all renderers
            if (this is ColoredBubble && bubbleArt != null)
            {
                // Re-enables renderers that off-screen handling may have disabled, so the art goes
                // back to the pool visible.
                Renderer[] renderers = bubbleArt.GetComponentsInChildren<Renderer>();
                foreach (Renderer renderer in renderers)
                {
                    if (renderer != null)
                    {
                        renderer.enabled = true;
                    }
                }
            }

            // Pool current bubbleArt if it exists
            if (bubbleArt)
            {
                PoolManager.PoolObject(bubbleArt);
                bubbleArt = null;
            }

            // If we are looking to destroy the bubbleArt return.
            //  if we want to just return the bubbleArt without asigning a new art we shouldn't be here.
            if (!artPrefab)
            {
                return;
            }

            bubbleArt = PoolManager.GetInstance(artPrefab);
            bubbleArt.gameObject.transform.parent = artPlacement;
            bubbleArt.gameObject.transform.localPosition = Vector3.zero;
            bubbleArt.gameObject.transform.localScale = Vector3.one;
            bubbleArt.gameObject.transform.localRotation = Quaternion.identity;
        }

        #endregion

        #region IPoolable Methods

        /// <summary>
        /// Resets every per-use flag, so a pooled bubble behaves like a new one: unplaced,
        /// unlocked, not scheduled, popped or dropped, with a collider on, its own layer and a new id.
        /// </summary>
        public virtual void OnSpawn()
        {
            board = null;
            m_activateUponPop = false;
            // Set through the property, so a countdown left over from the previous use is stopped.
            isScheduledToPop = false;
            isPopped = false;
            isDropped = false;
            m_lockCount = 0;
            row = -1;
            col = -1;

            if (collider2d != null)
            {
                collider2d.enabled = true;
            }

            id = lastId++;
            gameObject.layer = m_spawnLayer;
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.one;

            // Cleared so the next HandleOnScreenExit collects the renderers and animator of the
            // current art.
            renderers = null;
            animator = null;
        }

        /// <summary>
        /// Drops the pop and drop subscribers, returns the art to the pool and removes a falling
        /// drop's body before the bubble is reused.
        /// </summary>
        public virtual void OnDespawn()
        {
            wasPoppedBy = PopCondition.Unknown;

            PopEvent = null;
            PopScheduledEvent = null;
            PopEndEvent = null;
            DropEvent = null;
            DropEndEvent = null;

            SetArt(null, artPlacement);

            // A drop cut short by the despawn leaves its body behind, which would make the reused
            // bubble fall.
            Rigidbody2D dropBody = GetComponent<Rigidbody2D>();
            if (dropBody != null)
            {
                Destroy(dropBody);
            }

            if (OverridePopEffectPrefab != null)
            {
                OverridePopEffectPrefab = null;
            }
        }

        #endregion

        #region OnScreen / OffScreen handling

        /// <summary>
        /// Holds only renderers that were enabled when hidden, so on return a renderer switched off
        /// for another reason stays off.
        /// </summary>
        private List<Renderer> m_hiddenRenderers;
        private List<Renderer> hiddenRenderers
        {
            get
            {
                if (m_hiddenRenderers == null)
                {
                    m_hiddenRenderers = new List<Renderer>();
                }

                return m_hiddenRenderers;
            }
        }

        private Animator disabledAnimator;

        /// <summary>
        /// Read from Camera.main on first use and kept per bubble, so later camera moves or screen
        /// resizes do not change it.
        /// </summary>
        private float? m_topOfScreen;
        private float topOfScreen
        {
            get
            {
                if (m_topOfScreen == null)
                {
                    m_topOfScreen = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height).y;
                }
                return m_topOfScreen.Value;
            }
        }

        private float? m_bottomOfScreen;
        private float bottomOfScreen
        {
            get
            {
                if (m_bottomOfScreen == null)
                {
                    // The screen point (0, 0, 0) maps to the bottom-left of the view, whose y is
                    // the bottom edge.
                    m_bottomOfScreen = Camera.main.ScreenToWorldPoint(Vector3.zero * Screen.height).y;
                }
                return m_bottomOfScreen.Value;
            }
        }

        private bool? isVisibleOnScreen;

        public virtual void HandleOnScreenEnter()
        {
            isVisibleOnScreen = true;
            foreach (var renderer in hiddenRenderers) //re-enable renderers that were previously disabled by handleOnScreenExit
            {
                if (renderer)
                {
                    renderer.enabled = true;
                }
            }
            hiddenRenderers.Clear();

            if (disableAnimatorOnHide && disabledAnimator != null)
            {
                disabledAnimator.enabled = true;
                disabledAnimator = null;
            }
        }

        /// <summary>
        /// Disables only renderers that are enabled now and records them, so HandleOnScreenEnter
        /// restores exactly these.
        /// </summary>
        public virtual void HandleOnScreenExit()
        {
            isVisibleOnScreen = false;

            if (renderers == null)
            {
                // The true argument also collects renderers under inactive children, so they are
                // cached too.
                renderers = GetComponentsInChildren<Renderer>(true); // include inactive renderers
            }
            if (animator == null)
            {
                animator = GetComponentInChildren<Animator>();
            }

            foreach (var renderer in renderers)
            {
                if (!renderer) continue;
                if (renderer.enabled)
                {
                    hiddenRenderers.Add(renderer);
                    renderer.enabled = false;
                }
            }

            if (disableAnimatorOnHide && animator != null)
            {
                animator.enabled = false;
                disabledAnimator = animator;
            }
        }


        /// <summary>
        /// True only when the handler is a bubble whose height lies strictly between the screen
        /// edges; x is not checked.
        /// </summary>
        protected bool IsOnScreen(IHandleOnOffScreen handler)
        {
            var bubble = handler as IBubble;
            return bubble != null && IsPositionOnScreen(bubble.gameObject.transform.position);
        }
        /// <summary>
        /// With top 5 and bottom -5, y = 4.9 counts as on screen, while y = 5 or -5 does not.
        /// </summary>
        protected bool IsPositionOnScreen(Vector3 position)
        {
            return position.y < topOfScreen && position.y > bottomOfScreen;
        }

        #endregion
    }
}
