/*
 * Carries finish-progression data. Clone and the GetSpent/GetEarned getters copy the Spent and
 * Earned maps and turn null into empty ones, so the analytics call never receives the caller's map
 * or a null.
 */
using System.Collections.Generic;
using System.Text;

namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal sealed class DTDFinishProgressionEventParameters
    {
        public bool SuccessfulCompletion { get; set; }
        public int Duration { get; set; }
        public IDictionary<string, long> Spent { get; set; }
        public IDictionary<string, long> Earned { get; set; }

        /// <summary>
        /// After Clone, Spent and Earned are never null, even when they were null on the source.
        /// </summary>
        internal DTDFinishProgressionEventParameters Clone()
        {
            return new DTDFinishProgressionEventParameters
                {
                    SuccessfulCompletion = SuccessfulCompletion,
                    Duration = Duration,
                    Spent = Spent != null ? new Dictionary<string, long>(Spent) : new Dictionary<string, long>(),
                    Earned = Earned != null ? new Dictionary<string, long>(Earned) : new Dictionary<string, long>()
                };
        }

        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine(string.Format("SuccessfulCompletion: {0}", SuccessfulCompletion));
            result.AppendLine(string.Format("Duration: {0}", Duration));
            // A section is omitted when its map is null or empty, so a fresh instance prints only
            // the first two lines.
            if (Spent != null && Spent.Count > 0)
            {
                result.AppendLine("Spent:");
                foreach (var pair in Spent)
                {
                    result.AppendLine(string.Format("\tKey: {0} Value: {1}", pair.Key, pair.Value));
                }
            }
            if (Earned != null && Earned.Count > 0)
            {
                result.AppendLine("Earned:");
                foreach (var pair in Earned)
                {
                    result.AppendLine(string.Format("\tKey: {0} Value: {1}", pair.Key, pair.Value));
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Returns a new copy on each call; a null Spent gives an empty dictionary.
        /// </summary>
        internal IReadOnlyDictionary<string, long> GetSpent()
        {
            return (Spent == null) ? new Dictionary<string, long>() : new Dictionary<string, long>(Spent);
        }

        internal IReadOnlyDictionary<string, long> GetEarned()
        {
            return (Earned == null) ? new Dictionary<string, long>() : new Dictionary<string, long>(Earned);
        }
    }
}
