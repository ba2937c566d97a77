/*
 * Gives purchase failures and progress steps their own types, so failures reported by the store
 * and those found by the game's own checks share one enum. ToIapError turns the store's failure
 * reason into that enum.
 */
using UnityEngine.Purchasing;

namespace QuameVio.Purchasing
{
  /// <summary>Why a purchase attempt ended without the game fulfilling it.</summary>
  public enum IapError
  {
    /// <summary>
    /// Also what ToIapError returns for any store reason it does not match.
    /// </summary>
    Unknown,
    TimeOut,
    MissingCallback,
    PurchasingUnavailable,
    SimultaneousIaps,
    SkuNotProvided,
    MissingProductData,
    SkuMismatch,
    InvalidSku,
    MissingVaildator,
    ValidatorException,
    FailedValidation,
    ExistingPurchasePending,
    ProductUnavailable,
    SignatureInvalid,
    UserCancelled,
    PaymentDeclined,
    DuplicateTransaction
  }

  /// <summary>The steps of a purchase attempt, in order, as analytics reports them.</summary>
  public enum IapStep
  {
    IapRequested,
    SendingToUnityIap,
    UnityIapSuccess,
    SendingToValidate,
    TellGameToFulfill,
    GameHasFulfilled,
    FulfillmentReportedToUnityIap
  }

  public static class IapErrorExtensions
  {
    /// <summary>
    /// Each store reason with a same-named IapError maps to it, so
    /// PurchaseFailureReason.UserCancelled gives IapError.UserCancelled. Any other reason falls to
    /// Unknown, so those reasons cannot be told apart afterwards.
    /// </summary>
    public static IapError ToIapError(this PurchaseFailureReason reason)
    {
      switch (reason)
      {
        case PurchaseFailureReason.PurchasingUnavailable: return IapError.PurchasingUnavailable;
        case PurchaseFailureReason.ExistingPurchasePending: return IapError.ExistingPurchasePending;
        case PurchaseFailureReason.ProductUnavailable: return IapError.ProductUnavailable;
        case PurchaseFailureReason.SignatureInvalid: return IapError.SignatureInvalid;
        case PurchaseFailureReason.UserCancelled: return IapError.UserCancelled;
        case PurchaseFailureReason.PaymentDeclined: return IapError.PaymentDeclined;
        case PurchaseFailureReason.DuplicateTransaction: return IapError.DuplicateTransaction;
        default: return IapError.Unknown;
      }
    }
  }
}
