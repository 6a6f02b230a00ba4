/*
 * A contract for logging a named event with a dictionary of parameters.
 */
using System.Collections.Generic;

namespace TorroVik.DependecyServices
{
    public interface IFirebaseAnalytics
    {
        void LogEvent(string eventName, Dictionary<string, object> parameters);
    }
}
