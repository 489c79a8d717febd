using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows one random gameplay tip. Beginner tips join the pool while any player's profile has never
/// reached wave 3 (the same bar as the lobby's how-to-play pages), and multiplayer tips only show
/// with more than one player.
/// </summary>
public class RandomTipGenerator : MonoBehaviour
{
    public TMP_Text tipLabel;

    [TextArea] public string[] tips;
    [TextArea] public string[] beginnerTips;
    [TextArea] public string[] multiplayerTips;

    private List<string> tipsToShow;
    private string lastTip;

    public void DetermineWhichTipsToShow()
    {
        tipsToShow = new List<string>(tips);

        if (PlaySessionManager.instance.players.Any(p => p.GetPlayerConfig().GetProfile().GetHighestWaveReached() < 3))
        {
            tipsToShow.AddRange(beginnerTips);
        }

        ShowNewTip(PlaySessionManager.instance.players.Count);
    }

    /// <summary>
    /// Picks a tip other than the one shown last, whenever the pool has another.
    /// </summary>
    public void ShowNewTip(int playerCount)
    {
        List<string> pool = new List<string>(tipsToShow);
        if (playerCount > 1)
        {
            pool.AddRange(multiplayerTips);
        }

        if (pool.Count > 1)
        {
            pool.Remove(lastTip);
        }

        lastTip = pool[Random.Range(0, pool.Count)];
        tipLabel.text = lastTip;
    }
}
