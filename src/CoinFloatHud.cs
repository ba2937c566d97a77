/*
 * Plays the coin-reward effect. StartFloat shows a "+N" tooltip at the source, spawns up to
 * m_maxFloaterCount pooled coin floaters that burst into a ring around the source and then fly to
 * the destination, and records a transaction for the batch. All floaters from one call share that
 * transaction's FloatId, and the first to arrive removes it, so CoinFloatUpdate fires at most once
 * per batch with its coinValue. Finished floaters and tooltips go back to the pool through their
 * done events.
 */
using System;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

public class CoinFloatHud : MonoBehaviour
{
    [SerializeField]
    private float m_floatTimeGap;

    [SerializeField]
    private GameObject m_floaterPrefab;

    [SerializeField]
    private GameObject m_currencyTooltipPrefab;

    [SerializeField]
    private AnimationCurve m_xCurve;

    [SerializeField]
    private AnimationCurve m_yCurve;

    [SerializeField]
    private AudioClip m_coinCollectSFX;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float m_coinSFXVolume;

    [SerializeField]
    private float m_radius;

    [SerializeField]
    private float m_burstDuration;

    [SerializeField]
    private float m_floatDelay;

    [SerializeField]
    private float m_floatDuration;

    [SerializeField]
    private float m_currencyCountDisplacement;

    [SerializeField]
    private float m_coinDivisor = 10;

    [SerializeField]
    private float m_maxFloaterCount = 10;

    private Vector3 m_sourceWorldPos;

    private Vector3 m_destinationWorldPos;

    public event Action<int> CoinFloatUpdate;

    /// <summary>
    /// Holds the open batches that are waiting for their first floater to arrive, looked up by
    /// FloatId.
    /// </summary>
    private List<CoinFloatTransaction> m_floatTransactionList;

    private long m_lastFloatId;

    void Awake()
    {
        m_floatTransactionList = new List<CoinFloatTransaction>();
    }

    public void StartFloat(int coinDelta, int coinValue, Transform sourceTransform, Vector3 worldPos, Transform destinationTransform)
    {
        // m_coinDivisor is a float, so the division is not truncated. A coinDelta of 25 with a
        // divisor of 10 gives 2.5, rounded up to 3 floaters, while 250 gives 25, capped to 10 by
        // m_maxFloaterCount.
        var floaterCount = (int)Mathf.Min(Mathf.CeilToInt(coinDelta / m_coinDivisor), m_maxFloaterCount);

        // A running count serves as the batch id, so two batches started together still differ;
        // each floater carries it back to HandleFloatDone.
        CoinFloatTransaction coinFloatTransaction = new CoinFloatTransaction()
        {
            FloatId = ++m_lastFloatId,
            coinValue = coinValue
        };

        m_floatTransactionList.Add(coinFloatTransaction);

        var coinDisplacement = sourceTransform.TransformPoint(Vector3.down * m_currencyCountDisplacement);
        SpawnCurrencyCountTooltip(coinDelta, coinDisplacement + worldPos);

        // Burst points are computed once for the whole batch, so each floater gets its own evenly
        // spaced slot on the ring.
        var burstPositions = GetBurstPositions(sourceTransform, worldPos, floaterCount, m_radius);        

        for (int floaterIndex = 0; floaterIndex < floaterCount; floaterIndex++)
        {
            var floaterInstance = PoolManager.GetInstance(m_floaterPrefab);
            floaterInstance.transform.SetParent(transform, false);
            floaterInstance.transform.position = sourceTransform.position + worldPos;
            floaterInstance.transform.localScale = Vector3.one;

            var floater = floaterInstance.GetComponent<CoinFloater>();
            floater.DoneFloater += HandleFloatDone;
            // Each later floater flies m_floatTimeGap seconds longer, so with a positive gap the
            // coins land one after another, index 0 first.
            floater.InitFloater(coinFloatTransaction.FloatId, burstPositions[floaterIndex], destinationTransform.position, m_xCurve, m_yCurve, m_burstDuration, m_floatDelay, m_floatDuration + m_floatTimeGap * floaterIndex);
        }   
    }

    void SpawnCurrencyCountTooltip(int coinDelta, Vector3 position){
        var tooltipInstance = PoolManager.GetInstance(m_currencyTooltipPrefab);
        tooltipInstance.transform.SetParent(transform, false);
        tooltipInstance.transform.position = position;
        tooltipInstance.transform.localScale = Vector3.one;
        var currencyCountTooltip = tooltipInstance.GetComponent<CurrencyCountTooltip> ();
        currencyCountTooltip.InitTooltip (coinDelta);
        currencyCountTooltip.DoneTooltip += HandleToolTipDone;
    }

    void HandleFloatDone(CoinFloater coinFloater)
    {
        // Unsubscribing before pooling keeps a reused floater from calling this handler twice.
        coinFloater.DoneFloater -= HandleFloatDone;

        if(m_coinCollectSFX != null)
        {
            AudioManager.instance.PlaySoundEffect(m_coinCollectSFX, m_coinSFXVolume);
        }

        PoolManager.PoolObject(coinFloater);

        // Later floaters of the same batch find no transaction here, so only the first arrival
        // reports the coins.
        var coinFloatTransaction = m_floatTransactionList.Find((x) => x.FloatId == coinFloater.FloatId);
        if (coinFloatTransaction != null)
        {
            m_floatTransactionList.Remove(coinFloatTransaction);
            if (CoinFloatUpdate != null)
            {
                CoinFloatUpdate(coinFloatTransaction.coinValue);
            }
        }
    }

    void HandleToolTipDone(CurrencyCountTooltip currencyCountTooltip)
    {
        currencyCountTooltip.DoneTooltip -= HandleToolTipDone;
        PoolManager.PoolObject(currencyCountTooltip);
    }

    private Vector3 GetBurstPosition(Transform sourceTransform, float radius)
    {
        // Random.Range with int arguments returns a whole degree from -180 to 179.
        float angle = Mathf.Deg2Rad * UnityEngine.Random.Range(-180, 180);

        Vector2 circlePoint = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)) * radius;

        return sourceTransform.TransformPoint(new Vector3(circlePoint.x, circlePoint.y, 0f));
    }

    private Vector3[] GetBurstPositions(Transform sourceTransform, Vector3 displacementPos, int itemCount, float radius)
    {
        var burstPositions = new Vector3[itemCount];
        // Angles start at 0 and step evenly around the circle; with 4 items the step is 90
        // degrees.
        var angleStep = 360f / itemCount;
        var circlePoint = Vector2.zero;
        float angle = 0f;

        for (int i = 0; i < itemCount; i++)
        {
            angle = Mathf.Deg2Rad * angleStep * i;

            // Using sine for x and cosine for y puts the first point straight up the source's
            // local Y axis and the rest clockwise: 4 items give (0,r), (r,0), (0,-r), (-r,0).
            circlePoint.x = Mathf.Sin(angle);
            circlePoint.y = Mathf.Cos(angle);
            circlePoint *= radius;

            burstPositions[i] = sourceTransform.TransformPoint(new Vector3(circlePoint.x, circlePoint.y, 0f));
            // Only x and y take the displacement, so z stays where TransformPoint put it.
            burstPositions[i].x += displacementPos.x;
            burstPositions[i].y += displacementPos.y;
        }

        return burstPositions;
    }

    private class CoinFloatTransaction
    {
        public long FloatId;
        public int coinValue;
    }
}
