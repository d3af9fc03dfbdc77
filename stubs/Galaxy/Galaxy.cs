// Stand-in for the GOG Galaxy SDK (Galaxy.Api) and its GogGalaxyManager: no Galaxy client runs here, so the SDK is never initialised and no user is signed in.
using System;
using UnityEngine;

namespace Galaxy.Api
{
    public static class GalaxyInstance
    {
        public class Error : ApplicationException
        {
            public Error(string message) : base(message) { }
        }

        public class InvalidStateError : Error
        {
            public InvalidStateError(string message) : base(message) { }
        }

        public class UnauthorizedAccessError : Error
        {
            public UnauthorizedAccessError(string message) : base(message) { }
        }

        private static readonly IUser UserInstance = new IUser();
        private static readonly IStats StatsInstance = new IStats();

        public static IUser User() => UserInstance;
        public static IStats Stats() => StatsInstance;
    }

    public class IUser
    {
        internal IUser() { }

        public bool SignedIn() => false;
        public bool IsLoggedOn() => false;
    }

    /// <summary>Stats and achievements need a signed-in user: every call throws, as the SDK does without one.</summary>
    public class IStats
    {
        internal IStats() { }

        private static GalaxyInstance.Error NotSignedIn() => new GalaxyInstance.UnauthorizedAccessError("User not signed in");

        public void RequestUserStatsAndAchievements() => throw NotSignedIn();
        public void SetAchievement(string name) => throw NotSignedIn();
        public void StoreStatsAndAchievements() => throw NotSignedIn();
    }
}

/// <summary>Starts the Galaxy SDK for the game; that needs a running Galaxy client, so here it is never initialised.</summary>
public class GogGalaxyManager : MonoBehaviour
{
    private static bool _initialized;

    public static bool IsInitialized() => _initialized;
}
