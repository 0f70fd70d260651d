/*
 * Holds optional settings that Initialize unpacks into the core's full overload; Clone copies each
 * field, and ToString renders one labelled line per field.
 */
using System.Text;

namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal sealed class DTDAnalyticsConfiguration
    {
        public DTDLogLevel LogLevel { get; set; }
        /// <summary>
        /// This is nullable, so ToString prints nothing after "CurrentLevel:" when no level was
        /// set.
        /// </summary>
        public int? CurrentLevel { get; set; }
        public string UserId { get; set; }
        public string ApplicationVersion { get; set; }
        public DTDTrackingStatus TrackingAvailability { get; set; }

        /// <summary>
        /// A member-wise copy is complete here because every property is a value type or an
        /// immutable string.
        /// </summary>
        internal DTDAnalyticsConfiguration Clone()
        {
            return new DTDAnalyticsConfiguration
                {
                    LogLevel = LogLevel,
                    CurrentLevel = CurrentLevel,
                    UserId = UserId,
                    ApplicationVersion = ApplicationVersion,
                    TrackingAvailability = TrackingAvailability
                };
        }

        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine(string.Format("LogLevel: {0}", LogLevel));
            result.AppendLine(string.Format("CurrentLevel: {0}", CurrentLevel));
            result.AppendLine("UserId: " + UserId);
            result.AppendLine("ApplicationVersion: " + ApplicationVersion);
            result.AppendLine(string.Format("TrackingAvailability: {0}", TrackingAvailability));
            return result.ToString();
        }
    }
}
