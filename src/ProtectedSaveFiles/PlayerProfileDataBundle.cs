using System;
using System.Collections.Generic;

namespace ProtectedSaveFiles
{
    /// <summary>
    /// The registered player profiles with their hats and personal records.
    /// </summary>
    [Serializable]
    public class PlayerProfileDataBundle
    {
        public List<PlayerProfile> registeredProfiles = new List<PlayerProfile>();

        public void DeleteProfile(PlayerProfile profile)
        {
            // By name: SaveController.Load replaces the profile objects the lobby still holds.
            registeredProfiles.RemoveAll(p => p.profileName == profile.profileName);
        }

        [Serializable]
        public class PlayerProfile
        {
            public string profileName;
            public int lastUsedMonkeySpriteUID;
            public int lastUsedHatSpriteUID;
            public List<int> unlockedHatUIDs = new List<int>();
            public PlayerStats playerStats = new PlayerStats();

            public PlayerProfile() { }

            public PlayerProfile(string name)
            {
                profileName = name;
            }

            public bool HasUnlockedHat(int uid)
            {
                return unlockedHatUIDs.Contains(uid);
            }

            public void UnlockHat(int uid)
            {
                unlockedHatUIDs.Add(uid);
            }

            public void LockHat(int uid)
            {
                unlockedHatUIDs.Remove(uid);
            }

            public int GetHighestWaveReached()
            {
                return playerStats.arcade_highestWaveReached;
            }

            /// <summary>
            /// Sets the value; the caller only calls it with a higher wave.
            /// </summary>
            public void SetHighestWaveReached(int wave)
            {
                playerStats.arcade_highestWaveReached = wave;
            }

            public void AddToTotalPointsEarned(int points)
            {
                playerStats.totalPointsEarned += points;
            }

            public double GetFastestFullRunCompletion()
            {
                return playerStats.arcade_fastestCompletionInSeconds;
            }

            /// <summary>
            /// Personal records; the fastest times start at double.MaxValue so any finished run beats them.
            /// </summary>
            [Serializable]
            public class PlayerStats
            {
                public int arcade_highestWaveReached;
                public int arcade_highestScorePopupValue;
                public int arcade_mostPointsEarnedWithOneShot;
                public int arcade_highestDemoScore;
                public double arcade_fastestDemoCompletionInSeconds = double.MaxValue;
                public double arcade_fastestCompletionInSeconds = double.MaxValue;
                public long totalPointsEarned;
            }
        }
    }
}
