/*
 * Keeps player progress in PlayerPrefs for missions. Start counts consecutive days of play by
 * comparing today with the stored date of the last launch, then stores the current time. Reaching
 * the next calendar day increments the counter and asks SkyManager to check missions. A gap of
 * more than one day, or a clock earlier than the stored day, resets the counter to 1. The per-game
 * record properties keep only maxima, because their setters ignore values not larger than the
 * stored one.
 */
using UnityEngine;
using System;
using System.Globalization;


public class MissionValueHolder : MonoBehaviour {
    public static MissionValueHolder instance;
    private int consecutivePerfect;

    void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        DateTime now = DateTime.Now;
        // "-1" is the getter's default, so on the first launch no comparison happens and the
        // counter keeps its default of 1.
        if (LastEnteredDay != null && LastEnteredDay!="-1")
        {
            // Parses the value written below in the invariant culture, so a change of the device's
            // language or region between launches reads the same date.
            DateTime lastDate = DateTime.Parse(LastEnteredDay, CultureInfo.InvariantCulture);
            DateTime maxDay = lastDate.AddDays(1);


            // Only calendar dates are compared. A last launch on day D and now on D+1 increments;
            // D+3 resets; a second launch on D changes nothing.
            if (now.Date == maxDay.Date)
            {
                Played_Consecutive_Day++;
                Debug.Log(" $$$ Incremented. :" + Played_Consecutive_Day);
                SkyManager.instance.checkIfMissionsAreCompleted();
            }
            else if (DateTime.Compare(now.Date, maxDay.Date) > 0)
            {
                Played_Consecutive_Day = 1;
                Debug.Log(" $$$ Reset Counter");
            }
            else if (DateTime.Compare(now.Date, lastDate.Date) < 0)
            {
                Played_Consecutive_Day = 1;
                Debug.Log(" $$$ Time Hack. Reset Counter");
            }
        }

        // The full time is stored, but only its date part is used on the next launch.
        LastEnteredDay = now.ToString(CultureInfo.InvariantCulture);
        Debug.Log(" $$$ Played_Consecutive_Day : " + Played_Consecutive_Day);
        Debug.Log(" $$$ After LastEnteredDay : " + LastEnteredDay);
    }

    public static string LastEnteredDay
    {
        get
        {
            return  PlayerPrefs.GetString("LastEnteredDay", "-1");
        }
        set
        {

            PlayerPrefs.SetString("LastEnteredDay", value);

        }
    }

    public int ScoreInOneGame
    {
        get
        {
            return PlayerPrefs.GetInt("ScoreInOneGame", 0);
        }
        set
        {
            // Keeps the maximum: with 40 stored, setting 25 leaves 40, and setting 60 stores 60.
            if (ScoreInOneGame < value)
            {
                PlayerPrefs.SetInt("ScoreInOneGame", value);
            }
        }
    }

    public int Triggered_Fever_Count_In_A_Game
    {
        get
        {
            return PlayerPrefs.GetInt("Triggered_Fever_Count_In_A_Game", 0);
        }
        set
        {
            if (Triggered_Fever_Count_In_A_Game < value)
            {
                PlayerPrefs.SetInt("Triggered_Fever_Count_In_A_Game", value);
            }
        }
    }

    public int Collided_Missile_Count_In_A_Game
    {
        get
        {
            return PlayerPrefs.GetInt("Collided_Missile_Count_In_A_Game", 0);
        }
        set
        {
            if (Collided_Missile_Count_In_A_Game < value)
            {
                PlayerPrefs.SetInt("Collided_Missile_Count_In_A_Game", value);
            }
        }
    }

    public int Survive_Time
    {
        get
        {
            return PlayerPrefs.GetInt("Survive_Time", 0);
        }
        set
        {
            if (Survive_Time < value)
            {
                PlayerPrefs.SetInt("Survive_Time", value);
            }
        }
    }

    public int Played_Consecutive_Day
    {
        get
        {
            return PlayerPrefs.GetInt("Played_Consecutive_Day", 1);
        }
        set
        {
                PlayerPrefs.SetInt("Played_Consecutive_Day", value);
        }
    }

}
