/*
 * Plays the show or hide animation for a crowd request and fills in its score mod icon and reward
 * label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CrowdRequestHUD : MonoBehaviour
{
    Animator animator;

    [SerializeField]
    Image modIcon;
    TMP_Text label;

    void Awake()
    {
        animator = GetComponent<Animator>();
        label = GetComponentInChildren<TMP_Text>();
    }

    public void ShowRequest(CrowdRequest request)
    {
        animator.SetTrigger("show");
        
        modIcon.sprite = ScoreModLibrary.instance.FetchModData(request.scoreModType).icon;
        
        if (request.extraPoints > 0)
        {
            label.text = "+" + request.extraPoints.ToString();
        }
        else
        {
            // Extra points take precedence over a multiplier, and a multiplier of 2 shows "+100%".
            // With neither, the label keeps its previous text.
            if (request.extraMtp > 1)
            {
                label.text = "+" + ((request.extraMtp - 1) * 100) + "%";
            }
        }
    }

    public void HideRequest(bool hideFast)
    {
        animator.SetTrigger(hideFast ? "hideFast" : "hide");
    }
}
