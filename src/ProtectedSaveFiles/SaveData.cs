using System;
using ProtectedSaveFiles.SaveVariables;

namespace ProtectedSaveFiles.Basic
{
    /// <summary>
    /// Everything the save file holds: local leaderboards, profiles and the demo's versus limit.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public HighscoreDataBundle highscoreData = new HighscoreDataBundle();
        public PlayerProfileDataBundle playerProfileData = new PlayerProfileDataBundle();
        public DateTime enableVersusAtDateTime;
        public int demoVersusGamesPlayed;
    }
}
