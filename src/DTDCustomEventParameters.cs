/*
 * Collects typed custom-event parameters in one dictionary, and the Add overloads accept only
 * bool, long, double and string values. Each Add validates the key first and logs an error instead
 * of storing when the key is null, empty, or new after the count limit is reached. Clone builds a
 * copy by re-adding each entry, and both getters hand out the live dictionary as a read-only view.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LansaVan.Core.Internal.Logs;
using LansaVan.Core.External.Resources;
using LansaVan.Core.Internal.Parameters;

namespace LansaVan.Analytics.UnityWrapper.Windows
{
    internal sealed class DTDCustomEventParameters
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void Add(string key, bool value) { SetAfterValidation(key, value); }
        public void Add(string key, long value) { SetAfterValidation(key, value); }
        public void Add(string key, double value) { SetAfterValidation(key, value); }
        public void Add(string key, string value) { SetAfterValidation(key, value); }

        private void SetAfterValidation<T>(string key, T value)
        {
            if (!ValidateKey(key)) return;

            // This is indexer assignment, so adding an existing key replaces its value rather than
            // throwing.
            parameters[key] = value;
        }

        private bool ValidateKey(string key)
        {
            if (key == null)
            {
                Log.Error(this, ErrorLogs.KeyCannotBeNull());
                return false;
            }
            if (key.Length == 0)
            {
                Log.Error(this, ErrorLogs.KeyCannotBeEmpty());
                return false;
            }
            // Once the limit is reached a new key is refused and logged; replacing a stored key
            // still goes through.
            if (!parameters.ContainsKey(key) && parameters.Count >= RestrictionParameters.CustomEventParametersMaxCount)
            {
                Log.Error(this, ErrorLogs.CustomEventParametersLimitIsReached(RestrictionParameters.CustomEventParametersMaxCount));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the stored dictionary itself, so the view reflects later Add calls.
        /// </summary>
        public IReadOnlyDictionary<string, object> GetAllParameters()
        {
            return parameters;
        }

        internal DTDCustomEventParameters Clone()
        {
            var copy = new DTDCustomEventParameters();
            foreach (var pair in parameters)
            {
                switch (pair.Value)
                {
                    // A null value can only have come from Add(key, (string)null), so it is
                    // re-added through the string overload.
                    case null: copy.Add(pair.Key, (string)null); break;
                    case bool b: copy.Add(pair.Key, b); break;
                    case long l: copy.Add(pair.Key, l); break;
                    case double d: copy.Add(pair.Key, d); break;
                    case string s: copy.Add(pair.Key, s); break;
                    default: throw new ArgumentOutOfRangeException("Value");
                }
            }
            return copy;
        }

        internal IReadOnlyDictionary<string, object> GetParameters()
        {
            return parameters;
        }

        public override string ToString()
        {
            var result = new StringBuilder();
            foreach (var pair in parameters)
            {
                result.AppendLine(string.Format("Key: {0} Value: {1}", pair.Key, pair.Value));
            }
            return result.ToString();
        }
    }
}
