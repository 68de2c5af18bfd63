/*
 * Shows a rating prompt. Start counts app launches in PlayerPrefs. On the first game over of a
 * session only, GameOver fills the popup texts and shows it from the third launch on, unless
 * isRate is set. OnRatePopUpClose hides every panel. Results -1 and 1 set isRate so the prompt
 * never returns, only 1 also opens androidUrl, and 0 leaves the prompt for a later session.
 */
using UnityEngine.UI;
using UnityEngine;


public class RateUs : MonoBehaviour {

	public GameObject RateUsPanel;
	public GameObject androidPopUp;
	public GameObject iosPopUp;
	
	public Text androidTitle;
	public Text androidBody;
	public Text androidYes;
	public Text androidNo;
	public Text androidLater;
	
	public Text iosTitle;
	public Text iosBody;
	public Text iosYes;
	public Text iosNo;
	public Text iosLater;

	private int openCount;
	private int gameOverCount;

	private string androidUrl = "https://play.google.com/store/apps/details?id=com.example.rocketgame";
	private string iosUrl = "https://itunes.apple.com/app/id0000000000";

	public static RateUs instance;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		gameOverCount = 0;

		openCount = PlayerPrefs.GetInt ("gameOpenCount", 0);
		// Counts this launch before saving, so the first launch stores 1.
		openCount++;
		PlayerPrefs.SetInt ("gameOpenCount", openCount);
	}

	public void GameOver()
	{
		gameOverCount++;
		if (gameOverCount > 1)
			return;
  

		if (openCount > 2 && PlayerPrefs.GetInt("isRate",0)==0 )
		{
			androidTitle.text = "Like this game?";
			androidBody.text = "Please rate us to support future updates!";
			androidLater.text = "LATER";
			androidNo.text = "NO";
			androidYes.text = "YES";

            androidPopUp.SetActive (true);
            RateUsPanel.SetActive (true);
		}
	}

	public void OnRatePopUpClose(int result)
	{
		RateUsPanel.SetActive (false);
		androidPopUp.SetActive (false);
		iosPopUp.SetActive (false);

        // Show only once

        switch (result)
        {
            case -1:
                PlayerPrefs.SetInt("isRate", 1);
                break;
            case 0:
                break;
            case 1:
                PlayerPrefs.SetInt("isRate", 1);
                if (!string.IsNullOrEmpty(androidUrl))
                {
                    Application.OpenURL(androidUrl);
                }
                break;
        }
    }
}
