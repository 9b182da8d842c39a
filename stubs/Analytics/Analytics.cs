// Stand-in for Unity Gaming Services' Unity.Services.Core (UnityServices) and Unity.Services.Analytics
// (AnalyticsService, CustomEvent): initialization succeeds at once and nothing is sent. While data collection is
// on, recorded events are kept in memory for the run (AnalyticsService.Recorded, stand-in only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    /// <summary>
    /// Unity.Services.Core also has an Initializing state between these two; this stub has none, so
    /// State goes straight from Uninitialized to Initialized.
    /// </summary>
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initialized
    }

    public static class UnityServices
    {
        static UnityServices()
        {
            UnityEngine.EngineLoop.Resetting += () => State = ServicesInitializationState.Uninitialized;
        }

        public static ServicesInitializationState State { get; private set; }

        public static Task InitializeAsync()
        {
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Analytics
{
    public abstract class Event
    {
        internal readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

        protected Event(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        protected void SetParameter(string name, object value)
        {
            Parameters[name] = value;
        }
    }

    public class CustomEvent : Event, IEnumerable<KeyValuePair<string, object>>
    {
        public CustomEvent(string name) : base(name) { }

        public object this[string key]
        {
            set => SetParameter(key, value);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => Parameters.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IAnalyticsService
    {
        void StartDataCollection();
        void StopDataCollection();
        void RecordEvent(Event evt);
        void RecordEvent(string eventName);
        void Flush();
    }

    public static class AnalyticsService
    {
        private static readonly Service _instance = new Service();

        static AnalyticsService()
        {
            UnityEngine.EngineLoop.Resetting += () =>
            {
                _instance.Collecting = false;
                _instance.Events.Clear();
            };
        }

        public static IAnalyticsService Instance => _instance;

        // Stand-in only: whether data collection is on.
        public static bool IsCollecting => _instance.Collecting;

        // Stand-in only: the events recorded while collection was on, in order, with their parameters.
        public static IReadOnlyList<(string name, IReadOnlyDictionary<string, object> parameters)> Recorded => _instance.Events;

        private sealed class Service : IAnalyticsService
        {
            public bool Collecting;
            public readonly List<(string, IReadOnlyDictionary<string, object>)> Events =
                new List<(string, IReadOnlyDictionary<string, object>)>();

            public void StartDataCollection() { Collecting = true; }

            public void StopDataCollection() { Collecting = false; }

            public void RecordEvent(Event evt)
            {
                if (evt == null) throw new ArgumentNullException(nameof(evt));
                Record(evt.Name, evt.Parameters);
            }

            public void RecordEvent(string eventName)
            {
                Record(eventName, new Dictionary<string, object>());
            }

            // Nothing is sent.
            public void Flush() { }

            private void Record(string name, IDictionary<string, object> parameters)
            {
                if (!Collecting) return;
                Events.Add((name, new Dictionary<string, object>(parameters)));
            }
        }
    }
}
