/*
 * Runs one skin cell in a skin grid. It checks whether its id is in the unlocked-id string that
 * SkyManager saves, shows or hides the lock and thick overlays, and on click either selects the
 * skin through SkyManager.SetNewSkin or asks UImanager to show mission progress. Init must run
 * before Clicked or Unlock, because it fills missionText and sets unlocked. SkyManager.Start calls
 * Init and then CheckForUnlock on each item. CheckForUnlock compares unlockValue with the
 * MissionValueHolder counters, and Unlock saves the id and opens the unlocked popup.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
public class SkinGridItem : MonoBehaviour
{
    /// <summary>
    /// Key used both in the saved underscore-delimited unlock string and in
    /// SkyManager.lastSelectedSkinID.
    /// </summary>
    public int id;
    public Skin skin;
    public GameObject lockSprite;
    public GameObject thick;
    public MissionType missionType;
    /// <summary>
    /// Threshold for the inclusive unlock comparison and the denominator of the progress fraction
    /// shown on click.
    /// </summary>
    public int unlockValue;
    string missionText;
    /// <summary>
    /// Set true only by Init (id already saved) or by Unlock, and it gates both Clicked and
    /// CheckForUnlock.
    /// </summary>
    bool unlocked;
    public void Init()
    {
        
        missionText = getMissionText();
        // Wrapping the id in underscores makes id 1 match "_0_1_" but not "_0_11_", and the saved
        // default "_0_" leaves id 0 unlocked from the start.
        if (SkyManager.instance.unlockedSkinIds.Contains("_"+id+"_"))
        {
            lockSprite.gameObject.SetActive(false);
            unlocked = true;
            // Re-selecting the saved id here restores SkyManager.selectedSkin and the player
            // sprite when the game launches.
            if(SkyManager.instance.lastSelectedSkinID == id)
            {
                thick.gameObject.SetActive(true);
                SkyManager.instance.SetNewSkin(this);
            }
            else
            {
                thick.gameObject.SetActive(false);
            }
        }
        else
        {
            lockSprite.gameObject.SetActive(true);
            thick.gameObject.SetActive(false);
        }
    }
    public void Clicked()
    {
        if (unlocked)
        {
            // The previous cell's marker is cleared first, so only one thick overlay is visible at
            // a time.
            if (SkyManager.instance.selectedSkin != null)
            {
                SkyManager.instance.selectedSkin.thick.SetActive(false);
            }
            thick.gameObject.SetActive(true);
            SkyManager.instance.SetNewSkin(this);
        }
        else
        {
            //show mission
            string percentText = string.Empty;
            // Stays 0 and percentText stays empty if missionType matches none of the cases below.
            float amount = 0;

            switch (missionType)
            {
                case MissionType.COLLIDE_MISSILE_COUNT_IN_A_GAME:
                    percentText = MissionValueHolder.instance.Collided_Missile_Count_In_A_Game+ "/"+ unlockValue;
                    // Multiplying by 1.0f avoids integer division, so 150 collisions against
                    // unlockValue 300 gives "150/300" and 0.5 rather than 0.
                    amount = MissionValueHolder.instance.Collided_Missile_Count_In_A_Game *1.0f/ unlockValue;
                    break;
                case MissionType.PLAY_CONSECUTIVE_DAY:
                    percentText = MissionValueHolder.instance.Played_Consecutive_Day+ "/"+ unlockValue;
                    amount = MissionValueHolder.instance.Played_Consecutive_Day*1.0f / unlockValue;
                    break;
                case MissionType.SCORE:
                    percentText = MissionValueHolder.instance.ScoreInOneGame+ "/"+ unlockValue;
                    amount = MissionValueHolder.instance.ScoreInOneGame * 1f/ unlockValue;
                    break;
                case MissionType.SURVIVE_TIME:
                    percentText = MissionValueHolder.instance.Survive_Time + "/"+ unlockValue;
                    amount = MissionValueHolder.instance.Survive_Time*1.0f / unlockValue;
                    break;
                case MissionType.TRIGGERED_FEVER_COUNT_IN_A_GAME:
                    percentText = MissionValueHolder.instance.Triggered_Fever_Count_In_A_Game + "/"+ unlockValue;
                    amount = MissionValueHolder.instance.Triggered_Fever_Count_In_A_Game*1.0f / unlockValue;
                    break;
            }

            UImanager.instance.ShowMissionPopUp(GetComponent<Image>().sprite, missionText, percentText, amount);
        }
    }

    public void Unlock()
    {
        // The saved string already ends in "_", so appending id + "_" keeps every id wrapped:
        // "_0_" with id 3 becomes "_0_3_", which Init's "_3_" lookup then finds.
        SkyManager.instance.unlockedSkinIds += id + "_";
        unlocked = true;
        lockSprite.gameObject.SetActive(false);

        UImanager.instance.OpenUnlockedPopUp(GetComponent<Image>().sprite, missionText);
    }

    public void CheckForUnlock()
    {
        // The early return keeps an already unlocked skin from appending its id again and
        // reopening the popup on later checks.
        if (unlocked)
            return;
        
        switch (missionType)
        {
            case MissionType.COLLIDE_MISSILE_COUNT_IN_A_GAME:
                // The comparison is inclusive, so a counter exactly equal to unlockValue unlocks
                // the skin.
                if (unlockValue <= MissionValueHolder.instance.Collided_Missile_Count_In_A_Game)
                {
                    Unlock();
                }
                break;
            case MissionType.PLAY_CONSECUTIVE_DAY:
                if (unlockValue <= MissionValueHolder.instance.Played_Consecutive_Day)
                {
                    Unlock();
                }
                break;
            case MissionType.SCORE:
                if (unlockValue <= MissionValueHolder.instance.ScoreInOneGame)
                {
                    Unlock();
                }
                break;
            case MissionType.SURVIVE_TIME:
                if (unlockValue <= MissionValueHolder.instance.Survive_Time)
                {
                    Unlock();
                }
                break;
            case MissionType.TRIGGERED_FEVER_COUNT_IN_A_GAME:
                if (unlockValue <= MissionValueHolder.instance.Triggered_Fever_Count_In_A_Game)
                {
                    Unlock();
                }
                break;
        }
    }

    string getMissionText()
    {
        switch (missionType)
        {
            case MissionType.COLLIDE_MISSILE_COUNT_IN_A_GAME:
                return "Collide " + unlockValue + " missiles in a row";
            case MissionType.PLAY_CONSECUTIVE_DAY :
                return "Play " + unlockValue + " consecutive days";
            case MissionType.SCORE :
                return "Score " + unlockValue + " or more";
            case MissionType.SURVIVE_TIME :
                return "Survive " + unlockValue + " seconds or more";
            case MissionType.TRIGGERED_FEVER_COUNT_IN_A_GAME :
                return "Trigger " + unlockValue + " fever(s) in a row";
        }

        // Returned for any missionType not listed, leaving the popup text blank.
        return string.Empty;
    }
}
