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
    /// Counts the seconds from 1 January of year 1 in UTC, so leap days and daylight saving changes
    /// keep the count right. For example, a day counts as 86,400.
    /// </summary>
    public double ConvertDateTimeToSeconds(System.DateTime dateTimeToConvert)
    {
        dateTimeToConvert = dateTimeToConvert.ToUniversalTime();
        int secondsInMinute = 60;
        int secondsInHour = 60 * secondsInMinute;
        int secondsInDay = 24 * secondsInHour;

        double numberOfSeconds = ((dateTimeToConvert.Date - System.DateTime.MinValue).TotalDays * secondsInDay) +
                                  (dateTimeToConvert.Hour * secondsInHour) +
                                  (dateTimeToConvert.Minute * secondsInMinute) +
                                   dateTimeToConvert.Second;

        return numberOfSeconds;
    }

}
