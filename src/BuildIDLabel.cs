/*
 * Shows the game's build version, prefixed with "v", in the attached text label.
 */
using UnityEngine;
using TMPro;

public class BuildIDLabel : MonoBehaviour
{
    TMP_Text label;

    void Awake()
    {
        label = GetComponent<TMP_Text>();
    }

    void Start()
    {
        label.text = "v" + GameManager.instance.buildVersion;
    }
}
