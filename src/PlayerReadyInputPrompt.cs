/*
 * An InputPrompt that tracks a ready flag and colours readyLabel to match it; Start sets it to not
 * ready.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerReadyInputPrompt : InputPrompt
{
    public TMP_Text readyLabel;
    public Color colourWhenReady;
    public Color colourWhenNotReady;

    [HideInInspector] public bool isReady;

    private void Start()
    {
        OnCancelReady();
    }

    public void OnReady()
    {
        isReady = true;
        readyLabel.color = colourWhenReady;
    }

    public void OnCancelReady()
    {
        isReady = false;
        readyLabel.color = colourWhenNotReady;
    }
}
