// Plain stand-in for Firebase and Firebase Analytics: nothing is sent; each event is written to
// the log with its parameters.
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;
        public static Task<DependencyStatus> FixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        readonly string _name;
        readonly object _value;
        public Parameter(string parameterName, string parameterValue) { _name = parameterName; _value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { _name = parameterName; _value = parameterValue; }
        public override string ToString() => $"{_name}={_value}";
    }

    public static class FirebaseAnalytics
    {
        public const string EventLevelStart = "level_start";
        public const string EventLevelEnd = "level_end";
        public const string ParameterLevel = "level";
        public const string ParameterLevelName = "level_name";

        public static void SetAnalyticsCollectionEnabled(bool enabled) => Debug.Log("Analytics collection enabled: " + enabled);
        public static void SetMinimumSessionDuration(TimeSpan timeSpan) => Debug.Log("Analytics minimum session: " + timeSpan);
        public static void SetSessionTimeoutDuration(TimeSpan timeSpan) => Debug.Log("Analytics session timeout: " + timeSpan);

        public static void LogEvent(string name, params Parameter[] parameters) =>
            Debug.Log($"Analytics event {name} {string.Join(" ", parameters.Select(p => p.ToString()))}");
    }
}
