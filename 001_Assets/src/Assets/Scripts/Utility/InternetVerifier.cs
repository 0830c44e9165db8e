using UnityEngine;

namespace Assets.Scripts.Utility
{
public class InternetVerifier : MonoBehaviour
{
  /// <summary>
  /// Returns true on every call, with no network check.
  /// </summary>
  public static bool IsInternetOn()
	{
    //we will always return true to avoid issues
    return true;
  }
}
}
