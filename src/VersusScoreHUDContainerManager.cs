/*
 * Only holds an array of versus score HUDs for other code to reach.
 */
using UnityEngine;

public class VersusScoreHUDContainerManager : MonoBehaviour
{
    public VersusScoreHUD[] scoreHUDs;
}
