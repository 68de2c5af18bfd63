/*
 * Runs the round as a singleton. Update does nothing in EndGame and lets the player drift in
 * MainMenu. In InGame it advances the player and every rocket, removes expired rockets, keeps the
 * camera on the player, resolves collisions and spawns rockets. The rockets list is the shared
 * record of live rockets: RocketController, the fever timer and the collision checks all remove
 * entries from it. Flying close to a rocket fills a fever meter, and a full meter starts a
 * 7-second fever mode in which the player's long trail destroys rockets for growing scores. The
 * difficulty schedule that Update indexes is filled only by startGame and by Update itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    [HideInInspector]
    public int triggered_fever_count_in_game;
    [HideInInspector]
    public int collided_missile_count_in_game;
    [HideInInspector]
    public float survive_time;
    [HideInInspector]
    public int score;
    [HideInInspector]
    public GameStates gameState;

    /// <summary>
    /// Set in Awake; other components reach the manager, the player and the rocket list through it.
    /// </summary>
    public static GameManager instance;
    public PlayerController player;
    [HideInInspector]
    public List<RocketController> rockets;
    public GameObject rocketPrefab;
    private float timeForNextRocket;

    /// <summary>
    /// NORMAL spawns one rocket at minimum speed, HIGH_DENSITY spawns three at minimum speed, and
    /// FAST_ROCKETS spawns FAST_ROCKET_COUNT faster ones.
    /// </summary>
    private enum Difficulty { NORMAL, HIGH_DENSITY, FAST_ROCKETS };
    private float timeBetweenRockets = 1.1f;
    private int HIGH_DENSITY_ROCKET_COUNT = 3;
    private int FAST_ROCKET_COUNT = 1;
    /// <summary>
    /// Ascending whole-second marks of survive_time at which a hard wave spawns. Update consumes
    /// them from the front and refills the list after the last one.
    /// </summary>
    private List<int> difficultyTimePoints;

    private bool isInFeverMode;
    private float feverTimePassed;
    private int feverMultiplier = 2;
    /// <summary>
    /// feverTimePassed grows by half the frame time, so filling it to 1.2 takes 2.4 seconds near a
    /// rocket.
    /// </summary>
    private float MAX_FEVER_TIME = 1.2f;
    private float feverRadius;

    /// <summary>
    /// Meter graphics. Only the foreground's fillAmount shows progress, as a fraction from 0 to 1.
    /// </summary>
    public Image feverCircleBg;
    public Image feverCircleFg;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        gameState = GameStates.MainMenu;
        feverRadius = 1.3f;

        difficultyTimePoints = new List<int>();

        rockets = new List<RocketController>();

        hideFeverCircle();
    }

    private void generateRocket(Difficulty difficulty)
    {
        float minValue = 6;
        float maxValue = 12;

        // Offsets per axis are 6–12 units, or 3–6 while few rockets exist or fever is on. Each
        // sign flips at random, so rockets appear in a square band around the player rather than
        // on it.
        if (rockets.Count <= 3 || isInFeverMode)
        {
            minValue = 3;
            maxValue = 6;
        }

        float x = Random.Range(minValue, maxValue);
        float y = Random.Range(minValue, maxValue);

        // The int overload excludes the maximum, so this returns 0 or 1, a fifty-fifty sign flip.
        if (Random.Range(0, 2) == 0)
            x *= -1;

        if (Random.Range(0, 2) == 0)
            y *= -1;

        if (difficulty == Difficulty.NORMAL)
        {
            GameObject tempGameObject = Instantiate(rocketPrefab);
            tempGameObject.transform.position = new Vector3(player.transform.position.x + x, player.transform.position.y + y, 0f);

            RocketController tempController = tempGameObject.GetComponent<RocketController>();
            tempController.SetTarget(player.transform);
            tempController.setSpeedByRatioToOne(0.0f);
            // Range(2, 4) on ints yields 2 or 3 as the steering rate.
            tempController.setAngularRotationSpeed(Random.Range(2, 4));

            rockets.Add(tempController);
        } else if (difficulty == Difficulty.HIGH_DENSITY)
        {
            // Each rocket of the wave draws a fresh offset.
            for (int i = 0; i < HIGH_DENSITY_ROCKET_COUNT; i++)
            {
                x = Random.Range(minValue, maxValue);
                y = Random.Range(minValue, maxValue);

                if (Random.Range(0, 2) == 0)
                    x *= -1;

                if (Random.Range(0, 2) == 0)
                    y *= -1;

                GameObject tempGameObject = Instantiate(rocketPrefab);
                tempGameObject.transform.position = new Vector3(player.transform.position.x + x, player.transform.position.y + y, 0f);

                RocketController tempController = tempGameObject.GetComponent<RocketController>();
                tempController.SetTarget(player.transform);
                tempController.setSpeedByRatioToOne(0.0f);
                tempController.setAngularRotationSpeed(Random.Range(2, 4));

                rockets.Add(tempController);

            }

        } else if (difficulty == Difficulty.FAST_ROCKETS)
        {
            for (int i = 0 ; i < FAST_ROCKET_COUNT; i++)
            {
                x = Random.Range(minValue, maxValue);
                y = Random.Range(minValue, maxValue);

                if (Random.Range(0, 2) == 0)
                    x *= -1;

                if (Random.Range(0, 2) == 0)
                    y *= -1;

                GameObject tempGameObject = Instantiate(rocketPrefab);
                tempGameObject.transform.position = new Vector3(player.transform.position.x + x, player.transform.position.y + y, 0f);

                RocketController tempController = tempGameObject.GetComponent<RocketController>();
                tempController.SetTarget(player.transform);
                // Ratio 0.5–1 gives a starting speed of 5–7 instead of the minimum 3.
                tempController.setSpeedByRatioToOne(Random.Range(0.5f, 1f));
                tempController.setAngularRotationSpeed(Random.Range(2, 4));

                rockets.Add(tempController);
            }
        }
    }

    public void startGame()
    {
        hideOrShowPlane(true);
        resetPlayerDirection();
        player.gameObject.SetActive(true);
        player.activateDeactivateLongTrail(false);

        SkyManager.instance.SetColorsToNormal();

        difficultyTimePoints.Clear();
        // The schedule starts from second 0 because survive_time is reset below.
        calculateDifficultyTimePoints(0);

        triggered_fever_count_in_game = 0;
        collided_missile_count_in_game = 0;
        survive_time = 0;

        score = 0;

        isInFeverMode = false;
        feverTimePassed = 0;
        // The multiplier starts at 0, so the first fever kill scores 5–7 times 1.
        feverMultiplier = 0;

        // Priming the spawn timer to the full interval makes the first rocket appear on the first
        // in-game frame.
        timeForNextRocket = timeBetweenRockets;

        gameState = GameStates.InGame;
    }

    /// <summary>
    /// Resumes after gameOver without touching score, survive_time, the counters or the difficulty
    /// schedule. gameOver has already emptied the rockets list.
    /// </summary>
    public void continueGame()
    {
        hideOrShowPlane(true);
        player.gameObject.SetActive(true);
        player.activateDeactivateLongTrail(false);

        SkyManager.instance.SetColorsToNormal();

        isInFeverMode = false;
        feverTimePassed = 0;
        feverMultiplier = 0;

        timeForNextRocket = timeBetweenRockets;

        gameState = GameStates.InGame;
    }

    public void resetPlayerDirection()
    {
        player.resetPlayerDirection();
        player.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        // One player update writes the reset angle into the sprite's rotation before play starts.
        player.MyUpdate();
    }

    public void hideOrShowPlane(bool state)
    {
        player.GetComponent<SpriteRenderer>().enabled = state;
    }

    public void gameOver()
    {
        Debug.Log(" $$$ GameOver");
        hideFeverCircle();
        UImanager.instance.PlayExpolosionAnimation(player.transform.position);
        UImanager.instance.PlayExpolosionAnimationFever(player.transform.position);
        player.activateDeactivateLongTrail(false);

        gameState = GameStates.EndGame;

        // Removes from the front until the list is empty; Destroy takes effect at the end of the
        // frame.
        while (rockets.Count != 0)
        {
            RocketController controller = rockets[0];

            rockets.Remove(controller);

            Destroy(controller.gameObject);
        }

        UImanager.instance.gameOver();
    }

    void Update()
    {
        if (gameState == GameStates.EndGame)
            return;

        if (gameState == GameStates.MainMenu)
        {
            player.idleUpdate();
            Camera.main.transform.position = player.transform.position + new Vector3(0f, 0f, -10f);
            return;
        }

        // The player moves first so rockets steer toward its new position this frame.
        player.MyUpdate();


        foreach (RocketController r in rockets)
        {
            r.MyUpdate( );
        }

        for (int i = 0; i < rockets.Count; i++)
        {
            if (rockets[i].CheckForLifeTime())
            {
                // CheckForLifeTime removes an expired rocket from the list, so the index steps
                // back to visit the element that shifted into its slot.
                i--;
            }
        }

        // The camera sits 10 units behind the player on Z.
        Camera.main.transform.position = player.transform.position + new Vector3(0f, 0f, -10f);



        CheckCollisions();

        survive_time += Time.deltaTime;

        // A hit ends the round in CheckCollisions: nothing more spawns on that frame.
        if (gameState == GameStates.EndGame)
            return;

        Difficulty tempDifficulty = Difficulty.NORMAL;

        // Ceil turns 11.3 seconds into 12, so a mark of 12 matches during the frames in (11, 12].
        // Removing the mark below makes it fire once.
        if (Mathf.Ceil(survive_time) == difficultyTimePoints[0])
        {
            Debug.Log(" $$$ Generation Hard Rockets at Time : "+(difficultyTimePoints[0]));
            tempDifficulty = Difficulty.FAST_ROCKETS;
            if (Random.Range(0, 2) == 0)
                tempDifficulty = Difficulty.HIGH_DENSITY;

            // Resetting the timer keeps a normal spawn from following right after the wave.
            timeForNextRocket = 0;
            generateRocket(tempDifficulty);
            difficultyTimePoints.RemoveAt(0);
            if (difficultyTimePoints.Count == 0)
                calculateDifficultyTimePoints(Mathf.CeilToInt(survive_time));
            // Returning here skips the normal spawn and CheckForInScreen for this frame.
            return;

        }
        
        timeForNextRocket += Time.deltaTime;

        if (timeForNextRocket > timeBetweenRockets)
        {
            timeForNextRocket = 0;
            generateRocket(tempDifficulty);
            // The interval shrinks by 0.002 s per second survived: 1.0 s at 50 s, reaching the 0.5
            // floor at 300 s, while fever forces 0.5. It is only recomputed when a rocket spawns.
            timeBetweenRockets = 1.1f - 0.002f * survive_time;
            timeBetweenRockets = Mathf.Max(timeBetweenRockets, 0.5f);

            if (isInFeverMode)
                timeBetweenRockets = .5f;

        }

        CheckForInScreen();
    }

    /// <summary>
    /// Marks a rocket inScreen once it comes within 5 units of the player. The flag is never
    /// cleared here; it starts the rocket's lifetime countdown and makes it subject to the
    /// fever-end purge.
    /// </summary>
    public void CheckForInScreen()
    {
        for (int i = 0; i < rockets.Count; i++)
        {

            RocketController temp = rockets[i];

            if (temp.inScreen)
                continue;

            float x = Mathf.Abs(temp.transform.position.x - player.transform.position.x);
            float y = Mathf.Abs(temp.transform.position.y - player.transform.position.y);

            float xy = Mathf.Sqrt(x * x + y * y);

            if (xy <= 5)
            {
                temp.EnterTheScreen();
            }
        }
    }

    /// <summary>
    /// Handles at most one kill event or game over per frame, since each returns immediately. The
    /// meter update below runs only when nothing returned.
    /// </summary>
    public void CheckCollisions()
    {
        bool fever = false;

        for (int i = 0; i < rockets.Count; i++)
        {
            RocketController temp = rockets[i];

            if (temp.willDieSoon)
                continue;

            if (isInFeverMode)
            {
                int count = player.longTrail.positionCount;
                // Tests the rocket against every segment of the long trail, and within 0.05 units
                // of any segment it is destroyed.
                for (int j = 0; j < count - 1; j++)
                {
                    Vector3 pointA = player.longTrail.GetPosition(j);
                    Vector3 pointB = player.longTrail.GetPosition(j + 1);
                    float distance = DistanceToFiniteLine(pointA, pointB, temp.transform.position);

                    if (distance <= 0.05f)
                    {
                        // The multiplier rises before scoring, so successive kills give 5–7 times
                        // 1, then 5–7 times 2, and so on.
                        feverMultiplier++;
                        int scoreToIncrease = Random.Range(5, 8) * feverMultiplier;
                        temp.showBonusTextAndDestroy(scoreToIncrease);
                        UImanager.instance.PlayExpolosionAnimationFever(temp.transform.position);
                        rockets.Remove(temp);
                        score += scoreToIncrease;
                        UImanager.instance.updateFever(feverMultiplier);
                        UImanager.instance.updateScoreText(score);
                        return;
                    }

                }

            }
            else
            {
                float x = Mathf.Abs(temp.transform.position.x - player.transform.position.x);
                float y = Mathf.Abs(temp.transform.position.y - player.transform.position.y);

                float xy = Mathf.Sqrt(x * x + y * y);

                // Overlapping radii end the round. This check comes before the near-miss test, so
                // a hit never feeds the meter.
                if (xy <= (temp.radius + player.radius))
                {
                    gameOver();
                    return;
                }

                // The fever flag lets only one nearby rocket fill the meter per frame, however
                // many are close.
                if (!isInFeverMode && xy <= feverRadius && !fever)
                {
                    if (feverTimePassed == 0)
                        showFeverCircle();

                    feverTimePassed += Time.deltaTime / 2f;
                    updateFeverCircle(feverTimePassed / MAX_FEVER_TIME);
                    fever = true;
                    if (feverTimePassed >= MAX_FEVER_TIME)
                    {
                        goInFeverMode();
                    }
                }
            } 
        }

        // With no rocket near, the meter drains at the rate it fills and hides on reaching zero.
        if (!isInFeverMode && !fever && feverTimePassed > 0)
        {
            feverTimePassed -= Time.deltaTime / 2f;
            updateFeverCircle(feverTimePassed / MAX_FEVER_TIME);

            if (feverTimePassed <= 0)
            {
                feverTimePassed = 0;
                hideFeverCircle();
            }

        }

        // Tests every pair of rockets. The first overlapping pair is removed and scored, for 8
        // points outside fever.
        for (int i = 0; i < rockets.Count - 1; i++)
        {
            RocketController outerMissile = rockets[i];
            for (int j = i + 1; j < rockets.Count; j++)
            {
                RocketController temp = rockets[j];
                float x = Mathf.Abs(outerMissile.transform.position.x - temp.transform.position.x);
                float y = Mathf.Abs(outerMissile.transform.position.y - temp.transform.position.y);

                float xy = Mathf.Sqrt(x * x + y * y);

                if (xy <= (outerMissile.radius + temp.radius))
                {
                    int scoreToIncrease = 8;
                    if (isInFeverMode)
                    {
                        feverMultiplier++;
                        scoreToIncrease = (Random.Range(5, 8) * feverMultiplier);
                    }

                    // The outer rocket shows the bonus and disappears after its delay; the inner
                    // one is destroyed at once.
                    outerMissile.showBonusTextAndDestroy(scoreToIncrease );

                    UImanager.instance.PlayExpolosionAnimation(outerMissile.transform.position);

                    rockets.Remove(outerMissile);
                    rockets.Remove(temp);

                    collided_missile_count_in_game += 2;

                    Destroy(temp.gameObject);
                    
                    score += scoreToIncrease;

                    if (isInFeverMode)
                    {
                        UImanager.instance.updateFever(feverMultiplier);
                    }

                    UImanager.instance.updateScoreText(score);

                    return;

                }
            }
        }
       
    }

    private void shakeCamera()
    {
        // DOTween shake of one second: strength 3 on X and Y, vibrato 10, randomness 30, fading
        // out.
        Camera.main.DOShakeRotation(1f, new Vector3(3, 3, 0), 10, 30, true);
    }

    private void goInFeverMode()
    {
        triggered_fever_count_in_game++;
        shakeCamera();
        // The meter restarts at zero, so fever needs a full new fill after it ends.
        feverTimePassed = 0;
        isInFeverMode = true;
        SkyManager.instance.SetColorsToPower();
        // Started by name; feverTimeouter ends fever after 7 seconds.
        StartCoroutine("feverTimeouter");
        player.activateDeactivateLongTrail(true);
    }

    private IEnumerator feverTimeouter()
    {
        float timer = 7f;

        while (true)
        {
            timer -= Time.deltaTime;
            // The meter now shows remaining fever time, draining from full to empty.
            updateFeverCircle(timer / 7f);

            if (timer <= 0)
            {
                isInFeverMode = false;
                feverMultiplier = 0;
                UImanager.instance.hideFeverTexts();
                player.activateDeactivateLongTrail(false);
                SkyManager.instance.SetColorsToNormal();

                // Only rockets already flagged inScreen are cleared. DestroyMissile removes each
                // from the list, hence the index steps back.
                for (int i = 0; i < rockets.Count; i++)
                {
                    RocketController rc = rockets[i];
                    if (rc.inScreen)
                    {

                        DestroyMissile(rc);
                        Destroy(rc.gameObject);
                        i--;
                    }
                }

                hideFeverCircle();
                yield break;
                }
            
            
            yield return null;
        }

    }

    private void showFeverCircle()
    {
        feverCircleBg.gameObject.SetActive(true);
        feverCircleFg.gameObject.SetActive(true);
    }

    private void updateFeverCircle(float percentage)
    {
        feverCircleFg.fillAmount = percentage;
    }

    private void hideFeverCircle()
    {
        feverCircleBg.gameObject.SetActive(false);
        feverCircleFg.gameObject.SetActive(false);
    }

    private void calculateDifficultyTimePoints(int minValue)
    {
        // Builds ten ascending marks: the first is 10–14 s after minValue and each next is 7–21 s
        // later, since the int Range excludes the maximum. From 0, for example, 12 then 12+15=27.
        for (int i = 0; i < 10; i++)
        {
            if (i == 0)
                difficultyTimePoints.Add(minValue + Random.Range(10, 15));
            else
            {
                int prevValue = difficultyTimePoints[i-1];
                difficultyTimePoints.Add(prevValue + Random.Range(7, 22));
            }
        }

        string output = string.Empty;

        for (int i = 0; i < 10; i++)
            output = output + difficultyTimePoints[i] + " ";
        Debug.Log(" $$$ Difficult Time Points : " + output);
    }

    /// <summary>
    /// Only plays the explosion and drops the rocket from the list; callers destroy or fade out the
    /// GameObject themselves.
    /// </summary>
    public void DestroyMissile(RocketController missile)
    {
        UImanager.instance.PlayExpolosionAnimation(missile.transform.position);

        rockets.Remove(missile);
    }

    public void incrementScore(int val)
    {
        score += val;
        UImanager.instance.updateScoreText(score);
    }

    /// <summary>
    /// Returns the distance from pnt to the nearest point of segment start-end; d is clamped so the
    /// point stays on the segment.
    /// </summary>
    public static float DistanceToFiniteLine(Vector3 start, Vector3 end, Vector3 pnt)
    {
        
        var line = (end - start);
        var len = line.magnitude;
        // Example: start (0,0,0), end (2,0,0) and point (3,1,0) give d of 3, clamped to 2, so the
        // distance is about 1.41. For a zero-length segment, Normalize yields zero, d is 0, and
        // the distance is measured from start.
        line.Normalize();

        var v = pnt - start;
         var d = Vector3.Dot(v, line);
        d = Mathf.Clamp(d, 0f, len);
        var f = start + line * d;

       return Vector3.Distance(f, pnt);
    }

}
