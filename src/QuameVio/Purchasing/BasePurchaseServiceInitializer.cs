using UnityEngine;

namespace QuameVio.Purchasing
{
  /// <summary>
  /// Runs PurchaseService's coroutines; it survives scene loads so a purchase in progress is not
  /// cut off.
  /// </summary>
  public class BasePurchaseServiceInitializer : MonoBehaviour
  {
    protected virtual void Awake()
    {
      DontDestroyOnLoad(gameObject);
    }
  }

  /// <summary>
  /// Player prefs for the purchase state that must outlive the session (the attempt id and the
  /// SKU in progress).
  /// </summary>
  public static class SecurePlayerPrefs
  {
    public static void SetString(string key, string value)
    {
      PlayerPrefs.SetString(key, value);
      PlayerPrefs.Save();
    }

    public static bool HasKey(string key)
    {
      return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
      PlayerPrefs.DeleteKey(key);
      PlayerPrefs.Save();
    }
  }
}
