using LansaVan.Core.External;
using LansaVan.Core.External.Modules.UserCard;
using LansaVan.Core.External.Tools;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace LansaVan.Analytics.UnityWrapper.Windows
{
  /// <summary>
  ///     userCard
  /// </summary>
  internal static class DTDUserCard
  {
    /// <summary>
    /// Touching any member runs this first. That loads the dependency bindings before
    /// CoreModulesMediator is reached.
    /// </summary>
    static DTDUserCard()
    {
      Dependencies.DependenciesLoader.EnsureLoaded();
    }

    /// <summary>
    ///     Marks the user as a cheater, since the player has violated our terms of use
    /// </summary>
    /// <param name="value">
    ///     <c>true</c> If the player has violated our terms of service, otherwise <c>false</c>
    /// </param>
    public static void SetCheater(bool value)
    {
      // Writes to a predefined key through the same path as Set(key, bool). SetTester does the
      // same with its own key.
      CoreModulesMediator.UserCard.Set(UserCardKeys.CHEATER, value);
    }

    /// <summary>
    ///     Marks the user as testing one of the game versions
    /// </summary>
    /// <param name="value">
    ///     <c>true</c> if the player participate in the game, otherwise <c>false</c>
    /// </param>
    public static void SetTester(bool value)
    {
      CoreModulesMediator.UserCard.Set(UserCardKeys.TESTER, value);
    }

    /// <summary>
    ///     Method for receiving additional data about the user
    /// </summary>
    public static async Task<object> Get(String key)
    {
      // ConfigureAwait(false) means the continuation does not resume on the caller's context,
      // such as the Unity main thread.
      return await CoreModulesMediator.UserCard.Get(key).ConfigureAwait(false);
    }

    /// <summary>
    ///     Method for sending additional data about user
    /// </summary>
    /// <param name="key">
    ///     Parameter key
    /// </param>
    /// <param name="value">
    ///     Parameter value
    /// </param>
    public static void Set(String key, bool value)
    {
      CoreModulesMediator.UserCard.Set(key, value);
    }

    /// <summary>
    ///     Method for sending additional data about user
    /// </summary>
    /// <param name="key">
    ///     Parameter key
    /// </param>
    /// <param name="value">
    ///     Parameter value
    /// </param>
    public static void Set(String key, long value)
    {
      CoreModulesMediator.UserCard.Set(key, value);
    }

    /// <summary>
    ///     Method for sending additional data about user
    /// </summary>
    /// <param name="key">
    ///     Parameter key
    /// </param>
    /// <param name="value">
    ///     Parameter value
    /// </param>
    public static void Set(String key, double value)
    {
      CoreModulesMediator.UserCard.Set(key, value);
    }

    /// <summary>
    ///     Method for sending additional data about user
    /// </summary>
    /// <param name="key">
    ///     Parameter key
    /// </param>
    /// <param name="value">
    ///     Parameter value
    /// </param>
    public static void Set(String key, String value)
    {
      CoreModulesMediator.UserCard.Set(key, value);
    }

    /// <summary>
    ///     Method for remove the parameters
    /// </summary>
    /// <param name="keys">
    ///     List of parameter keys
    /// </param>
    public static void Unset(params String[] keys)
    {
      // Because of params, callers may pass zero keys; the array is forwarded unchanged.
      CoreModulesMediator.UserCard.Unset(keys);
    }

    /// <summary>
    ///     Incrementing the numeric value of
    /// </summary>
    /// <param name="key">
    ///     key parameter
    /// </param>
    /// <param name="value">
    ///     value parameter
    /// </param>
    public static void Increment(String key, long value)
    {
      CoreModulesMediator.UserCard.Increment(key, value);
    }

    /// <summary>
    ///     Incrementing the numeric value of
    /// </summary>
    /// <param name="key">
    ///     key parameter
    /// </param>
    /// <param name="value">
    ///     value parameter
    /// </param>
    public static void Increment(String key, double value)
    {
      CoreModulesMediator.UserCard.Increment(key, value);
    }

    public static void ClearUser()
    {
      CoreModulesMediator.UserCard.ClearUser();
    }
  }
}
