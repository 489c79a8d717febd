using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a KO's points as one popup per mod (its icon and the points it added), one after another.
/// The popups are children of the spawner, which destroys itself (and any popup still showing) once
/// the last one has had its time.
/// </summary>
public class ScorePopupSpawner : MonoBehaviour
{
    [SerializeField]
    private ScorePopupCanvas popupPrefab;
    [SerializeField]
    private float popupInterval = 0.25f;
    [SerializeField]
    private float popupLifetime = 1f;

    private Transform popupTargetTx;
    private List<ScorePopupCanvas> popups = new List<ScorePopupCanvas>();

    void Update()
    {
        if (popupTargetTx == null)
            return;

        // Popups drift toward the target, such as the player who scored.
        foreach (ScorePopupCanvas popup in popups)
        {
            if (popup)
                popup.transform.position = Vector2.Lerp(popup.transform.position, popupTargetTx.position, 0.1f);
        }
    }

    public void SetPopupTargetTx(Transform target)
    {
        popupTargetTx = target;
    }

    /// <summary>
    /// Coop: each popup also adds its points to the team total on the HUD, so once all have shown
    /// the total on screen matches the team score.
    /// </summary>
    public void SpawnPopups(Entity victim)
    {
        StartCoroutine(_SpawnPopups(victim.transform.position, victim.scoreModBundle, true));
    }

    public void SpawnPopups(Vector3 position, ScoreModBundle bundle)
    {
        StartCoroutine(_SpawnPopups(position, bundle, false));
    }

    /// <summary>
    /// Shows the popups where the victim left the arena's edge.
    /// </summary>
    public void SpawnPopupsAtEdge(Entity victim)
    {
        Vector3 edgePosition = victim.transform.position.normalized * PlaySessionManager.instance.arenaSize;
        StartCoroutine(_SpawnPopups(edgePosition, victim.scoreModBundle, false));
    }

    IEnumerator _SpawnPopups(Vector3 position, ScoreModBundle bundle, bool updateScoreLabel)
    {
        // Scored in library order, the same way the score managers add them up.
        List<ScoreMod> mods = new List<ScoreMod>(bundle.mods);
        mods.Sort(ScoreModLibrary.instance.SortByListIndex);

        int prevPoints = 0;
        foreach (ScoreMod mod in mods)
        {
            int points = mod.DetermineTotalPointValue(prevPoints);
            prevPoints += points;

            ScorePopupCanvas popup = Instantiate(popupPrefab, position, Quaternion.identity, transform);
            popup.AssignTo(mod.data.icon, points);
            popups.Add(popup);

            if (updateScoreLabel)
                ScoreManager.instance.IncreaseScoreLabel(points);

            yield return new WaitForSeconds(popupInterval);
        }

        yield return new WaitForSeconds(popupLifetime);
        Destroy(gameObject);
    }
}
