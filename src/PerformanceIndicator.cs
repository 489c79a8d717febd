/*
 * Turns end-of-session statistics into a letter rating and fills the result labels.
 * DetermineRating asks the score, session and item managers for KO count, average points per KO
 * and berries collected. Each of the three scores it into 0–10 points and sets its own label's
 * text and colour as it goes. The sum is stored in totalRatingPoints, which later rating, colour
 * and cheat-code checks all read. ShowRating displays the rank, picks its colour from the rank's
 * first letter, plays the popup or resting animation and, on a perfect 30, shows a random cheat
 * code.
 */
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

public class PerformanceIndicator : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake; the methods below play animator states by name, so those state names must
    /// exist in its controller.
    /// </summary>
    private Animator animator;

    // Labels
    [SerializeField]
    public TMP_Text ratingLabel;
    [SerializeField]
    public TMP_Text koCountLabel;
    [SerializeField]
    public TMP_Text avgPtsLabel;
    [SerializeField]
    public TMP_Text berryLabel;

    // Cheat Codes
    [SerializeField]
    public RectTransform cheatCodeObject;
    [SerializeField]
    public TMP_Text cheatCodeLabel;

    // Text Colours
    [SerializeField] public Color gColor;
    [SerializeField] public Color sColor;
    [SerializeField] public Color aColor;
    [SerializeField] public Color bColor;
    [SerializeField] public Color cColor;
    [SerializeField] public Color dColor;
    [SerializeField] public Color fColor;

    /// <summary>
    /// Sum of the three 0–10 scores from the last DetermineRating, so it ranges from 0 to 30. It
    /// stays 0 until DetermineRating first runs.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    private int totalRatingPoints;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void ResetPerformanceIndicator()
    {
        animator.Play("ratingIndicator-hidden");
    }

    /// <summary>
    /// The three point methods write their labels even when showRating is false, so the stats
    /// update without showing the rank. The total must be stored before GetRatingString or
    /// ShowRating read it.
    /// </summary>
    public void DetermineRating(bool showRating, bool skipAnimation = false)
    {
        int endurancePoints = DetermineEndurancePoints();
        int swaggerPoints = DetermineSwaggerPoints();
        int berryPoints = DetermineBerryPoints();

        totalRatingPoints = endurancePoints + swaggerPoints + berryPoints;

        if(showRating)
        {
            ShowRating(skipAnimation);
        }
    }

    /// <summary>
    /// Reads the stored total, so it reflects the last DetermineRating; before any call the total
    /// is 0 and this returns "F".
    /// </summary>
    public string GetRatingString()
    {
        return DeterminePerformanceRating();
    }

    private void ShowRating(bool skipAnimation = false)
    {
        // The text must be set before the colour, because DetermineTextColour reads the label's
        // first character.
        ratingLabel.text = DeterminePerformanceRating();
        ratingLabel.color = DetermineTextColour();

        // skipAnimation jumps straight to the resting state instead of playing the popup.
        animator.Play(skipAnimation ? "ratingIndicator-stay" : "ratingIndicator-popup");

        // Show a random cheat code on screen when the maximum rating is earned
        bool showCheat = totalRatingPoints == 30;
        // Set on every call, so a cheat code shown after an earlier perfect run is hidden again on
        // a lower rating.
        cheatCodeObject.gameObject.SetActive(showCheat);
        if(showCheat)
        {
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Length-1 can be picked.
            cheatCodeLabel.text =  "\"" + ProfileManager.instance.cheatCodes[Random.Range(0, ProfileManager.instance.cheatCodes.Length)] +"\"";
        }
    }

    /// <summary>
    /// The tiers are checked from the top and the first match wins; 80 KOs fails 100, passes 75 and
    /// scores 6 with bColor. The top tier only needs the count to reach totalEnemiesToSpawn,
    /// whatever that value is.
    /// </summary>
    private int DetermineEndurancePoints()
    {
        // Extract the raw value
        int koCount = CoopScoreManager.instance.GetTotalKOCount();

        // Points to return based on KO calculation
        int returnPoints;

        // Evaluate the data
        if (koCount >= PlaySessionManager.instance.totalEnemiesToSpawn)
        {
            returnPoints = 10;
            koCountLabel.color = gColor;
        }
        else if (koCount >= 150)
        {
            returnPoints = 9;
            koCountLabel.color = sColor;
        }
        else if (koCount >= 125)
        {
            returnPoints = 8;
            koCountLabel.color = aColor;
        }
        else if (koCount >= 100)
        {
            returnPoints = 7;
            koCountLabel.color = bColor;
        }
        else if (koCount >= 75)
        {
            returnPoints = 6;
            koCountLabel.color = bColor;
        }
        else if (koCount >= 50)
        {
            returnPoints = 5;
            koCountLabel.color = bColor;
        }
        else if (koCount >= 30)
        {
            returnPoints = 4;
            koCountLabel.color = Color.white;
        }
        else if (koCount >= 20)
        {
            returnPoints = 3;
            koCountLabel.color = Color.white;
        }
        else if (koCount >= 10)
        {
            returnPoints = 2;
            koCountLabel.color = Color.white;
        }
        else if (koCount >= 1)
        {
            returnPoints = 1;
            koCountLabel.color = Color.white;
        }
        else
        {
            returnPoints = 0;
            koCountLabel.color = Color.white;
        }

        // Update graphics
        koCountLabel.text = "x" + koCount.ToString();

        // Return points
        return returnPoints;
    }

    /// <summary>
    /// The thresholds rise in steps of 1.5 or 2.5; an average of 20 fails 22, passes 19.5 and
    /// scores 7.
    /// </summary>
    private int DetermineSwaggerPoints()
    {
        // Extract the raw value
        float koPointAverage = CoopScoreManager.instance.GetAveragePointsPerKO();

        // Points to return based on KO calculation
        int returnPoints;

        // Evaluate the data
        if (koPointAverage >= 27)
        {
            returnPoints = 10;
            avgPtsLabel.color = gColor;
        }
        else if (koPointAverage >= 24.5f)
        {
            returnPoints = 9;
            avgPtsLabel.color = sColor;
        }
        else if (koPointAverage >= 22)
        {
            returnPoints = 8;
            avgPtsLabel.color = aColor;
        }
        else if (koPointAverage >= 19.5f)
        {
            returnPoints = 7;
            avgPtsLabel.color = bColor;
        }
        else if (koPointAverage >= 17)
        {
            returnPoints = 6;
            avgPtsLabel.color = bColor;
        }
        else if (koPointAverage >= 15.5f)
        {
            returnPoints = 5;
            avgPtsLabel.color = bColor;
        }
        else if (koPointAverage >= 14)
        {
            returnPoints = 4;
            avgPtsLabel.color = Color.white; 
        }
        else if (koPointAverage >= 12.5f)
        {
            returnPoints = 3;
            avgPtsLabel.color = Color.white; 
        }
        else if (koPointAverage >= 11)
        {
            returnPoints = 2;
            avgPtsLabel.color = Color.white;
        }
        else if (koPointAverage >= 9.5f)
        {
            returnPoints = 1;
            avgPtsLabel.color = Color.white;
        }
        else
        {
            returnPoints = 0;
            avgPtsLabel.color = Color.white;
        }

        // Update graphics
        string avgString;
        // A zero average is printed as a plain "0".
        if (koPointAverage == 0)
            avgString = "0";
        else if (koPointAverage < 10)
            avgString = koPointAverage.ToShortString(1);
        else
            avgString = koPointAverage.ToShortString(1);
        avgPtsLabel.text = avgString;

        // Return points
        return returnPoints;
    }

    /// <summary>
    /// The top five tiers need both the collected ratio and a minimum count. A ratio of 0.95 with
    /// 60 berries fails the 100 and 75 count checks and lands in the 0.6/50 tier for 7 points.
    /// Below those tiers only the count matters, which caps the score at 5.
    /// </summary>
    private int DetermineBerryPoints()
    {
        // Extract the raw values
        int berryCount = ItemSpawnManager.instance.GetCollectedBerryCount();
        int berryMax = ItemSpawnManager.instance.GetTotalBerriesSpawned();
        float berryRatio = ItemSpawnManager.instance.GetCollectedBerryRatio();

        // Points to return based on Berry calculations
        int returnPoints;

        // Evaluate the data
        if (berryRatio >= 0.9f && berryCount >= 100)
        {
            returnPoints = 10;
            berryLabel.color = gColor;
        }
        else if (berryRatio >= 0.8f && berryCount >= 100)
        {
            returnPoints = 9;
            berryLabel.color = sColor;
        }
        else if (berryRatio >= 0.7f && berryCount >= 75)
        {
            returnPoints = 8;
            berryLabel.color = aColor;
        }
        else if (berryRatio >= 0.6f && berryCount >= 50)
        {
            returnPoints = 7;
            berryLabel.color = bColor;
        }
        else if (berryRatio >= 0.5f && berryCount >= 40)
        {
            returnPoints = 6;
            berryLabel.color = bColor;
        }
        else if (berryCount >= 30)
        {
            returnPoints = 5;
            berryLabel.color = bColor;
        }
        else if (berryCount >= 20)
        {
            returnPoints = 4;
            berryLabel.color = Color.white; 
        }
        else if (berryCount >= 10)
        {
            returnPoints = 3;
            berryLabel.color = Color.white; 
        }
        else if (berryCount >= 5)
        {
            returnPoints = 2;
            berryLabel.color = Color.white;
        }
        else if (berryCount >= 1)
        {
            returnPoints = 1;
            berryLabel.color = Color.white;
        }
        else
        {
            returnPoints = 0;
            berryLabel.color = Color.white;
        }

        // Update graphics
        berryLabel.text = berryCount.ToString() + "/" + berryMax.ToString(); // i.e. "35/50" for example

        // Return points
        return returnPoints;
    }

    /// <summary>
    /// The ranges are checked from the top; for example 6 + 7 + 7 = 20 gives "A+". Totals from 12
    /// to 14 give C+, 9–11 give C, 6–8 give C-, 3–5 give D+ and 0–2 give F.
    /// </summary>
    private string DeterminePerformanceRating()
    {
        // G Rank for achieving max score
        if (totalRatingPoints == 30)
        {
            return "G";
        }
        // S Rank for 21+ points
        else if (totalRatingPoints >= 27)
        {
            return "S+";
        }
        else if (totalRatingPoints >= 24)
        {
            return "S";
        }
        else if (totalRatingPoints >= 21)
        {
            return "S-";
        }
        // A Rank for 18+ points
        else if (totalRatingPoints >= 20)
        {
            return "A+";
        }
        else if (totalRatingPoints >= 19)
        {
            return "A";
        }
        else if (totalRatingPoints >= 18)
        {
            return "A-";
        }
        // B Rank for 15+ points
        else if (totalRatingPoints >= 17)
        {
            return "B+";
        }
        else if (totalRatingPoints >= 16)
        {
            return "B";
        }
        else if (totalRatingPoints >= 15)
        {
            return "B-";
        }
        // C Rank for 6+ points
        else if (totalRatingPoints >= 12)
        {
            return "C+";
        }
        else if (totalRatingPoints >= 9)
        {
            return "C";
        }
        else if (totalRatingPoints >= 6)
        {
            return "C-";
        }
        // D Rank for 3+ points
        else if (totalRatingPoints >= 3)
        {
            return "D+";
        }
        // F Rank for anything below that
        else
        {
            return "F";
        }
    }

    /// <summary>
    /// Only the first character is read, so S+, S and S- all get sColor. Any character that matches
    /// no case falls to fColor.
    /// </summary>
    private Color DetermineTextColour()
    {
        char c = ratingLabel.text.ToCharArray()[0];

        switch (c)
        {
            case 'G': return gColor;
            case 'S': return sColor;
            case 'A': return aColor;
            case 'B': return bColor;
            case 'C': return cColor;
            case 'D': return dColor;
            case 'F':
            default:
                return fColor;
        }
    }
}
