/*
 * Singleton that owns skin selection and the scrolling three-layer background. It keeps the
 * unlocked skin ids, as an underscore-delimited string, and the last selected skin id in
 * PlayerPrefs. Start sets instance before it initializes each SkinGridItem, because Init and
 * CheckForUnlock call back through SkyManager.instance. Update moves the three background
 * materials along the player's direction at rising speeds, and the two SetColors methods swap the
 * palette and the player sprite between normal and power looks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class SkyManager : MonoBehaviour
{
    public List<Color> normalColors;
    public List<Color> powerColors;

    public PlayerController player;
    public Material bg0;
    public Material bg1;
    public Material bg2;

    public List<SkinGridItem> skins;
    public SkinGridItem selectedSkin;

    public Sprite nowmalSprite;
    public Sprite powerSprite;

    public static SkyManager instance;
    float bg0Speed = 0.05f;
    float bg1Speed = 0.15f;
    float bg2Speed = 0.3f;

    /// <summary>
    /// Read and written straight through PlayerPrefs each time, so SkinGridItem.Unlock saves an
    /// unlock as soon as it assigns.
    /// </summary>
    public string unlockedSkinIds
    {
        get
        {
            return PlayerPrefs.GetString("unlockedSkinIds", "_0_");
        }
        set
        {
            PlayerPrefs.SetString("unlockedSkinIds", value);
        }
    }

    public int lastSelectedSkinID
    {
        get
        {
            return PlayerPrefs.GetInt("lastSelectedSkinID", 0);
        }
        set
        {
            PlayerPrefs.SetInt("lastSelectedSkinID", value);
        }
    }
    void Start()
    {
        instance = this;

        for(int i = 0; i < skins.Count; i++)
        {
            skins[i].Init();
            skins[i].CheckForUnlock();
        }
        SetColorsToNormal();
    }

    public void checkIfMissionsAreCompleted()
    {
        for (int i = 0; i < skins.Count; i++)
        {
            skins[i].CheckForUnlock();
        }
    }
    // Update is called once per frame
    void Update()
    {
        // The direction is read before the state checks, and the main menu branch overrides it.
        float x = player.direction.x;
        float y = player.direction.y;


        // In EndGame the backgrounds freeze. States other than InGame and MainMenu keep the last
        // speeds and use the player direction.
        if(GameManager.instance.gameState == GameStates.EndGame)
        {
            return;
        }
        if (GameManager.instance.gameState == GameStates.InGame)
        {
            bg0Speed = 0.05f;
            bg1Speed = 0.15f;
            bg2Speed = 0.30f;
        }
        else if (GameManager.instance.gameState == GameStates.MainMenu)
        {
            bg0Speed = 0.005f;
            bg1Speed = 0.015f;
            bg2Speed = 0.030f;

            // On the menu the layers drift straight up at one tenth of the in-game speed.
            x = 0f;
            y = 1f;
        }
        bg0.mainTextureOffset += new Vector2(x * Time.deltaTime, y * Time.deltaTime) * bg0Speed;
        bg1.mainTextureOffset += new Vector2(x * Time.deltaTime, y * Time.deltaTime) * bg1Speed;
        // With in-game speed 0.3, direction (0,1) and a 0.02 s frame, this layer's offset grows by
        // 0.006 per frame. The other layers move slower, which gives the parallax.
        bg2.mainTextureOffset += new Vector2(x * Time.deltaTime, y * Time.deltaTime) * bg2Speed;
    }

    public void SetColorsToNormal()
    {
        // Each palette list needs at least four entries: index 0 for the camera and 1 to 3 for the
        // layers.
        Camera.main.backgroundColor = normalColors[0];
        bg0.color = normalColors[1];
        bg1.color = normalColors[2];
        bg2.color = normalColors[3];
        if (selectedSkin == null)
        {
            player.GetComponent<SpriteRenderer>().sprite = nowmalSprite;
        }
        else
        {
            player.GetComponent<SpriteRenderer>().sprite = selectedSkin.skin.ucak1;
        }
    }

	public void SetColorsToPower()
	{
		Camera.main.backgroundColor = powerColors[0];
        bg0.color = powerColors[1];
		bg1.color = powerColors[2];
		bg2.color = powerColors[3];
		// Falls back to powerSprite when no skin has been selected yet.
		if (selectedSkin == null)
		{
			player.GetComponent<SpriteRenderer>().sprite = powerSprite;
		}
		else
		{
			player.GetComponent<SpriteRenderer>().sprite = selectedSkin.skin.ucak2;
		}
	}

    public void SetNewSkin(SkinGridItem newSkin)
    {
        selectedSkin = newSkin;
        // Saving the id lets SkinGridItem.Init re-select this skin on the next launch.
        lastSelectedSkinID = newSkin.id;
        player.GetComponent<SpriteRenderer>().sprite = selectedSkin.skin.ucak1;
    }
}

/// <summary>
/// Serializable so the two sprites can be set in the inspector through SkinGridItem.skin. ucak1 is
/// used for normal state and by SetNewSkin, and ucak2 for power state.
/// </summary>
[System.Serializable]
public class Skin
{
    public Sprite ucak1;
    public Sprite ucak2;
}
