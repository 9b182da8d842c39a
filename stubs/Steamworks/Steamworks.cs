// Stand-in for the Facepunch Steamworks client (Steamworks: SteamClient, SteamId, SteamUserStats, SteamUtils;
// Steamworks.Data.Achievement): the client starts without Steam, keeps achievements and stats in memory for the
// run, reports the machine's user name and UI language, and sends nothing.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Steamworks
{
    public struct SteamId
    {
        public ulong Value;

        public override string ToString() => Value.ToString();
    }

    public static class SteamClient
    {
        static SteamClient()
        {
            // After an engine-loop reset, Init can be called again without Shutdown. The real
            // client has no such reset.
            UnityEngine.EngineLoop.Resetting += () => IsValid = false;
        }

        public static bool IsValid { get; private set; }

        // No Steam account is here: the id is 0 and the name is the machine's user name.
        public static SteamId SteamId => default;

        public static string Name => Environment.UserName;

        /// <summary>
        /// Here Init always succeeds, even with no Steam running. Facepunch's Init throws when the
        /// Steam API fails to start, for example when Steam is not running or the app is not owned.
        /// </summary>
        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            if (IsValid) throw new Exception("Calling SteamClient.Init but is already initialized");
            IsValid = true;
        }

        /// <summary>
        /// Nothing is queued, so there is nothing to dispatch, unlike the client, which runs the
        /// pending Steam callbacks.
        /// </summary>
        public static void RunCallbacks() { }

        public static void Shutdown()
        {
            IsValid = false;
        }
    }

    // Stats and achievements for the run; while the client is not started, nothing is kept (false, 0).
    public static class SteamUserStats
    {
        internal static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        internal static readonly HashSet<string> Achieved = new HashSet<string>();

        static SteamUserStats()
        {
            UnityEngine.EngineLoop.Resetting += () =>
            {
                Stats.Clear();
                Achieved.Clear();
            };
        }

        public static bool RequestCurrentStats() => SteamClient.IsValid;

        public static bool AddStat(string name, int amount = 1)
        {
            if (!SteamClient.IsValid) return false;
            Stats.TryGetValue(name, out int value);
            Stats[name] = value + amount;
            return true;
        }

        public static int GetStatInt(string name)
        {
            if (!SteamClient.IsValid) return 0;
            Stats.TryGetValue(name, out int value);
            return value;
        }

        public static bool StoreStats() => SteamClient.IsValid;
    }

    public static class SteamUtils
    {
        // The machine's UI language in Steam's naming ("english", "schinese", "japanese", ...); "english" for any
        // language Steam does not name.
        public static string SteamUILanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                string name = culture.Name;
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "zh":
                        return name.Contains("Hant") || name.EndsWith("-TW") || name.EndsWith("-HK") || name.EndsWith("-MO")
                            ? "tchinese" : "schinese";
                    case "ja": return "japanese";
                    case "ko": return "koreana";
                    case "fr": return "french";
                    case "de": return "german";
                    case "es": return name == "es-ES" || name == "es" ? "spanish" : "latam";
                    case "it": return "italian";
                    case "pt": return name == "pt-BR" ? "brazilian" : "portuguese";
                    case "ru": return "russian";
                    case "pl": return "polish";
                    case "tr": return "turkish";
                    case "uk": return "ukrainian";
                    case "th": return "thai";
                    case "vi": return "vietnamese";
                    case "nl": return "dutch";
                    case "sv": return "swedish";
                    case "da": return "danish";
                    case "fi": return "finnish";
                    case "nb":
                    case "nn":
                    case "no": return "norwegian";
                    case "cs": return "czech";
                    case "hu": return "hungarian";
                    case "ro": return "romanian";
                    case "el": return "greek";
                    case "bg": return "bulgarian";
                    case "ar": return "arabic";
                    case "id": return "indonesian";
                    default: return "english";
                }
            }
        }
    }
}

namespace Steamworks.Data
{
    public struct Achievement
    {
        public Achievement(string name)
        {
            Identifier = name;
        }

        public string Identifier { get; }

        public bool State => SteamClient.IsValid && SteamUserStats.Achieved.Contains(Identifier);

        public bool Trigger(bool apply = true)
        {
            if (!SteamClient.IsValid) return false;
            SteamUserStats.Achieved.Add(Identifier);
            if (apply) SteamUserStats.StoreStats();
            return true;
        }

        public bool Clear()
        {
            if (!SteamClient.IsValid) return false;
            SteamUserStats.Achieved.Remove(Identifier);
            return true;
        }

        public override string ToString() => Identifier;
    }
}
