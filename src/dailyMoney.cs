using UnityEngine;

/// <summary>
/// Grants 400 coins at most once every requiredTime seconds, measured with
/// ConvertDateTimeToSeconds.
/// </summary>
public class dailyMoney : MonoBehaviour
{

    /// <summary>
    /// Measured in seconds. For example, 86400 is one day.
    /// </summary>
    public int requiredTime;

    // Use this for initialization
    void Start()
    {

    }

    public void GiveMoney()
    {

        // If no prize has been recorded yet, the first call pays out at once and starts the timer.
        if(PlayerPrefs.GetString("lastPrize")!=string.Empty)
        {
            Debug.Log(">   " + PlayerPrefs.GetString("lastPrize"));

            double lastTime = double.Parse(PlayerPrefs.GetString("lastPrize"));

            if (ConvertDateTimeToSeconds(System.DateTime.Now) - lastTime >= (requiredTime))
            {
                // The timer restarts from the claim time, not from when the prize became due.
                PlayerPrefs.SetString("lastPrize", ""+ConvertDateTimeToSeconds(System.DateTime.Now));

                PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 400);
            }
        }
        else
        {
            Debug.Log(">>   " + PlayerPrefs.GetString("lastPrize"));

            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 400);

           PlayerPrefs.SetString("lastPrize", ""+ ConvertDateTimeToSeconds(System.DateTime.Now));
        }  
    }


    /// <summary>
    /// Builds an approximate seconds count from the date parts, using 365-day years. For example, a
    /// year counts as 31,536,000 seconds and a day as 86,400.
    /// </summary>
    public double ConvertDateTimeToSeconds(System.DateTime dateTimeToConvert)
    {
        int secondsInMinute = 60;
        int secondsInHour = 60 * secondsInMinute;
        int secondsInDay = 24 * secondsInHour;
        // Stored as a double because Year times this value exceeds the int range.
        double secondsInYear = 365 * secondsInDay;

        double numberOfSeconds = (dateTimeToConvert.Year * secondsInYear) +
                                  (dateTimeToConvert.DayOfYear * secondsInDay) +
                                  (dateTimeToConvert.Hour * secondsInHour) +
                                  (dateTimeToConvert.Minute * secondsInMinute) +
                                   dateTimeToConvert.Second;

        return numberOfSeconds;
    }

}
