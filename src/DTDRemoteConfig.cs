/*
 * Keeps the A/B-test defaults and the resulting config view in static state guarded by one lock.
 * Setting Defaults copies the map, passes it to the core and rebuilds Config with every entry
 * marked Defaults. ApplyConfig asks the core to apply its config. It then rebuilds from defaults
 * when there are no remote parameters, or otherwise overlays the remote values on keys already in
 * Config. ResetConfig resets the core and rebuilds from defaults.
 */
using System.Collections.Generic;

using LansaVan.Analytics.UnityWrapper.Windows.Dependencies;
using LansaVan.Core.External;
using LansaVan.Core.Internal.Logs;
using LansaVan.Core.External.Tools.Extensions;

namespace LansaVan.Analytics.UnityWrapper.Windows
{
    public static class DTDRemoteConfig
    {
        static DTDRemoteConfig()
        {
            DependenciesLoader.EnsureLoaded();
        }

        public static void CacheTestExperiment()
        {
            CoreModulesMediator.ABTests.CacheTestExperiment();
        }

        public static double RemoteConfigWaiting
        {
            get { return CoreModulesMediator.ABTests.RemoteConfigWaiting; }
            set { CoreModulesMediator.ABTests.RemoteConfigWaiting = value; }
        }

        public static double GroupDefinitionWaiting
        {
            get { return CoreModulesMediator.ABTests.GroupDefinitionWaiting; }
            set { CoreModulesMediator.ABTests.GroupDefinitionWaiting = value; }
        }

        /// <summary>
        /// Guards defaultParameters and localConfig; the getters hold it only while reading the
        /// reference, and callers then use the returned object outside the lock.
        /// </summary>
        static object lockObject = new object();

        static DTDRemoteConfigCollection localConfig = new DTDRemoteConfigCollection();

        static IDictionary<string, object> defaultParameters = new Dictionary<string, object>();

        /// <summary>
        /// Set default A/B-Value's
        /// </summary>
        public static IDictionary<string, object> Defaults
        {
            get
            {
                lock (lockObject) return defaultParameters;
            }
            set
            {
                lock (lockObject)
                {
                    // A null value leaves the previous defaults in place, yet the core is still
                    // handed them and Config is rebuilt.
                    CopyToDefaultFields(value);
                    CoreModulesMediator.ABTests.DefaultParams = defaultParameters;
                    PrepareDefaultParameters(defaultParameters);
                }
            }
        }

        public static DTDRemoteConfigCollection Config
        {
            get
            {
                lock (lockObject) return localConfig;
            }
        }

        public static void ApplyConfig()
        {
            CoreModulesMediator.ABTests.ApplyConfig();

            lock (lockObject)
            {
                var remoteParams = CoreModulesMediator.ABTests.RemoteParams;
                // IsNullOrEmpty covers both a null and an empty remote map; in either case Config
                // shows only default values.
                if (remoteParams.IsNullOrEmpty())
                {
                    PrepareDefaultParameters(defaultParameters);
                    return;
                }
                RemoteParametersIntersection(remoteParams);
            }
        }


        public static void ResetConfig()
        {
            CoreModulesMediator.ABTests.ResetConfig();

            lock (lockObject)
            {
                PrepareDefaultParameters(defaultParameters);
            }
        }

        private static void CopyToDefaultFields(IDictionary<string, object> data)
        {
            if (data != null)
                defaultParameters = new Dictionary<string, object>(data);
        }

        private static void PrepareDefaultParameters(IDictionary<string, object> data)
        {
            // Reset swaps in a new dictionary, so keys from an earlier build or remote overlay are
            // dropped before the defaults are written.
            localConfig.Reset();
            foreach (var pair in data)
            {
                localConfig[pair.Key] = new DTDRemoteConfigValue(pair.Value, DTDRemoteConfigSource.Defaults);
            }
            Log.Info(typeof(DTDRemoteConfig), "[A/B-Test Module] Default parameters were applied");
        }

        /// <summary>
        /// Only keys already present in Config are updated: for a missing key the indexer returns a
        /// fresh value that is never stored, so setting its Source and Value has no effect. For
        /// example, defaults {a} and remote {a, b} leave Config with a marked Remote and no entry
        /// for b.
        /// </summary>
        private static void RemoteParametersIntersection(IDictionary<string, object> data)
        {
            foreach (var pair in data)
            {
                var value = localConfig[pair.Key];
                value.Source = DTDRemoteConfigSource.Remote;
                value.Value = pair.Value;
            }
            Log.Info(typeof(DTDRemoteConfig), "[A/B-Test Module] Remote parameters were applied");
        }
    }

    public class DTDRemoteConfigCollection : System.Collections.IEnumerable
    {
        internal IDictionary<string, DTDRemoteConfigValue> data;

        public System.Collections.IEnumerator GetEnumerator()
        {
            return data.GetEnumerator();
        }

        internal DTDRemoteConfigCollection()
        {
            data = new Dictionary<string, DTDRemoteConfigValue>();
        }

        internal DTDRemoteConfigCollection(IDictionary<string, DTDRemoteConfigValue> data)
        {
            this.data = data;
        }

        internal void Reset()
        {
            data = new Dictionary<string, DTDRemoteConfigValue>();
        }

        public DTDRemoteConfigValue this[string key]
        {
            get
            {
                // A missing key yields a new value with an empty string and source Empty, not an
                // exception; HasKey tells the two cases apart.
                return data.ContainsKey(key) ? data[key] : new DTDRemoteConfigValue("", DTDRemoteConfigSource.Empty);
            }
            set
            {
                data[key] = value;
            }
        }

        public bool HasKey(string key)
        {
            return data.ContainsKey(key);
        }
    }
}
