/*
 * Turns a dictionary of event parameters into an Android Bundle and logs it through one
 * FirebaseAnalytics instance shared by all objects of this class.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Firebase;
using Firebase.Analytics;
using TorroVik.DependecyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(TorroVik.Droid.DSImplementations.FirebaseAnalyticsImplementation))]
namespace TorroVik.Droid.DSImplementations
{
    public class FirebaseAnalyticsImplementation : IFirebaseAnalytics
    {
        /// <summary>
        /// Null until Init runs, so Init must be called with a context before any LogEvent call.
        /// </summary>
        static FirebaseAnalytics analytics;

        public static void Init(Context context)
        {
            analytics = FirebaseAnalytics.GetInstance(context);
        }

        public void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            var paramsBundle = new Bundle();

            foreach (var key in parameters.Keys)
            {
                var parameter = parameters.GetValueOrDefault(key);

                if (parameter is string)
                {
                    paramsBundle.PutString(key, (string)parameter);
                    continue;
                }

                // Matches only a boxed double; a boxed int or float fails this test and falls
                // through to the exception below.
                if (parameter is Double?)
                {
                    paramsBundle.PutDouble(key, (double)parameter);
                    continue;
                }

                // A null value or any type other than string or double stops the whole call, so
                // nothing from this event is logged.
                throw new ArgumentException("ParameterType not supported!");
            }
            analytics.LogEvent(eventName, paramsBundle);
        }
    }
}
