/*
 * Two plain data holders for store offers: IamSaleInfo carries a purchase cap with start and end
 * moments, and IapResource pairs a SKU suffix with a coin amount, a banner string and a discount.
 * Neither has logic; the IapResource constructor only copies its four arguments.
 */
using UnityEngine.Purchasing;
using System;



public class IamSaleInfo{
    public int maxPurchases;
    public DateTimeOffset startDate;
    public DateTimeOffset endDate;

    public IamSaleInfo() {}
}

public class IapResource
{
    #region [ SKU suffix format ] *v3*
    public string skuSuffix;
    #endregion

    #region [ Normal Coins ] *v3*
    public int coinAmount;
    #endregion

    #region [ Sale Banner ] *v3*
    public string saleBanner;
    public int discount;
    #endregion

    #region [ constructor ] *v3*
    public IapResource(string skuSuffix, int coinAmount, string saleBanner, int discount)
    {
        this.skuSuffix = skuSuffix;
        this.coinAmount = coinAmount;
        this.saleBanner = saleBanner;
        this.discount = discount;
    }
    #endregion
}
