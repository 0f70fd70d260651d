/*
 * Translates between this wrapper's DTD enums and the core library's E-prefixed types, with one
 * Convert overload per pair, chosen by the argument's static type. Each overload is a plain switch
 * in which every declared member maps to exactly one counterpart. Any other value, such as an
 * integer cast to the enum, throws ArgumentOutOfRangeException instead of falling back to a
 * default. Log levels are the only pair converted in both directions, so a level survives a round
 * trip unchanged. The dictionary overload reuses the referral-property overload for each key.
 */
using LansaVan.Core.External.Modules.Analytics;
using LansaVan.Core.External.Modules.Logging;
using System;
using System.Collections.Generic;

namespace LansaVan.Analytics.UnityWrapper.Windows.Convert
{
    internal static class CoreConverter
    {
        /// <summary>
        /// Unknown becomes null rather than false, so callers can still tell an unknown state apart
        /// from Disable.
        /// </summary>
        public static bool? Convert(DTDTrackingStatus trackingStatus)
        {
            switch (trackingStatus)
            {
                case DTDTrackingStatus.Unknown:
                    return null;
                case DTDTrackingStatus.Enable:
                    return true;
                case DTDTrackingStatus.Disable:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException("trackingStatus", trackingStatus, null);
            }
        }

        /// <summary>
        /// Members are paired by explicit case labels, not by numeric value, so the mapping holds
        /// even if the two enums number their members differently.
        /// </summary>
        public static DTDLogLevel Convert(ELogLevel logLevel)
        {
            switch (logLevel)
            {
                case ELogLevel.UNKNOWN:
                    return DTDLogLevel.Unknown;
                case ELogLevel.NO:
                    return DTDLogLevel.No;
                case ELogLevel.ERROR:
                    return DTDLogLevel.Error;
                case ELogLevel.WARNING:
                    return DTDLogLevel.Warning;
                case ELogLevel.INFO:
                    return DTDLogLevel.Info;
                case ELogLevel.DEBUG:
                    return DTDLogLevel.Debug;
                default:
                    throw new ArgumentOutOfRangeException("logLevel", logLevel, null);
            }
        }

        public static ELogLevel Convert(DTDLogLevel logLevel)
        {
            switch (logLevel)
            {
                case DTDLogLevel.Unknown:
                    return ELogLevel.UNKNOWN;
                case DTDLogLevel.No:
                    return ELogLevel.NO;
                case DTDLogLevel.Error:
                    return ELogLevel.ERROR;
                case DTDLogLevel.Warning:
                    return ELogLevel.WARNING;
                case DTDLogLevel.Info:
                    return ELogLevel.INFO;
                case DTDLogLevel.Debug:
                    return ELogLevel.DEBUG;
                default:
                    throw new ArgumentOutOfRangeException("logLevel", logLevel, null);
            }
        }

        public static EAccrualType Convert(DTDAccrualType accrualType)
        {
            switch (accrualType)
            {
                case DTDAccrualType.Earned:
                    return EAccrualType.EARNED;
                case DTDAccrualType.Bought:
                    return EAccrualType.BOUGHT;
                default:
                    throw new ArgumentOutOfRangeException("accrualType", accrualType, null);
            }
        }

        public static EReferralProperty Convert(DTDReferralProperty referralProperty)
        {
            switch (referralProperty)
            {
                case DTDReferralProperty.Source:
                    return EReferralProperty.SOURCE;
                case DTDReferralProperty.Campaign:
                    return EReferralProperty.CAMPAIGN;
                case DTDReferralProperty.Content:
                    return EReferralProperty.CONTENT;
                case DTDReferralProperty.Medium:
                    return EReferralProperty.MEDIUM;
                case DTDReferralProperty.Term:
                    return EReferralProperty.TERM;
                default:
                    throw new ArgumentOutOfRangeException("referralProperty", referralProperty, null);
            }
        }

        /// <summary>
        /// Null input returns null, not an empty dictionary. Each key goes through the single-key
        /// overload. That mapping is one-to-one and the source keys are already unique, so Add
        /// cannot meet a duplicate. An undefined key throws part-way, and the partly filled result
        /// is discarded.
        /// </summary>
        public static IReadOnlyDictionary<EReferralProperty, string> Convert(IDictionary<DTDReferralProperty, string> referrerData)
        {
            if (referrerData == null)
            {
                return null;
            }

            var result = new Dictionary<EReferralProperty, string>();
            foreach (var referrerPair in referrerData)
            {
                result.Add(Convert(referrerPair.Key), referrerPair.Value);
            }

            return result;
        }
    }
}
