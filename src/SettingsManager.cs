/*
 * Holds match settings: the enemy and gameplay modifier toggles set in the inspector, plus the
 * arena size and banana duration set from arcade sliders.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour
{
    public enum ArenaSize
    {
        Small,
        Medium,
        Large,
        ExtraLarge
    }

    public enum BananaDuration
    {
        Short,
        Medium,
        Long,
        Infinite
    }

    public bool areEnemiesEnabled;

    [Header("Gameplay modifiers")]
    public bool eternalBananas;
    public bool bananaShowers;
    public bool disableMovement;
    public bool oneInTheChamber;
    public bool rhythmicCannon;
    
    [HideInInspector]
    public ArenaSize arenaSize;
    [HideInInspector]
    public BananaDuration bananaDuration;

    /// <summary>
    /// Slider values map to enum members in declaration order, so 0 gives Small or Short and 2
    /// gives Large or Long.
    /// </summary>
    public void Arcade_SetArenaSize(int sliderValue) => arenaSize = (ArenaSize)sliderValue;
    public void Arcade_SetBananaDuration(int sliderValue) => bananaDuration = (BananaDuration)sliderValue;
}
