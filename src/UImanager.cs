/*
 * Singleton that drives the HUD and menus. It switches panels among the main menu, in-game and
 * end-game layouts, and the end-game path copies this game's stats into MissionValueHolder and
 * then asks SkyManager to check skin unlocks. gameOver offers one second chance per run with a
 * five-second countdown coroutine when a rewarded ad is available, and otherwise goes straight to
 * the end screen and an ad. It also cycles pools of explosion animators and fills the mission and
 * unlocked popups that SkinGridItem requests.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
public class UImanager : MonoBehaviour 
{
    public Text endGameScoreTitle;
    public Text endGameScoreText;
    public GameObject endGameBestScorePanel;
    public Text endGameBestScoreTitle;
    public Text endGameBestScoreText;

    public Image leaderboardButton;
    public Image startGameButton;
    public Image skinsButton;
    public Text inGameScoreTxt;

    public GameObject feverText;
    public Text feverValue;
    public List<Animator> expoAnimations;
    public List<Animator> expoAnimationsFever;

    public GameObject secondChancePanel;
    public Image secondChanceFillImage;

    public Sprite homeSprite;
    public Sprite leaderboardSprite;
    public Sprite playSprite;
    public Sprite restartSprite;
    public GameObject crossIcon;

    public static UImanager instance;

    /// <summary>
    /// Running counters for the explosion pools. They only grow, and the modulo in the play methods
    /// turns them into pool slots.
    /// </summary>
    int expoAnimIndex;
    int expoAnimIndexFever;

    public GameObject missionPopUp;
    public Image planeImage;
    public Image percentImage;
    public Text missionTxt;
    public Text percentTxt;

    public GameObject unlockedPopUp;
    public GameObject unlem;
    public Image unlockedPlane;
    public Text unlockedMissiomTxt;

    /// <summary>
    /// Reset to true on every new run and cleared once the continue is taken, which allows one
    /// second chance per run.
    /// </summary>
    bool isSecondChanceOn = true;

    private void Awake()
    {
        // Set in Awake so it is ready before any Start runs, since SkyManager.Start can unlock a
        // skin and open the unlocked popup through this instance.
        instance = this;
    }

    // Use this for initialization
    void Start () 
	{
        prepareUIForMainMenu();
        leaderboardButton.sprite = leaderboardSprite;
	}

    void prepareUIForMainMenu()
    {
        hideFeverTexts();
        leaderboardButton.gameObject.SetActive(true);
        startGameButton.gameObject.SetActive(true);
        skinsButton.gameObject.SetActive(true);
        inGameScoreTxt.gameObject.SetActive(false);
        endGameScoreTitle.gameObject.SetActive(false);
        endGameScoreText.gameObject.SetActive(false);
        endGameBestScorePanel.SetActive(false);
        endGameBestScoreTitle.gameObject.SetActive(false);
        endGameBestScoreText.gameObject.SetActive(false);
        crossIcon.SetActive(true);
    }

    void prepareUIForInGame()
    {
        hideFeverTexts();
        // Shows the plane, resets its direction and zeroes the score display before
        // GameManager.startGame runs.
        GameManager.instance.hideOrShowPlane(true);
        GameManager.instance.resetPlayerDirection();
        leaderboardButton.gameObject.SetActive(false);
        startGameButton.gameObject.SetActive(false);
        skinsButton.gameObject.SetActive(false);
        inGameScoreTxt.text = "0";
        inGameScoreTxt.gameObject.SetActive(true);
        endGameScoreTitle.gameObject.SetActive(false);
        endGameScoreText.gameObject.SetActive(false);
        endGameBestScorePanel.SetActive(false);
        endGameBestScoreTitle.gameObject.SetActive(false);
        endGameBestScoreText.gameObject.SetActive(false);
        crossIcon.SetActive(false);
    }

    void prepareUIEndGame()
    {
        hideFeverTexts();
        GameManager.instance.hideOrShowPlane(false);
        GameManager.instance.resetPlayerDirection();
        // Entering EndGame also freezes the SkyManager background scroll. The home and restart
        // sprites set below are swapped back in leaderboardButtonClicked.
        GameManager.instance.gameState = GameStates.EndGame;
        leaderboardButton.sprite = homeSprite;
        startGameButton.sprite = restartSprite;
        leaderboardButton.gameObject.SetActive(true);
        startGameButton.gameObject.SetActive(true);
        skinsButton.gameObject.SetActive(true);
        inGameScoreTxt.gameObject.SetActive(true);
        endGameScoreTitle.gameObject.SetActive(true);
        endGameScoreText.text = string.Empty + GameManager.instance.score;
        endGameScoreText.gameObject.SetActive(true);
        endGameBestScoreTitle.gameObject.SetActive(true);
        endGameBestScoreText.text = string.Empty + Items.bestScore;
        endGameBestScoreText.gameObject.SetActive(true);
        endGameBestScorePanel.SetActive(true);
        crossIcon.SetActive(true);

        // The stats are copied before checkIfMissionsAreCompleted so the unlock checks see this
        // game's values. survive_time is truncated, so 12.9 seconds counts as 12.
        MissionValueHolder.instance.ScoreInOneGame = GameManager.instance.score;
        MissionValueHolder.instance.Triggered_Fever_Count_In_A_Game = GameManager.instance.triggered_fever_count_in_game;
        MissionValueHolder.instance.Survive_Time = (int)GameManager.instance.survive_time;
        MissionValueHolder.instance.Collided_Missile_Count_In_A_Game = GameManager.instance.collided_missile_count_in_game;

        SkyManager.instance.checkIfMissionsAreCompleted();
        RateUs.instance.GameOver();
    }

    //BUTTON ACTIONS
    public void leaderboardButtonClicked()
    {
        // Only acts on the end screen, where this button shows the home sprite and returns to the
        // main menu layout.
        if(GameManager.instance.gameState == GameStates.EndGame)
        {
            leaderboardButton.sprite = leaderboardSprite;
            startGameButton.sprite = playSprite;
            GameManager.instance.gameState = GameStates.MainMenu;
            GameManager.instance.resetPlayerDirection();
            GameManager.instance.hideOrShowPlane(true);
            endGameScoreTitle.gameObject.SetActive(false);
            endGameScoreText.gameObject.SetActive(false);
            endGameBestScorePanel.SetActive(false);
            endGameBestScoreTitle.gameObject.SetActive(false);
            endGameBestScoreText.gameObject.SetActive(false);
        }
    }

    public void startButtonClicked()
    {
        isSecondChanceOn = true;

        prepareUIForInGame();
        GameManager.instance.startGame();
    }

    public void skinsButtonClicked()
    {
    }
    //BUTTON ACTIONS-END


    public void updateScoreText(int score)
    {
        inGameScoreTxt.text = string.Empty + score;

        // The best score is raised as the score rises, so the end panel shows the new best without
        // any extra step.
        if(score > Items.bestScore)
        {
            Items.bestScore = score;
        }
    }

    public void updateFever(int feverMultiplier)
    {
        feverText.SetActive(true);
        feverValue.gameObject.SetActive(true);
        // A multiplier of 3 is shown as "x3".
        feverValue.text = "x" + feverMultiplier;
    }

    public void hideFeverTexts()
    {
        feverText.SetActive(false);
        feverValue.gameObject.SetActive(false);
    }
    public void gameOver()
    {
        // A second chance needs both an available rewarded ad and an unused continue for this run.
        if(adController.current.isIncentivizedAvailable() && isSecondChanceOn)
        {
            secondChancePanel.SetActive(true);
            // Started by name so CancelCountDown can stop it by the same name.
            StartCoroutine("CountDown");

        }
        else
        {
            prepareUIEndGame();
            adController.current.showAd();
        }

    }

    public void CancelCountDown()
    {
        StopCoroutine("CountDown");
    }

    IEnumerator CountDown()
    {
        float timer = 5;
        while (true)
        {
            timer -= Time.deltaTime;
            // Lerp(1,0,timer/5) equals 1 - timer/5, so the fill rises as time passes: with 4 s
            // left it is 0.2, with 1 s left 0.8.
            secondChanceFillImage.fillAmount = Mathf.Lerp(1,0,timer/5);
            if (timer <= 0)
            {
                secondChanceFillImage.fillAmount = 0;
                break;
            }
            yield return null;
        }
        // Reached only when the timer runs out, which leads to the end screen and an ad.
        CancelSecondChance(true);
    }

    /// <summary>
    /// Passing false, as secondChance does, just closes the panel, and passing true also shows the
    /// end screen and an ad.
    /// </summary>
    public void CancelSecondChance(bool showEndPanel)
    {
        CancelCountDown();
        secondChancePanel.SetActive(false);
        if (showEndPanel)
        {
            prepareUIEndGame();
            adController.current.showAd();
        }
    }

    public void secondChance()
    {
        // Clearing the flag makes the next gameOver in this run skip the offer.
        isSecondChanceOn = false;
        CancelSecondChance(false);
        Debug.Log(" $$$ Continue to Game");
        hideFeverTexts();
        leaderboardButton.gameObject.SetActive(false);
        startGameButton.gameObject.SetActive(false);
        skinsButton.gameObject.SetActive(false);
        // Unlike prepareUIForInGame, this keeps the current score text, so the continued run shows
        // its running score.
        inGameScoreTxt.gameObject.SetActive(true);
        endGameScoreTitle.gameObject.SetActive(false);
        endGameScoreText.gameObject.SetActive(false);
        endGameBestScorePanel.SetActive(false);
        endGameBestScoreTitle.gameObject.SetActive(false);
        endGameBestScoreText.gameObject.SetActive(false);

        GameManager.instance.continueGame();
    }

    public void PlayExpolosionAnimation(Vector3 pos)
    {
        // Animators are reused round robin: with 3 in the pool, the fifth explosion (index 4) uses
        // slot 1.
        expoAnimations[expoAnimIndex % expoAnimations.Count].transform.position = pos;
        expoAnimations[expoAnimIndex % expoAnimations.Count].SetBool("fire",true);
        expoAnimIndex += 1;
    }

    public void PlayExpolosionAnimationFever(Vector3 pos)
    {
        expoAnimationsFever[expoAnimIndexFever % expoAnimationsFever.Count].transform.position = pos;
        expoAnimationsFever[expoAnimIndexFever % expoAnimationsFever.Count].SetBool("fire", true);
        expoAnimIndexFever += 1;
    }

    /// <summary>
    /// Filled from SkinGridItem.Clicked with the locked skin's sprite, its mission text, a
    /// "current/target" string and the progress fraction.
    /// </summary>
    public void ShowMissionPopUp(Sprite planeSprite,string missinString,string percentString, float fillAmaount)
    {
        planeImage.sprite = planeSprite;
        missionTxt.text = missinString;
        percentTxt.text = percentString;
        percentImage.fillAmount = fillAmaount;
        missionPopUp.SetActive(true);
    }

    /// <summary>
    /// Opened by SkinGridItem.Unlock with the newly unlocked skin's sprite and mission text.
    /// </summary>
    public void OpenUnlockedPopUp(Sprite planeSprite,string missinString)
    {
        unlockedPlane.sprite = planeSprite;
        unlockedMissiomTxt.text = missinString;
        unlockedPopUp.SetActive(true);
        unlem.SetActive(true);
    }
}
