/*
 * Holds the in-game UI references and switches between the challenge and field-attack menus; other
 * code reaches it through the static share field set in Awake. For challenges it keeps a row of
 * hit markers: assigning ChallengeResults rebuilds that row, one marker per entry, showing a
 * check, a cross or neither. For field attacks it writes the level, cost, balance and token
 * counts, shortening large numbers with ToEngineeringNotation. Showing or hiding the shoot area
 * also sets Shoot.share._isInTutorial, so the two change together whenever these methods are used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMenager : MonoBehaviour
{
    public static UIMenager share;

    public GameObject goalMessage;
    public GameObject shootArea;
    public GameObject httpLoadingIndicator;

    public GameObject ChallengeMenu;
    public GameObject challengeHit;
    public GameObject challengeHitholder;
    public GameObject challengeRewardedVideo;

    public GameObject FieldAttackMenu;
    public Text FieldAttackRemainingLevelsText;
    public Text FieldAttackAttackCostText;
    public Text FieldAttackGoldSpentText;
    public Text FieldAttackTokensButtonText;

    public Button GiveUpButton;

    /// <summary>
    /// Starts as ten zeros, and a zero entry shows a marker with neither a check nor a cross.
    /// </summary>
    int[] challengeResults = new int[10];
    public int[] ChallengeResults
    {
        get { return challengeResults; }
        // Assigning a whole array redraws the bar at once; writing into elements of the returned
        // array does not, so UpdateHitsBar must then be called by hand.
        set {
            challengeResults = value;
            UpdateHitsBar();
        }
    }

    void Awake()
    {
        share = this;
    }

    public void Challenge()
    {
        FieldAttackMenu.SetActive(false);
        ChallengeMenu.SetActive(true);
    }

    public void FieldAttack()
    {
        ChallengeMenu.SetActive(false);
        FieldAttackMenu.SetActive(true);
    }
    
    /// <summary>
    /// Goes through share rather than this, so it acts on the registered instance whichever
    /// instance it is called on.
    /// </summary>
    public void enableShootArea()
    {
        share.shootArea.SetActive(true);
        Shoot.share._isInTutorial = false;
    }

    public void disableShootArea()
    {
        share.shootArea.SetActive(false);
        Shoot.share._isInTutorial = true;
    }



    public void UpdateHitsBar()
    {
        // Destroy takes effect at the end of the frame, so the old markers are still children
        // while the new ones are added.
        foreach (Transform child in challengeHitholder.transform)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < challengeResults.Length; i++)
        {
            GameObject hit_child = null;
            // Each marker is a copy of the challengeHit template; SetParent with false below keeps
            // its local position, rotation and scale, so the holder controls where it sits.
            GameObject hit = Instantiate(challengeHit, challengeHit.transform.position, challengeHit.transform.rotation);
            hit.name = "hit_" + i;
            // 1 shows the child named "Check", -1 the child named "Cross", and any other value
            // neither; so {1, -1, 0} gives a check, a cross and a blank marker.
            switch (challengeResults[i])
            {
                case 1:
                    hit_child = App.getChildGameObjectByName(hit, "Check");
                    break;
                case -1:
                    hit_child = App.getChildGameObjectByName(hit, "Cross");
                    break;
            }

            if(hit_child != null)
            {
                hit_child.SetActive(true);
            }

            hit.transform.SetParent(challengeHitholder.transform, false);
        }
    }

    public void UpdateFieldAttackBar(GameFieldAttackData gameData)
    {
        // The protection level is shown as a plain number; the other three values are shortened.
        FieldAttackRemainingLevelsText.text = gameData.protectionLevel.ToString();
        FieldAttackAttackCostText.text      = ToEngineeringNotation(gameData.attemptPrice);
        FieldAttackGoldSpentText.text       = ToEngineeringNotation(gameData.currentBalance);
        FieldAttackTokensButtonText.text    = ToEngineeringNotation(gameData.tokens);
    }

    /// <summary>
    /// Updates only the token text; 56200 shows as "56.2k".
    /// </summary>
    public void UpdateUserTokens(int tokens)
    {
        FieldAttackTokensButtonText.text = ToEngineeringNotation(tokens);
    }

    /// <summary>
    /// Shortens a number with an SI prefix. The floor of log10 of the absolute value picks a group
    /// of three powers of ten, the value is scaled into that group, and the text is cut to at most
    /// four characters before the prefix.
    /// </summary>
    static string ToEngineeringNotation(double d)
    {
        string value = "0";
        string sign = string.Empty;
        // For 0 this is negative infinity, but neither branch below is taken, so 0 returns "0"
        // with no prefix; NaN also fails both tests and returns "0".
        double log10 = Math.Log10(Math.Abs(d));
        // Negative inputs use their absolute value to pick the prefix and keep their sign: -2500
        // becomes -2.5 and then "-2.5k".
        if (Math.Abs(d) >= 1)
        {
            switch ((int)Math.Floor(log10))
            {
                case 0:
                case 1:
                case 2:
                    value = d.ToString();
                    sign = string.Empty;
                    break;
                case 3:
                case 4:
                case 5:
                    value = (d / 1000).ToString();
                    sign = "k";
                    break;
                case 6:
                case 7:
                case 8:
                    value = (d / 1000000).ToString();
                    sign = "M";
                    break;
                case 9:
                case 10:
                case 11:
                    value = (d / 1000000000).ToString();
                    sign = "G";
                    break;
                case 12:
                case 13:
                case 14:
                    value = (d / 1000000000000).ToString();
                    sign = "T";
                    break;
                case 15:
                case 16:
                case 17:
                    value = (d / 1000000000000000).ToString();
                    sign = "P";
                    break;
                case 18:
                case 19:
                case 20:
                    value = (d / 1000000000000000000).ToString();
                    sign = "E";
                    break;
                case 21:
                case 22:
                case 23:
                    value = (d / 1e21).ToString();
                    sign = "Z";
                    break;
                // Every exponent of 24 and above is scaled by 1e24 and marked Y, so the number
                // part can grow past three digits before it is cut.
                default:
                    value = (d / 1e24).ToString();
                    sign = "Y";
                    break;
            }
        }
        else if (Math.Abs(d) > 0)
        {
            // Values below 1 use the small prefixes: 0.5 has a floored log10 of -1, becomes 500
            // and returns "500m".
            switch ((int)Math.Floor(log10))
            {
                case -3:
                case -2:
                case -1:
                    value = (d * 1000).ToString();
                    sign = "m";
                    break;
                case -6:
                case -5:
                case -4:
                    value = (d * 1000000).ToString();
                    sign = "μ";
                    break;
                case -9:
                case -8:
                case -7:
                    value = (d * 1000000000).ToString();
                    sign = "n";
                    break;
                case -12:
                case -11:
                case -10:
                    value = (d * 1000000000000).ToString();
                    sign = "p";
                    break;
                case -15:
                case -14:
                case -13:
                    value = (d * 1000000000000000).ToString();
                    sign = "f";
                    break;
                case -18:
                case -17:
                case -16:
                    value = (d * 1000000000000000000).ToString();
                    sign = "a";
                    break;
                case -21:
                case -20:
                case -19:
                    value = (d * 1e21).ToString();
                    sign = "z";
                    break;
                default:
                    value = (d * 1e24).ToString();
                    sign = "y";
                    break;
            }
        }

        // The result is truncated, not rounded. 1999 becomes "1.999" and then "1.99". When the
        // fourth character is the decimal separator, as in "123.456", only "123" is kept.
        string separator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        if (value.Length > 3)
        {
            // Only the first character of the culture's decimal separator is compared; in a comma
            // culture 1999 becomes "1,999" and is cut to "1,99" the same way.
            if(value.Contains(separator) && value[3] != separator[0])
            {
                value = value.Substring(0, 4);
            }
            else
            {
                value = value.Substring(0, 3);
            }
        }

        return value + sign;
    }
}
