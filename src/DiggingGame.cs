/*
 * Runs a one-round digging minigame on a grid of tiles. Start builds the grid, picks a reward
 * string such as "KCM" and draws one distinct turn number per letter, then shows an intro banner
 * (after the tutorial on first play) whose callback unlocks play. Each OpenTile call counts a dug
 * tile and, if that count is a drawn turn, returns the letter at the same position: two K or C
 * letters win, an M loses. Both outcomes track the result and show a delayed banner before loading
 * the map or showing a retry popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class DiggingGame : MonoBehaviour
{
    public GameObject DigTilePrefab;
    public Transform Content;
    public ParticleSystem ParticleSystem;
    public ParticleSystem ParticleSystemFound;
    public FionaPopup FionaPopup;
    public GameObject RetryPopup;
    public Sprite BannerImageShovel;
    public Sprite BannerImageChest;
    public Sprite BannerImageMonster;
    public Canvas CanvasOverlay;
    public GameObject Banner;

    private int _xTiles;
    private int _yTiles;
    private int _nativeTileSize;
    [HideInInspector]
    public int tileCount;
    private int _openedTiles = 0;
    /// <summary>
    /// Sorted ascending, so the n-th smallest turn number maps to the n-th letter of _rewards.
    /// </summary>
    private List<int> _specialTurns = new List<int>();
    private string _rewards;
    private int _winItemsCollected = 0;
    private bool _oneTileOpened = false;
    [HideInInspector]
    public bool IsGameOver;

    void Start()
    {
        var showTutorial = !Storage.hasTutorialBeenShown("dig_tutorial");

        CoreGameData.CurrentScene = -4;

        FionaPopup.Init(false);
        IsGameOver = true;
        showTiles();
        // A coin flip fixes the outcome before play; a player seeing the tutorial always gets a
        // winning string.
        var win = UnityEngine.Random.value > 0.5f;
        if (showTutorial)
        {
            win = true;
        }
        setRewards(win);
        // One special turn per reward letter, so three turns for every possible string.
        setSpecialTurns(_rewards.Length);
        Debug.Log("Tile Count: " + tileCount);
        Debug.Log("Rewards: " + _rewards);
        Debug.Log("---------------------");

        if (showTutorial)
        {
            TutorialPopup.Inst.show("dig_tutorial", onStart, false);
        }
        else
        {
            onStart();
        }
    }

    private void onStart()
    {
        // Play stays blocked until this banner finishes, because only its callback clears
        // IsGameOver.
        DoBanner(Translations.translate("dig_intro_upper"), Translations.translate("dig_intro_lower"), BannerImageShovel, IntroDone);
    }

    public void IntroDone()
    {
        IsGameOver = false;
    }

    public void DoBanner(string a_upperText, string a_lowerText, Sprite a_sprite, Action a_callback)
    {
        GameObject obj = Instantiate(Banner, CanvasOverlay.transform);
        Banner banner = obj.GetComponent<Banner>();
        banner.Show(a_upperText, a_lowerText, a_sprite, a_callback);
    }

    private void setRewards(bool a_win)
    {
        List<string> winList = new List<string>();
        if (a_win)
        {
            winList.Add("KCM");
            winList.Add("CKM");
        }
        else
        {
            winList.Add("MCK");
            winList.Add("CMK");
            winList.Add("KMC");
        }
        // The letter order decides the outcome: winning strings have K and C before M, losing ones
        // have M before the second of K and C; e.g. "CMK" gives C on the first special turn and
        // loses on the second.
        _rewards = winList[UnityEngine.Random.Range(0, winList.Count)];
    }

    private void setSpecialTurns(int a_amount)
    {
        while (_specialTurns.Count != a_amount)
        {
            // Integer Range excludes the upper bound, so turns fall in 2..tileCount-1 and the
            // first dug tile never holds a reward; three distinct values need tileCount of at
            // least 5, or the loop never ends.
            int special = UnityEngine.Random.Range(2, tileCount);
            if (!_specialTurns.Contains(special))
            {
                _specialTurns.Add(special);
            }
        }
        _specialTurns.Sort();

        string checkString = "";
        foreach (var item in _specialTurns)
        {
            checkString += item + " ";
        }

        Debug.Log("Special Turns: " + checkString);
    }

    private void showTiles()
    {
        // Columns and rows both divide by the cell width; e.g. a 1000x600 rect with 100-unit cells
        // gives 10 columns and 6 rows.
        _nativeTileSize = Mathf.RoundToInt(Content.GetComponent<GridLayoutGroup>().cellSize.x);
        _xTiles = Mathf.RoundToInt(Content.GetComponent<RectTransform>().rect.width / _nativeTileSize);
        _yTiles = Mathf.RoundToInt(Content.GetComponent<RectTransform>().rect.height / _nativeTileSize);

        // One extra row is created beyond what fits, while each tile is given the size without
        // that row.
        for (int y = 0; y < _yTiles + 1; y++)
        {
            for (int x = 0; x < _xTiles; x++)
            {
                var go = Instantiate(DigTilePrefab, Content);
                var digTile = go.GetComponent<DigTile>();
                digTile.DiggingGame = this;
                digTile.Position = new Vector2(x, y);
                digTile.Size = new Vector2(_xTiles, _yTiles);
                digTile.Init();
            }
        }
    }

    internal void DoParticles(Vector3 position)
    {
        ParticleSystem.transform.position = position;
        ParticleSystem.Play();
    }

    internal void DoFoundParticles(Vector3 position)
    {
        ParticleSystemFound.transform.position = position;
        ParticleSystemFound.Play();
    }

    internal string OpenTile()
    {
        // The count is 1-based, so the first tile dug is turn 1 and can never match a special
        // turn.
        _openedTiles++;
        _oneTileOpened = true;
        Debug.Log("Opened tiles: " + _openedTiles);

        string reward = string.Empty;

        // The index in the sorted turn list is also the letter index in _rewards; e.g. turns 3, 7,
        // 12 with "KMC" make the seventh dug tile return "M".
        int index = _specialTurns.IndexOf(_openedTiles);

        if (index != -1)
        {
            reward = _rewards.Substring(index, 1);
        }

        Debug.Log("Reward: " + reward);

        // Lose and Win only schedule banners after two seconds, so the letter still goes back to
        // the caller at once.
        if(reward == "M")
        {
            IsGameOver = true;
            Lose();
        }

        if (reward == "K" || reward == "C")
        {
            _winItemsCollected++;

            // Every winning string reaches two here on its second special turn.
            if(_winItemsCollected == 2)
            {
                IsGameOver = true;
                Win();
            }            
        }

        return reward;
    }

    private void Win()
    {
        // Set before the delayed banner, so the chest reward values are in place before the map
        // scene is loaded.
        SceneController.rewardOnLoadMap = "item:treasure_chest";
        TreasureChestReward.Type = TreasureChestReward.RewardType.DiggingGame;
        track("win");

        DOVirtual.DelayedCall(2f, () =>
        {
            DoBanner(Translations.translate("dig_win_upper"), Translations.translate("dig_win_lower"), BannerImageChest, () =>
            {
                SceneManager.LoadScene("map");
            });
        });
    }

    private void Lose()
    {
        track("lose");
        DOVirtual.DelayedCall(2f, () =>
        {
            DoBanner(Translations.translate("dig_lose_upper"), Translations.translate("dig_lose_lower"), BannerImageMonster, showRetryMessage);
        });
    }

    public void OnExit()
    {
        track("quit");
        SceneManager.LoadScene("map");
    }

    private void showRetryMessage()
    {
        RetryPopup.SetActive(true);
    }

    public void track(string a_result)
    {		
		// The last-dig marker is stored only if a tile was dug, so quitting without digging leaves
		// it unchanged.
		if (_oneTileOpened) 
		{
			PlayerPrefs.SetInt ("LastDig", Storage.ScenesStarted);
		}
		 
        string name = "digging_game";
        Dictionary<string, object> paramsDic = new Dictionary<string, object>();
        paramsDic.Add("result", a_result);
        Track.Event(name, paramsDic);
    }
}
