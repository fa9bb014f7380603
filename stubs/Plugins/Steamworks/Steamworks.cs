// Stand-in of the Steamworks wrapper: SteamAPI, SteamUser, SteamFriends, SteamUserStats and Callback<T>.
// Plain replacement of the Steam service: the user is this machine's user, achievements and int stats live in memory.
// Host-facing: SteamFriends.SetPersonaName(name) changes the name and raises PersonaStateChange_t to every Callback created for it.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    [Flags]
    public enum EPersonaChange
    {
        k_EPersonaChangeName = 0x0001,
    }

    public struct PersonaStateChange_t
    {
        public ulong m_ulSteamID;
        public EPersonaChange m_nChangeFlags;
    }

    public static class SteamAPI
    {
        static bool s_Running;

        public static bool Init()
        {
            s_Running = true;
            return true;
        }

        public static bool IsSteamRunning()
        {
            return s_Running;
        }

        // Callbacks are delivered when they are raised, so there is nothing left to pump here.
        public static void RunCallbacks() { }

        public static void Shutdown()
        {
            s_Running = false;
        }
    }

    public static class SteamUser
    {
        // An individual account id in the public universe, made from this machine's user name.
        static readonly CSteamID s_Id = new CSteamID(76561197960265728UL + AccountId(Environment.UserName));

        static uint AccountId(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
                hash = (hash ^ c) * 16777619;
            return (hash & 0x7FFFFFFF) | 1;
        }

        public static CSteamID GetSteamID()
        {
            return s_Id;
        }
    }

    public static class SteamFriends
    {
        static string s_Name = Environment.UserName;

        public static string GetPersonaName()
        {
            return s_Name;
        }

        public static void SetPersonaName(string name)
        {
            s_Name = name;
            PersonaStateChange_t change;
            change.m_ulSteamID = SteamUser.GetSteamID().m_SteamID;
            change.m_nChangeFlags = EPersonaChange.k_EPersonaChangeName;
            Callback<PersonaStateChange_t>.Dispatch(change);
        }
    }

    public static class SteamUserStats
    {
        static readonly HashSet<string> s_Achievements = new HashSet<string>();
        static readonly Dictionary<string, int> s_Stats = new Dictionary<string, int>();

        public static bool RequestCurrentStats()
        {
            return true;
        }

        public static bool SetAchievement(string name)
        {
            s_Achievements.Add(name);
            return true;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = s_Achievements.Contains(name);
            return true;
        }

        public static bool ClearAchievement(string name)
        {
            s_Achievements.Remove(name);
            return true;
        }

        public static bool GetStat(string name, out int value)
        {
            s_Stats.TryGetValue(name, out value);
            return true;
        }

        public static bool SetStat(string name, int value)
        {
            s_Stats[name] = value;
            return true;
        }

        // Nothing is sent anywhere: the values kept here are the stored ones.
        public static bool StoreStats()
        {
            return true;
        }

        public static bool ResetAllStats(bool achievementsToo)
        {
            s_Stats.Clear();
            if (achievementsToo)
                s_Achievements.Clear();
            return true;
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> s_Registered = new List<Callback<T>>();

        readonly DispatchDelegate m_Func;

        Callback(DispatchDelegate func)
        {
            m_Func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            s_Registered.Add(callback);
            return callback;
        }

        public void Unregister()
        {
            s_Registered.Remove(this);
        }

        // A callback whose owning component has been destroyed is dropped instead of called.
        internal static void Dispatch(T param)
        {
            foreach (Callback<T> callback in s_Registered.ToArray())
            {
                UnityEngine.Object owner = callback.m_Func.Target as UnityEngine.Object;
                if (callback.m_Func.Target is UnityEngine.Object && owner == null)
                    s_Registered.Remove(callback);
                else
                    callback.m_Func(param);
            }
        }
    }
}
