/*
 * Carries an optional difficulty and a source string for a progression start, with a copy method
 * and a two-line text form.
 */
using System.Text;

namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal sealed class DTDStartProgressionEventParameters
    {
       public int? Difficulty { get; set; }

        public string Source { get; set; }

        /// <summary>
        /// int? is a value type and strings are immutable, so later changes to either object do not
        /// reach the other.
        /// </summary>
        internal DTDStartProgressionEventParameters Clone()
        {
            return new DTDStartProgressionEventParameters()
            {
                Difficulty = Difficulty,
                Source = Source
            };
        }

        /// <summary>
        /// An unset Difficulty prints as "Difficulty: " with nothing after it.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine(string.Format("Difficulty: {0}", Difficulty.ToString()));
            result.AppendLine("Source: " + Source);
            return result.ToString();
        }
    }
}
