/*
 * Holds the serializable local high scores as four entry arrays, one per player count. Each Update
 * method replaces its array whole. Each entry is built from a list of player names, which it turns
 * into one display string and a player count.
 */
using System;

namespace ProtectedSaveFiles.SaveVariables
{
    /// <summary>
    /// The local leaderboards, one per player count, each sorted best first by its caller.
    /// </summary>
    [Serializable]
    public class HighscoreDataBundle
    {
        /// <summary>
        /// These start as empty arrays rather than null, so a new bundle has no entries but still
        /// has arrays to read.
        /// </summary>
        public HighscoreEntryData[] localLeaderboard1P = new HighscoreEntryData[0];
        public HighscoreEntryData[] localLeaderboard2P = new HighscoreEntryData[0];
        public HighscoreEntryData[] localLeaderboard3P = new HighscoreEntryData[0];
        public HighscoreEntryData[] localLeaderboard4P = new HighscoreEntryData[0];

        /// <summary>
        /// The given array reference is stored as is, with no copy, sort or null check, so later
        /// changes to that array by the caller show in the leaderboard.
        /// </summary>
        public void UpdateLeaderboard1P(HighscoreEntryData[] entries) { localLeaderboard1P = entries; }
        public void UpdateLeaderboard2P(HighscoreEntryData[] entries) { localLeaderboard2P = entries; }
        public void UpdateLeaderboard3P(HighscoreEntryData[] entries) { localLeaderboard3P = entries; }
        public void UpdateLeaderboard4P(HighscoreEntryData[] entries) { localLeaderboard4P = entries; }

        [Serializable]
        public class HighscoreEntryData
        {
            public string version;
            public string displayedNames;
            public int amtOfPlayers;
            public int score;
            public int monkeySpriteUID;
            public int hatSpriteUID;

            public HighscoreEntryData() { }

            /// <summary>
            /// Names are shown as "A, B &amp; C"; readers split them back on ',' and '&amp;' and trim.
            /// </summary>
            public HighscoreEntryData(string version, string[] playerNames, int score, int monkeySpriteUID, int hatSpriteUID)
            {
                this.version = version;
                // With no names this gives an empty string, and with one name, just that name.
                // With ["A", "B", "C"], the first two are joined with ", " and the last is added
                // after " & ", giving "A, B & C". A null array throws here.
                displayedNames = playerNames.Length < 2
                    ? string.Concat(playerNames)
                    : string.Join(", ", playerNames, 0, playerNames.Length - 1) + " & " + playerNames[playerNames.Length - 1];
                // This counts the names passed in, so it always agrees with the number of names in
                // displayedNames.
                amtOfPlayers = playerNames.Length;
                this.score = score;
                this.monkeySpriteUID = monkeySpriteUID;
                this.hatSpriteUID = hatSpriteUID;
            }
        }
    }
}
