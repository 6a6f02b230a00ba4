/*
 * Collects setting key strings in one static class, so that readers and writers of a setting share
 * one identifier instead of repeating the literal. Because they are const, each value is copied
 * into the referencing code at build time, so any change needs those callers rebuilt.
 */
using System;

namespace TorroVik.Utils.Constants
{
    public static class SettingsConstants
    {
        public const String IsMetricPropertiesKey = "SettingIsMetric";
        public const String IsEnNormPropertiesKey = "SettingIsEnNorm";

        public const String ThermalEfficencyPropertiesKey = "SettingsThermalEfficency";
        public const String ThermalEfficencyWigPropertiesKey = "SettingsThermalEfficency_Wig"; // for WIG

        public const String FillerLengthWigPropertiesKey = "SettingsFillerLengthWig";
        public const String FillerLengthRestWigPropertiesKey = "SettingsFillerLengthRestWig";

        public const String IAM_UserWasLoggedInPropertiesKey = "wasLoggedIn";

        public const String ImportV2isDonePropertiesKey = "importV2isDone";

        public const String LastAzureSyncPropertiesKey = "LastAzureSync";

        public const String IsFirstJobManagerOpenPropertiesKey = "FirstJobManagerOpen";

        public const String ArcSensorLastWireTypes = "ArcSensorLastWireTypes";
    }
}
