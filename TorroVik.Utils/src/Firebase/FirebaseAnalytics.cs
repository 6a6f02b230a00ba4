/*
 * Sends app usage events to analytics through a platform IFirebaseAnalytics implementation
 * resolved from the Xamarin.Forms DependencyService. Every public method funnels into the private
 * two-argument LogEvent, which swallows any exception so that analytics can never break the
 * calling UI flow. The top-level methods use fixed event names and at most one string parameter.
 * The nested KeylessEntry, PartID and DeviceOverview classes derive the event name from the
 * calling method's name through CallerMemberName, prefixed with the lowercased class name. As a
 * result, renaming one of those nested public methods changes the event name that is sent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using TorroVik.DependecyServices;
using Xamarin.Forms;

namespace TorroVik.Utils.Firebase
{
    public class FirebaseAnalytics
    {
        /// <summary>
        /// The service is resolved on every call rather than cached. An unregistered service (Get
        /// returning null) or a failing platform call is caught and dropped, so the event is lost
        /// silently instead of surfacing.
        /// </summary>
        private static void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            try
            {
                DependencyService.Get<IFirebaseAnalytics>().LogEvent(eventName, parameters);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Events without data still pass an empty dictionary, so the platform side always receives
        /// a non-null parameter collection.
        /// </summary>
        private static void LogEvent(string eventName)
        {
            var eventParameters = new Dictionary<string, object>();
            LogEvent(eventName, eventParameters);
        }

        public static void LogStartScreen()
        {
            LogEvent("startscreen");
        }

        public static void LogStartMSGwizard()
        {
            LogEvent("startMSGwizard");
        }

        public static void LogStartWIGwizard()
        {
            LogEvent("startWIGwizard");
        }

        public static void LogStartWebinterface()
        {
            LogEvent("startWebinterface");
        }

        public static void LogStartJobManager()
        {
            LogEvent("startJobManager");
        }

        /// <summary>
        /// Each single-value logger builds a fresh dictionary with exactly one key. The value is
        /// passed through unchanged, so null or empty strings are sent as given.
        /// </summary>
        public static void LogShowInformation(string information)
        {
            var param = new Dictionary<string, object>();
            param.Add("information", information);
            LogEvent("showInformation", param);
        }

        public static void LogSelectedSQ(string sq)
        {
            var param = new Dictionary<string, object>();
            param.Add("SQ", sq);
            LogEvent("selectedSQ", param);
        }

        public static void LogSelectedMaterial(string material)
        {
            var param = new Dictionary<string, object>();
            param.Add("material", material);
            LogEvent("selectedMaterial", param);
        }

        public static void LogSelectedNahtformen(string nahtform)
        {
            var param = new Dictionary<string, object>();
            param.Add("nahtform", nahtform);
            LogEvent("selectedNahtformen", param);
        }

        public static void LogSelectedZusatzwerkstoff(string zusatzwerkstoff)
        {
            var param = new Dictionary<string, object>();
            param.Add("zusatzwerkstoff", zusatzwerkstoff);
            LogEvent("selectedZusatzwerkstoff", param);
        }

        public static void LogSelectedGas(string gas)
        {
            var param = new Dictionary<string, object>();
            param.Add("gas", gas);
            LogEvent("selectedGas", param);
        }

        public static void LogSelectedProzess(string prozess)
        {
            var param = new Dictionary<string, object>();
            param.Add("prozess", prozess);
            LogEvent("selectedProzess", param);
        }

        public static void LogSelectedProperty(string property)
        {
            var param = new Dictionary<string, object>();
            param.Add("property", property);
            LogEvent("selectedProperty", param);
        }

        public static void LogSelectedKennlinie(string id)
        {
            var param = new Dictionary<string, object>();
            param.Add("id", id);
            LogEvent("selectedKennlinie", param);
        }

        public static void LogSelectedPosition(string position)
        {
            var param = new Dictionary<string, object>();
            param.Add("position", position);
            LogEvent("selectedPosition", param);
        }

        /// <summary>
        /// The bead count arrives as a string and is logged as text, not as a number.
        /// </summary>
        public static void LogAnzahlRaupen(string raupen)
        {
            var param = new Dictionary<string, object>();
            param.Add("raupen", raupen);
            LogEvent("anzahlRaupen", param);
        }

        public static void LogStoreSolution()
        {
            LogEvent("storeSolution");
        }

        public static void LogConnected2SQ()
        {
            LogEvent("connected2SQ");
        }

        /// <summary>
        /// Groups the keyless-entry events under the 'keylessentry_' name prefix.
        /// </summary>
        public class KeylessEntry
        {
            /// <summary>
            /// Computed on each access and lowercased with the invariant culture, so the prefix
            /// does not vary with the device language.
            /// </summary>
            private static string prefix { get { return "KeylessEntry".ToLower(CultureInfo.InvariantCulture); } }

            /// <summary>
            /// Strips a leading 'log' in any case and lowercases the rest: 'LogLogin' becomes
            /// 'login', giving 'keylessentry_login'. The length check keeps a bare 'Log' intact, so
            /// it yields 'keylessentry_log' rather than an empty action.
            /// </summary>
            private static String EventName(string action)
            {
                if (action.Length > 3 && action.StartsWith("log", StringComparison.OrdinalIgnoreCase))
                {
                    action = action.Substring(3);
                }

                return prefix + "_" + action.ToLower(CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// CallerMemberName fills caller with the public method's name, so LogLogin and
            /// LogLogout pass no argument. The argument must not be passed explicitly as null,
            /// because EventName reads its Length.
            /// </summary>
            private static void LogKeylessEntryEvent([CallerMemberName] string caller = null)
            {
                Firebase.FirebaseAnalytics.LogEvent(EventName(caller));
            }

            public static void LogLogin()
            {
                LogKeylessEntryEvent();
            }

            public static void LogLogout()
            {
                LogKeylessEntryEvent();
            }
        }

        /// <summary>
        /// Uses the same naming scheme as KeylessEntry with a 'partid_' prefix, plus an overload
        /// that attaches parameters. For example, LogStartSplit sends 'partid_startsplit'.
        /// </summary>
        public class PartID
        {
            private static string prefix { get { return "PartID".ToLower(CultureInfo.InvariantCulture); } }

            private static String EventName(string action)
            {
                if (action.Length > 3 && action.StartsWith("log", StringComparison.OrdinalIgnoreCase))
                {
                    action = action.Substring(3);
                }

                return prefix + "_" + action.ToLower(CultureInfo.InvariantCulture);
            }

            private static void LogPartIDEvent([CallerMemberName] string caller = null)
            {
                Firebase.FirebaseAnalytics.LogEvent(EventName(caller));
            }

            /// <summary>
            /// The parameters come first so that caller can stay an optional trailing argument
            /// filled by CallerMemberName.
            /// </summary>
            private static void LogPartIDEvent(Dictionary<string, object> parameters,
                [CallerMemberName] string caller = null)
            {
                Firebase.FirebaseAnalytics.LogEvent(EventName(caller), parameters);
            }

            public static void LogStart()
            {
                LogPartIDEvent();
            }

            /// <summary>
            /// Only a hash of the machine name and ID goes into the parameters, not the values
            /// themselves.
            /// </summary>
            public static void LogConnectedTo(string machineName, string machineID)
            {
                int tmp;
                try
                {
                    tmp = (machineName + "." + machineID).GetHashCode();
                }
                catch (Exception)
                {
                    tmp = 0;
                }

                // Casting to uint before X8 formatting gives eight uppercase hex digits for any
                // hash: -1 becomes 'FFFFFFFF', and the fallback 0 becomes '00000000'.
                var paramters = new Dictionary<String, object>
                {
                    ["machineNameAndIDHash"] = $"{(uint) tmp:X8}"
                };

                LogPartIDEvent(paramters);
            }

            public static void LogShowHint()
            {
                LogPartIDEvent();
            }

            /// <summary>
            /// formName and command are sent as two separate keys of the single event
            /// 'partid_buttonpressed'.
            /// </summary>
            public static void LogButtonPressed(string formName, string command)
            {
                var paramters = new Dictionary<String, object>
                {
                    ["formName"] = formName,
                    ["command"] = command
                };

                LogPartIDEvent(paramters);
            }

            public static void LogStartSplit(string scannedCode)
            {
                var paramters = new Dictionary<String, object>
                {
                    ["scannedCode"] = scannedCode
                };

                LogPartIDEvent(paramters);
            }

            public static void LogAutoProzessScanResult(string prozessedAs)
            {
                var paramters = new Dictionary<String, object>
                {
                    ["prozessedAs"] = prozessedAs
                };

                LogPartIDEvent(paramters);
            }

            public static void LogStartSplitSettings()
            {
                LogPartIDEvent();
            }

            public static void LogStartSplitSettingsHint()
            {
                LogPartIDEvent();
            }
        }

        /// <summary>
        /// Device overview events are named 'deviceoverview_' plus the method name without 'Log';
        /// for example, LogSmartManagerPressed sends 'deviceoverview_smartmanagerpressed'.
        /// </summary>
        public class DeviceOverview
        {
            private static string prefix { get { return "DeviceOverview".ToLower(CultureInfo.InvariantCulture); } }

            private static String EventName(string action)
            {
                if (action.Length > 3 && action.StartsWith("log", StringComparison.OrdinalIgnoreCase))
                {
                    action = action.Substring(3);
                }

                return prefix + "_" + action.ToLower(CultureInfo.InvariantCulture);
            }

            private static void LogDeviceOverviewEvent([CallerMemberName] string caller = null)
            {
                Firebase.FirebaseAnalytics.LogEvent(EventName(caller));
            }

            public static void LogStart()
            {
                LogDeviceOverviewEvent();
            }

            public static void LogShowMachine()
            {
                LogDeviceOverviewEvent();
            }

            public static void LogKeylessPressed()
            {
                LogDeviceOverviewEvent();
            }

            public static void LogPartIDPressed()
            {
                LogDeviceOverviewEvent();
            }

            public static void LogSetupArcSensorPressed()
            {
                LogDeviceOverviewEvent();
            }

            public static void LogSmartManagerPressed()
            {
                LogDeviceOverviewEvent();
            }
        }
    }
}
