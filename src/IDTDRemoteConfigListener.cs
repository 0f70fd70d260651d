/*
 * Defines the callbacks for remote configuration events, plus the result and source enums they
 * use; DTDRemoteConfigValue also uses the source enum. All of these enums are long-backed and
 * numbered from 0 in declaration order.
 */
namespace LansaVan.Analytics.UnityWrapper.Windows
{
  public interface IDTDRemoteConfigListener
  {
    void OnReceived( DTDRemoteConfigReceiveResult result );

    void OnPrepareToChange();

    void OnChanged( DTDRemoteConfigChangeResult result, string error );
  }

  public enum DTDRemoteConfigChangeResult : long
  {
    Failure,
    Success,
    Empty
  }

  public enum DTDRemoteConfigReceiveResult : long
  {
    Failure,
    Success,
    Empty
  }

  public enum DTDRemoteConfigSource : long
  {
    Empty,
    Remote,
    Defaults
  }
}
