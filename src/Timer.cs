/*
 * Counts play time in whole seconds through a coroutine and keeps two views of it: a running total
 * (second) and a minutes-plus-seconds pair that rolls over at 60. The getters round these values,
 * and the save methods write them to PlayerPrefs on repeating Invoke schedules. TimerStart and
 * TimerStop start and stop the coroutine by name.
 */
using UnityEngine;
using System.Collections;

public class Timer : MonoBehaviour 
{
    private int temp_second = 0;
    private int temp_minutes = 0;

    private int second = 0;
    
    private bool _IsTimeStart;

	IEnumerator Timers()
	{
        while (true)
        {
            // Second & Minutes Spender
            if (temp_second > 59)
            {
                temp_second = 0;
                temp_minutes++;
            }
            yield return new WaitForSeconds(1);
            Seconds_Inc();
        }		
	}
    // Saved time in player prefs in second
    void SaveTimer()
    {
        PlayerPrefs.SetInt("timebetweenlvl", GetTimeInseconds());
        Invoke("SaveTimer", 10.0f);
    }

    // Saved full time in minutes
    void SaveTimerMinutes()
    {
        PlayerPrefs.SetInt("timeonfirstawake", GetMinutes());
        Invoke("SaveTimerMinutes", 60.0f);
    }

    void Seconds_Inc()
    {
        second++;
        temp_second++;
    }

    public int GetSeconds()
    {
        // Rounds to the nearest ten; e.g. 47 gives 40 + 10 = 50, and 43 gives 40.
        if (temp_second % 10 >= 5)
            return temp_second - (temp_second % 10) + 10;
        return temp_second - (temp_second % 10);
    }

    // Get time in second
    public int GetTimeInseconds()
    {
        if (second % 10 >= 5)
            return second - (second % 10) + 10;
        return second - (second % 10);
    }

    // Get time in minutes
    public int GetMinutes()
    {
        // Rounds to the nearest minute: 30 or more leftover seconds count as one extra minute.
        if (temp_second >= 30)
            return temp_minutes+1;
        return temp_minutes;
    }
        
    public void SaveTimerInSecond()
    {
        SaveTimer();
    }
    
    public void SaveTimerInMinutes()
    {
        SaveTimerMinutes();
    }

    public void ReSaveTimerInSecond()
    {
        // Cancels only the 10-second SaveTimer chain that SaveTimerInSecond started.
        CancelInvoke("SaveTimer");
    }

    public void TimerStart()
    {
        StartCoroutine("Timers");
    }

    public void TimerStop()
    {
        StopCoroutine("Timers");
    }

    public void ResetTimer()
    {
        temp_second = 0;
        temp_minutes = 0;

        second = 0;
    }

    /// <summary>
    /// Sets minutes and the total seconds, but clears the leftover seconds to zero.
    /// </summary>
    public void SetTimer(int m, int s)
    {
        temp_second = 0;
        temp_minutes = m;

        second = s;
    }

}
