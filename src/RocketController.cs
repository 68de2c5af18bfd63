/*
 * Homing rocket built on ControllerBase: each frame it aims at its target and lets the base class
 * steer and move it. While its heading nearly matches the player's it speeds up toward a cap, and
 * otherwise it drops back to its set speed. Once flagged inScreen its lifetime runs down and it
 * blinks faster in the last three seconds. At zero it removes itself, scores and fades out.
 */
using UnityEngine;

using TMPro;

public class RocketController : ControllerBase
{

    private Transform _target;
    private float lifeTime;
    private float blinkTimer;
    private bool blinked;
    private SpriteRenderer sprite;
    public bool inScreen;
    public TextMeshPro bonusText;
    public bool willDieSoon;

    /// <summary>
    /// Must run before MyUpdate, because it caches the sprite and target that MyUpdate uses.
    /// </summary>
    public void SetTarget(Transform target,float lifeTime = 10f)
    {
        _target = target;
        this.lifeTime = lifeTime;

        blinkTimer = 1f;
        blinked = true;

        sprite = GetComponent<SpriteRenderer>();
        inScreen = false;
    }

    public void EnterTheScreen()
    {
        inScreen = true;
    }

    public override void MyUpdate()
    {
        if (willDieSoon)
            return;


        if ( Mathf.Abs(GameManager.instance.player.direction.x - direction.x) <= 0.1f  &&
            Mathf.Abs(GameManager.instance.player.direction.y - direction.y) <= 0.1f)
        {
            incrementSpeed();
            // Adding the frame time cancels the decrement below, so lifetime pauses while the
            // rocket flies alongside the player.
            if (inScreen)
                lifeTime += Time.deltaTime;

        }
        else
        {
            resetSpeed();
        }


        SetPlayerDirection(_target.position - transform.position);
        base.MyUpdate();

        if (!inScreen)
            return;

        lifeTime -= Time.deltaTime;
        blinkTimer -= Time.deltaTime;

        // The sprite is off for 0.05 s, then on for 0.4, 0.2 or 0.1 s as lifetime drops below 3,
        // 2.5 and 2.
        if (blinkTimer <= 0 && lifeTime <= 3)
        {
            blinked = !blinked;
            if (blinked)
            {
                blinkTimer = 0.05f;
                sprite.enabled = false;
            }
            else
            {
                sprite.enabled = true;
                if (lifeTime < 2f)
                    blinkTimer = 0.1f;
                else if (lifeTime < 2.5f)
                    blinkTimer = 0.2f;
                else if (lifeTime < 3f)
                    blinkTimer = 0.4f;
            }
        }

    }

    /// <summary>
    /// Returns true after GameManager has dropped this rocket from the list, so the caller must not
    /// advance its index.
    /// </summary>
    public bool CheckForLifeTime() {
        if (lifeTime <= 0)
        {
            Debug.Log("destroy timeoutted missile");
            GameManager.instance.DestroyMissile(this);
            // Gives 3 or 4 points; the int Range excludes 5.
            int randomScore = Random.Range(3, 5);
            GameManager.instance.incrementScore(randomScore);
            showBonusTextAndDestroy(randomScore);
            return true;
        }
        return false;
    }

    public void showBonusTextAndDestroy(int score)
    {
        willDieSoon = true;
        gameObject.GetComponent<SpriteRenderer>().enabled = false;
        bonusText.gameObject.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        bonusText.gameObject.SetActive(true);
        bonusText.text = ("+" + score);
        // willDieSoon makes MyUpdate return early, so the hidden rocket stays put until it is
        // destroyed.
        Destroy(gameObject, 1.2f);
    }

}
