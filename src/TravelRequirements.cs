/*
 * Checks three conditions for leaving the current land: its gem is in inventory, enough stars, and
 * enough creature cards. Each check can also write "have/need" into the travel panel, in red when
 * short. OnEnable uses the checks to pick the button caption, and IsGemReadyForPickup combines
 * them without touching the UI. OnClose unlocks the next land and shows a message when all three
 * hold. Init must run before Inst is used.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TravelRequirements : MonoBehaviour
{
    public TextMeshProUGUI text_gems;
    public TextMeshProUGUI text_stars;
    public TextMeshProUGUI text_creatures;
    public TextMeshProUGUI ButtonCaption;
    public GameObject CreaturesData; //Для зверей, где нужно выводить только звезды
    public RawImage Gem;
    
    public static TravelRequirements Inst;

    public void Init()
    {
        Inst = this;
    }

    public void OnEnable()
    {
        var currentLand = Storage.CurrentLand;

        // The non-short-circuit & runs all three checks, so every field is updated even when an
        // earlier check fails.
        if (areGemsComplete(true, currentLand) &
            areStarsComplete(true, currentLand) &
            areCreaturesComplete(true, currentLand))
        {
            ButtonCaption.text = Translations.translate("travel_screen_next_land_button");
        }
        else
        {
            ButtonCaption.text = Translations.translate("travel_screen_close_button");
        }
    }

    public bool areGemsComplete(bool a_updateInterface, int a_land = -1)
    {
        if(a_land == -1)
        {
            a_land = Storage.CurrentLand;
        }
        // One gem is needed, named after the land, e.g. land 2 needs "gem_2".
        var gemsNeeded = 1;
        var stone_id = "gem_" + a_land;
        var gemsCollected = Storage.CountInventoryItem(stone_id);
        var complete = gemsCollected >= gemsNeeded ;
        if(a_updateInterface)
        {
            // The RewardParser object is looked up by name on every interface update.
            var rewardParser = GameObject.Find("RewardParser").GetComponent<RewardParser>();
            Gem.texture = rewardParser.GetSpriteForReward(RewardParser.makeItemReward(stone_id), false).texture;
            
            setValue(text_gems, gemsCollected, gemsNeeded, !complete);
        }
        return complete;
    }

    public bool areStarsComplete(bool a_updateInterface = false, int a_land = -1)
    {
        // Five stars are needed on every land except land 0, which needs two.
        var starsNeeded = 5;
        if(a_land == -1)
        {
            a_land = Storage.CurrentLand;
        }

        if (a_land == 0)
        {
            starsNeeded = 2;
        }
        var starsCollected = Storage.StarsForLand(a_land);
        var complete = starsCollected >= starsNeeded;
        if(a_updateInterface)
        {
            setValue(text_stars, starsCollected, starsNeeded, !complete);
        }
        return complete;
    }

    public bool areCreaturesComplete(bool a_updateInterface = false, int a_land = -1)
    {
        if(a_land == -1)
        {
            a_land = Storage.CurrentLand;
        }
        var creaturesLocked = CardsInfo.IsCreatureCardsLocked;
        var cardsNeeded = new[] {0, 2, 10, 20, 30, 45, 60, 100, 150, 200, 225, 250, 275, 300}; //Это для разного количества ачивок на разных локациях
        // The count is taken by land index and clamped to the last entry. For example, land 3
        // needs 20, and land 20 needs 300.
        var creaturesNeeded = a_land < cardsNeeded.Length ? cardsNeeded[a_land] : cardsNeeded[cardsNeeded.Length - 1];
        // While creature cards are locked the requirement is 0, so it always passes, and its row
        // is hidden.
        if(creaturesLocked)
        {
            creaturesNeeded = 0;
        }
        
        var creaturesCollected = Storage.CardCount();
        var complete = creaturesCollected >= creaturesNeeded;
        if(a_updateInterface)
        {
            if (creaturesLocked)
            {
                CreaturesData.SetActive(false);
            }
            else
            {
                CreaturesData.SetActive(true);
                setValue(text_creatures, creaturesCollected, creaturesNeeded, !complete);
            }
        }
        return complete;
    }
    
    void setValue(TextMeshProUGUI a_field, int a_value, int a_needed, bool a_isRed)
    {
        // For example, 3 of 5 becomes "3/5", prefixed with a red colour tag when short.
        a_field.text = a_value + "/" + a_needed;
        if(a_isRed)
        {
            a_field.text = "<color=\"red\">" + a_field.text;
        }
    }

    public bool IsGemReadyForPickup(int a_land = -1)
    {
        if(a_land == -1)
        {
            a_land = Storage.CurrentLand;
        }
        // Uses short-circuit && and never updates the interface, so it can be called while the
        // panel is hidden.
        return areGemsComplete(false, a_land) &&
               areStarsComplete(false, a_land)&&
               areCreaturesComplete(false, a_land); //Добавляем в условие получения гема ачивки зверей!
    }

    /// <summary>
    /// True only when the gem and creature conditions hold and stars alone are lacking.
    /// </summary>
    public bool OnlyStarsNeeded
    {
        get
        {
            return areCreaturesComplete(false) && 
                   areGemsComplete(false) && 
                   !areStarsComplete(false);
        }
    }
    
    public void OnClose()
    {
        GetComponent<PopupEffect>().disable();
        if (IsGemReadyForPickup())
        {
            // The unlock event is tracked only when UnlockLand reports a newly unlocked land, but
            // the message is shown either way.
            var newLand = Storage.UnlockLand(Storage.CurrentLand + 1);

            if (newLand)
            {
                Track.Event("unlock_next_land", new Dictionary<string, object>
                {
                    {"cards_collected", CardsInfo.CardsCollected },
                    {"lands_unlocked", Storage.UnlockedLands },
                    {"portals_played_to_unlock", Storage.getScenePlaysInLand(-1) }
                });
            }

            var message = "unlock_land_message";
            // On the last land the message depends on whether the player uses updates and, if so,
            // whether the game is complete.
            if (Storage.CurrentLand == Storage.setCount - 1)
            {
                if (PlayerPrefsX.GetBool("playerUsesUpdates", false))
                {
                    if(MapController.IsgameComplete)
                    {
                        message = "unlock_final_land_message";
                    }
                    else
                    {
                        message = "unlock_last_land_message";
                    }
                }
                else
                {
                    message = "unlock_last_land_message_download";
                }
            }
            MapController.Inst.EnableNextLandArrows(false);
            // The arrows are turned off first, and the map scrolls to the next land only after the
            // tutorial message closes.
            TutorialPopup.Inst.show(message, () => MapController.Inst.scrollToNextLand(), false);
        }
    }
}
