/*
 * Builds and shows one hint chosen from the player's current progress. The hint appears in a popup
 * with an optional action button and a reward preview. show calls ChooseTextToDisplay, which
 * rebuilds the shared _fionaMessages list through a fixed priority chain of Add helpers; each
 * helper appends FionaMessage entries whose action lambdas open a shop, a mission, the cards scene
 * or a portal level. A random entry from the list is then passed to displayMessage. Init stores
 * the static instance and can run the same chain in warning-only mode to raise onFionaWarning,
 * while next closes the popup and then runs the stored action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FionaPopup : MonoBehaviour
{
    /// <summary>
    /// Static handle set by Init, not by Awake, so it is valid only after Init has run.
    /// </summary>
    public static FionaPopup Inst;

    public PopupEffect popupEffect;
    public Button next;
    public TextMeshProUGUI nextButtonText;
    public Button skip;
    public TextMeshProUGUI text;
    public RewardController rewardController;

    /// <summary>
    /// Action of the last displayed message that had a button; onNext invokes it after closing the
    /// popup.
    /// </summary>
    private System.Action _callback;
    /// <summary>
    /// Rebuilt from scratch on every ChooseTextToDisplay call; each Add helper appends to it, and
    /// the final hint is picked from it by random index.
    /// </summary>
    private List<FionaMessage> _fionaMessages;
    /// <summary>
    /// Set when runes or gems are reachable but energy is below the cost of one play, which swaps
    /// those hints for an energy hint.
    /// </summary>
    private bool _portalRuneAvailableButNoEnergy;
    /// <summary>
    /// Only AddLostRuneMessage sets this; isThereAWarning reads it after a warning-only pass.
    /// </summary>
    private bool _setWarning;

    public delegate void FionaWarningEventHandler();

    /// <summary>
    /// Raised by isThereAWarning when a gift rune would be offered; it may have no listeners, hence
    /// the null check there.
    /// </summary>
    public static event FionaWarningEventHandler onFionaWarning;

    /// <summary>
    /// Hides the popup at once so it appears only through show. With a_checkForWarnings the message
    /// chain runs once in warning-only mode, which may fire onFionaWarning.
    /// </summary>
    internal void Init(bool a_checkForWarnings = false)
    {
        Inst = this;
        gameObject.SetActive(false);

        if (a_checkForWarnings)
        {
            isThereAWarning();
        }
    }

    /// <summary>
    /// Wires each button once per instance: skip only closes, while next closes and then runs the
    /// stored action.
    /// </summary>
    private void Awake()
    {
        skip.onClick.AddListener(onClose);
        next.onClick.AddListener(onNext);
    }

    /// <summary>
    /// Does nothing during test runs or while the player may tap only the first portal. Otherwise
    /// it reports the panel open, fills the text and buttons, and then activates the object.
    /// </summary>
    internal void show()
    {
        if (SceneController.isTestRun) return;
        if (SceneController.Inst.OnlyAllowedToTapFirstPortal) return;

        GlobalUICanvas.Inst.PanelIsOpen(GetType().ToString());
        // The digger minigame gets a fixed help text instead of the progress-based chain.
        if (SceneManager.GetActiveScene().name== "minigame_digger")
        {
         SetDiggerHelpText();   
        }
        else
        { 
            var fionaMessage = ChooseTextToDisplay();
            displayMessage(fionaMessage);
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs the chain only to learn whether the gift-rune message would be added; the returned
    /// message is discarded.
    /// </summary>
    private void isThereAWarning()
    {
        ChooseTextToDisplay(true);
        if (_setWarning && onFionaWarning != null) onFionaWarning();
    }

    /// <summary>
    /// Hides both the next button and the reward preview, since this text has no action and no
    /// reward.
    /// </summary>
    private void SetDiggerHelpText()
    {
        text.text = Translations.translate("dig_fiona_help");
        Track.Event("fiona_clicked", new Dictionary<string, object>
        {
            { "land", "digging_game" }
        });
        next.gameObject.SetActive(false);
        rewardController.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Portal and collection runes and gems come first; if energy is short they are dropped and an
    /// energy hint takes their place. Mission hints and the land-complete hint always join the
    /// list. Lower tiers run only while the list is still empty, so any tier that produces a hint
    /// hides all tiers below it. Example: with energy 3, a play cost of 5, one rune portal and no
    /// mission hints, the rune hint is cleared, the energy flag is set, and the energy hint becomes
    /// the only candidate.
    /// </summary>
    private FionaMessage ChooseTextToDisplay(bool a_warning_only = false)
    {
        // Resets flags left by the previous call, since both fields persist between calls.
        _setWarning = false;
        _portalRuneAvailableButNoEnergy = false;

        _fionaMessages = new List<FionaMessage>();

        AddRunesAndGemsFromPortals();
        AddRunesAndGemsFromCollections();

        if (Storage.Energy < Storage.EnergyPerPlay &&
            _fionaMessages.Count > 0)
        {
            _portalRuneAvailableButNoEnergy = true;
            _fionaMessages.Clear();
        }

        AddRunesAndGemsFromMissions();
        AddLandAlmostCompleteMessage();

        // Item hints from portals need energy; egg hints are added beside them only if at least
        // one portal item was found.
        if (_fionaMessages.Count == 0)
        {
            if (Storage.Energy >= Storage.EnergyPerPlay)
            {
                AddItemsFromPortals();

                if (_fionaMessages.Count != 0)
                {
                    AddEggHuntRecommendation();
                    AddEggReadyToHatchRecommendation();
                    AddEggReadyToOpenRecommendation();
                }
            }
            else
            {
                // There is nothing to suggest and not enough energy, so the energy hint is offered
                // further down.
                _portalRuneAvailableButNoEnergy = true;
            }
        }

        // The gift-rune tier is skipped whenever energy is the problem, so the warning fires only
        // when the player has nothing else to do.
        if (_fionaMessages.Count == 0 &&
            !_portalRuneAvailableButNoEnergy)
        {
            AddLostRuneMessage();
        }

        // Warning-only callers stop here, because _setWarning is already decided at this point.
        if (a_warning_only) return null;

        if (_portalRuneAvailableButNoEnergy)
        {
            // Added even when mission or land-complete hints are present, so it competes with them
            // in the random pick.
            AddEnergyMessage();
        }

        if (_fionaMessages.Count == 0)
        {
            AddEggReadyToHatchRecommendation();
            AddEggReadyToOpenRecommendation();
        }

        if (_fionaMessages.Count == 0)
        {
            AddStarRecommendation();
            AddEggHuntRecommendation();
            if (_fionaMessages.Count == 0)
                AddHatchingRecommendation();
        }

        if (_fionaMessages.Count == 0)
        {
            AddOtherLandMessage();
        }

        // Guarantees a non-empty list so the random index below is valid.
        if (_fionaMessages.Count == 0)
        {
            AddNullMessage();
        }

        // Pick random message
        UnityEngine.Random.InitState(DateTime.Now.Millisecond);

        // The int overload of Range excludes the maximum, so index lies in 0..Count-1.
        var index = UnityEngine.Random.Range(0, _fionaMessages.Count);

        return _fionaMessages[index];
    }

    /// <summary>
    /// Fills the texts and logs the shown message. It then shows or hides the next button and the
    /// reward preview, treating the message's empty-string defaults as absent.
    /// </summary>
    private void displayMessage(FionaMessage a_fionaMessage)
    {
        text.text = a_fionaMessage.message;
        nextButtonText.text = a_fionaMessage.button;

        Track.Event("fiona_clicked", new Dictionary<string, object>
        {
            { "land", Storage.CurrentLand },
            { "highest_unlocked_portal", Storage.UnlockedLands + "-" + Storage.getHighestUnlockedScene(Storage.UnlockedLands) },
            { "message", a_fionaMessage.message }
        });

        // An empty button text hides next and leaves _callback unchanged.
        if (a_fionaMessage.button == string.Empty)
        {
            next.gameObject.SetActive(false);
        }
        else
        {
            _callback = a_fionaMessage.action;
            next.gameObject.SetActive(true);
        }

        // RewardController parses the reward string; an empty string means no preview.
        if (a_fionaMessage.reward != string.Empty)
        {
            rewardController.gameObject.SetActive(true);
            rewardController.Init(a_fionaMessage.reward);
        }
        else
        {
            rewardController.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Points to the cards scene while cards are hatching, unless the creature requirements are
    /// already met.
    /// </summary>
    private void AddHatchingRecommendation()
    {
        if (CardsInfo.HatchingCardCount > 0 &&
            !TravelRequirements.Inst.areCreaturesComplete())
        {
            var fm = new FionaMessage
            {
                message = Translations.translate("fiona_cards_hatching"),
                action = () => { Transition.LoadScene("cards"); },
                button = Translations.translate("fiona_show_button")
            };
            _fionaMessages.Add(fm);
        }
    }

    private void AddEggReadyToOpenRecommendation()
    {
        if (CardsInfo.AnyCardsReadyToOpen)
        {
            var fm = new FionaMessage
            {
                message = Translations.translate("fiona_card_ready_to_open_message"),
                action = () => { Transition.LoadScene("cards"); },
                button = Translations.translate("fiona_show_button")
            };
            _fionaMessages.Add(fm);
        }
    }

    private void AddEggReadyToHatchRecommendation()
    {
        if (CardsInfo.AnyCardsReadyToHatch)
        {
            var fm = new FionaMessage
            {
                message = Translations.translate("fiona_card_ready_to_hatch_message"),
                action = () => { Transition.LoadScene("cards"); },
                button = Translations.translate("fiona_show_button")
            };
            _fionaMessages.Add(fm);
        }
    }

    /// <summary>
    /// Applies only on the highest unlocked land and only once its gem can be picked up; the action
    /// pans the map to the top.
    /// </summary>
    private void AddLandAlmostCompleteMessage()
    {
        if ((Storage.UnlockedLands == Storage.CurrentLand) &&
            (TravelRequirements.Inst.IsGemReadyForPickup()))
        {
            var fm = new FionaMessage
            {
                message = Translations.translate("fiona_land_complete_message"),
                action = () =>
                {
                    MapPanAndZoom.Inst.centerTop();
                },
                button = Translations.translate("fiona_show_button")
            };
            _fionaMessages.Add(fm);
        }
    }

    /// <summary>
    /// Needs unmet creature requirements, a free card slot and a live mission queue with an egg
    /// hunt mission. The action highlights that mission and opens its popup.
    /// </summary>
    private void AddEggHuntRecommendation()
    {
        if (TravelRequirements.Inst.areCreaturesComplete()) return;
        if (!CardsInfo.FreeSlotsAvailable) return;
        if (MissionQueueController.Inst == null) return;

        var EggHuntMission = MissionQueueController.Inst.EggHunt;
        if (EggHuntMission != null)
        {
            var fm = new FionaMessage
            {
                message = Translations.translate("fiona_egg_hunt_mission"),
                action = () =>
                {
                    MissionQueueController.Inst.Highlight(EggHuntMission);
                    MissionPopup.Inst.show(EggHuntMission);
                },
                button = Translations.translate("fiona_show_button")
            };
            _fionaMessages.Add(fm);
        }
    }

    /// <summary>
    /// Finds the unlocked scene with the fewest plays left until its next star threshold. For each
    /// scene the play count is subtracted from the three thresholds, gaps below 1 are dropped, and
    /// the smallest remaining gap wins. Example: thresholds 5, 10 and 20 with 7 plays give gaps -2,
    /// 3 and 13, so 3 plays are left. The strict comparison keeps the earlier scene on ties, and
    /// gaps of 1000 or more are never chosen.
    /// </summary>
    private void AddStarRecommendation()
    {
        if (TravelRequirements.Inst.areStarsComplete()) return;

        int starsLeft = 1000;
        int portal = -1;

        for (var i = 0; i < Storage.sceneCount; i++)
        {
            var plays_received = Storage.getScenePlays(i);
            var points_needed = new List<int>
            {
                Storage.StarPoints[0] - plays_received,
                Storage.StarPoints[1] - plays_received,
                Storage.StarPoints[2] - plays_received
            };
            points_needed.RemoveAll(t => t < 1);
            points_needed.Sort();

            if (points_needed.Count > 0 && !Storage.isSceneLocked(i) && starsLeft > points_needed[0])
            {
                starsLeft = points_needed[0];
                portal = i;
            }
        }

        // No unlocked scene has a star left to earn, so no hint is added.
        if (portal == -1) return;

        var fm = new FionaMessage
        {
            message = Translations.translate("fiona_play_for_star", new[] {starsLeft.ToString()}),
            action = () =>
            {
                MapController.Inst.HighLightPortal(portal, true);
                SceneController.Inst.onLevelStart(portal);
            },
            button = Translations.translate("fiona_show_button")
        };
        _fionaMessages.Add(fm);
    }

    /// <summary>
    /// Picks one of three energy hints: use an owned energy item, buy one if the coins cover the
    /// price of energy_50, or otherwise visit the currency shop.
    /// </summary>
    private void AddEnergyMessage()
    {
        var fm = new FionaMessage();
        var cost = ItemsAndCollections.getItem("energy_50").price;

        if (Storage.HasInventoryItem("energy_50") || Storage.HasInventoryItem("energy_100"))
        {
            fm.message = Translations.translate("fiona_use_spell");
            fm.button = Translations.translate("fiona_show_button");
            fm.action = () => { ShopController.Inst.Open("energy"); };
        }
        else if (Storage.Coins >= cost)
        {
            fm.message = Translations.translate("fiona_buy_spell");
            fm.button = Translations.translate("fiona_show_button");
            fm.action = () => { ShopController.Inst.Open("energy"); };
        }
        else
        {
            fm.message = Translations.translate("fiona_get_coins");
            fm.button = Translations.translate("fiona_show_button");
            fm.action = () => { ShopController.Inst.Open("currency"); };
        }

        _fionaMessages.Add(fm);
    }

    /// <summary>
    /// Offers a free rune while any portal is still locked and sets the warning flag read by
    /// isThereAWarning.
    /// </summary>
    private void AddLostRuneMessage()
    {
        if (!Storage.areAllPortalsUnlocked())
        {
            var fm = new FionaMessage
            {
                message = Translations.translate("fiona_gift_rune"),
                button = Translations.translate("fiona_take_button"),
                reward = RewardParser.RuneReward
            };
            // Assigned after the initializer because the lambda reads fm.reward, which needs fm to
            // exist first.
            fm.action = () =>
            {
                SceneController.Inst.showRewardScreen(fm.reward,
                    RewardScreen.RewardSource.gift);
            };

            _fionaMessages.Add(fm);
            _setWarning = true;
        }
    }

    /// <summary>
    /// Last resort when no other hint applies; it also sends the serialized PlayerPrefs as a
    /// report. Its empty button hides next, and its empty reward hides the preview.
    /// </summary>
    private void AddNullMessage()
    {
        GoogleForms.Inst().Send(SerializePlayerPrefs.PlayerPrefsString,"auto sent from AddNullMessage");
        var fm = new FionaMessage()
        {
            message = Translations.translate("fiona_nothing_left"),
            button = string.Empty
        };

        _fionaMessages.Add(fm);
    }

    /// <summary>
    /// Handles a land that offers nothing more by pointing to another land, another download or
    /// other games.
    /// </summary>
    private void AddOtherLandMessage()
    {
        // is the gem for this land waiting to be picked up?
        if (TravelRequirements.Inst.IsGemReadyForPickup())
        {
            // The first land index at or above UnlockedLands and below setCount is suggested. The
            // method returns right after adding it, so the captured land keeps that value.
            for (var land = 0; land < Storage.setCount; land++)
            {
                if (land >= Storage.UnlockedLands)
                {
                    var fm = new FionaMessage()
                    {
                        message = Translations.translate("fiona_play_other_land"),
                        action = () =>
                        {
                            // travel to another land
                            MapController.Inst.LandNameController.autoSwapLand(land);
                        },
                        button = Translations.translate("fiona_show_button")
                    };
                    _fionaMessages.Add(fm);
                    return;
                }
            }

            // When no such land exists, the text depends on this stored preference and on whether
            // the whole game is complete.
            var playerUsesUpdates = PlayerPrefsX.GetBool("playerUsesUpdates");
            if (playerUsesUpdates)
            {
                string messageId;
                if(MapController.IsgameComplete)
                {
                    messageId = "fiona_land_complete_game_complete";
                }
                else
                { 
                    messageId = "fiona_land_complete_soon";
                }
                
                var fm = new FionaMessage()
                {
                    message = Translations.translate(messageId),
                    action = () =>
                    {
                        SettingsScreen.Inst.MoreGames();
                    },
                    button = Translations.translate("fiona_show_button")
                };
                _fionaMessages.Add(fm);
            }
            else
            {
                var fm = new FionaMessage()
                {
                    message = Translations.translate("fiona_land_complete_download"),
                    action = () =>
                    {
                        // travel to another land
                        MapController.Inst.scrollToNextLand();
                    },
                    button = Translations.translate("fiona_show_button")
                };
                _fionaMessages.Add(fm);
            }
        }
        else
        {
            // Walks unlocked lands from the highest down, skipping the current one, and suggests
            // the first land that still has a locked portal.
            for (var land = Storage.UnlockedLands; land >= 0; land--)
            {
                if (land == Storage.CurrentLand) continue;
                if (land > Storage.UnlockedLands) continue;

                for (var i = 0; i < Storage.sceneCount; i++)
                {
                    if (Storage.isSceneLocked(i, land))
                    {
                        var fm = new FionaMessage()
                        {
                            message = Translations.translate("fiona_play_other_land"),
                            action = () =>
                            {
                                // travel to another land
                                MapController.Inst.LandNameController.autoSwapLand(land);
                            },
                            button = Translations.translate("fiona_show_button")
                        };
                        _fionaMessages.Add(fm);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each incomplete collection whose items all sit in unlocked portals, a rune reward or a
    /// current-land gem reward yields a hint that locates one still-missing item. Collections with
    /// other rewards are ignored.
    /// </summary>
    private void AddRunesAndGemsFromCollections()
    {
        foreach (var collection in ItemsAndCollections.collections)
        {
            if (!Storage.IsCollectionComplete(collection.name) &&
                ItemsAndCollections.areAllItemsInUnlockedPortals(collection))
            {
                if (collection.reward == RewardParser.RuneReward)
                {
                    var item = ItemsAndCollections.getItemStillInCollection(collection);
                    var fionaMessage = new FionaMessage
                    {
                        message = Translations.translate("fiona_play_portal_for_collection"),
                        action = () =>
                        {
                            CollectionScreen.Inst.locateItem(item.id);
                        },
                        reward = RewardParser.makeItemReward(item.id),
                        button = Translations.translate("fiona_show_button")
                    };
                    _fionaMessages.Add(fionaMessage);
                }
                if (collection.reward == "item:gem_" + Storage.CurrentLand)
                {
                    var item = ItemsAndCollections.getItemStillInCollection(collection);
                    var fionaMessage = new FionaMessage
                    {
                        message = Translations.translate("fiona_play_portal_for_collection_gem"),
                        action = () =>
                        {
                            CollectionScreen.Inst.locateItem(item.id);
                        },
                        reward = RewardParser.makeItemReward(item.id),
                        button = Translations.translate("fiona_show_button")
                    };
                    _fionaMessages.Add(fionaMessage);
                }
            }
        }
    }

    /// <summary>
    /// Covers missions shown on the map. A mission at step 0 is announced as new; otherwise its
    /// next needed item gives a hint when it is already held or when it lies in an unlocked portal,
    /// and adds nothing in any other case.
    /// </summary>
    private void AddRunesAndGemsFromMissions()
    {
        foreach (var _mission in Missions.getLandMissions())
        {
            if (_mission.ShouldShowOnMap)
            {
                var nextItem = _mission.nextNeededItem;

                if (_mission.CurrentStep == 0)
                {
                    var fionaMessage = new FionaMessage
                    {
                        message = Translations.translate("fiona_new_mission"),
                        action = () =>
                        {
                            MissionQueueController.Inst.Highlight(_mission);
                            MissionPopup.Inst.show(_mission);
                        },
                        button = Translations.translate("fiona_show_button")
                    };
                    _fionaMessages.Add(fionaMessage);
                }
                else if (nextItem != null)
                {
                    var itemId = nextItem.item_id;
                    var scenePortalIndex = -1;
                    if (Storage.HasInventoryItem(itemId, true))
                    {
                        var fionaMessage = new FionaMessage
                        {
                            message = Translations.translate("fiona_got_mission_item",
                                new[] {nextItem.character.ToUpper(), ItemsAndCollections.getItem(itemId).name}),
                            action = () =>
                            {
                                MissionQueueController.Inst.Highlight(_mission);
                                MissionPopup.Inst.show(_mission);
                            },
                            button = Translations.translate("fiona_show_button")
                        };
                        _fionaMessages.Add(fionaMessage);
                    }
                    else if (Storage.isRewardInUnlockedPortal(RewardParser.makeItemReward(itemId), out scenePortalIndex))
                    {
                        var fionaMessage = new FionaMessage
                        {
                            message = Translations.translate("fiona_find_mission_item", new[]
                            {
                                ItemsAndCollections.getItem(itemId).name,
                                nextItem.character.ToUpper()
                            }),
                            action = () =>
                            {
                                CollectionScreen.Inst.locateItem(itemId);
                            },
                            button = Translations.translate("fiona_show_button"),
                            reward = RewardParser.makeItemReward(itemId)
                        };
                        _fionaMessages.Add(fionaMessage);
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each unlocked portal, adds one hint if it holds a rune and another if it holds the
    /// current land's gem. The action starts that level aimed at that reward.
    /// </summary>
    private void AddRunesAndGemsFromPortals()
    {
        for (var i = 0; i < Storage.sceneCount; i++)
        {
            if (!Storage.isSceneLocked(i))
            {
                // Copy of the loop counter: all lambdas share a C# for-loop variable, so capturing
                // i directly would make every action use sceneCount.
                var index = i;

                if (Storage.isRewardInPortal(i, RewardParser.RuneReward))
                {
                    var fionaMessage = new FionaMessage {
                        message = Translations.translate("fiona_play_portal_for_rune"),
                        action = () =>
                        {
                            MapController.Inst.HighLightPortal(index, true);
                            SceneController.Inst.onLevelStart(index, 1, "item:rune_stone");
                        },
                        button = Translations.translate("fiona_show_button")
                    };
                    _fionaMessages.Add(fionaMessage);
                }

                if (Storage.portalHasGem(i))
                {
                    var fionaMessage = new FionaMessage {
                        message = Translations.translate("fiona_play_portal_for_gem"),
                        action = () =>
                        {
                            MapController.Inst.HighLightPortal(index, true);
                            SceneController.Inst.onLevelStart(index, 1, "item:gem_" + Storage.CurrentLand);
                        },
                        button = Translations.translate("fiona_show_button")
                    };
                    _fionaMessages.Add(fionaMessage);
                }
            }
        }
    }

    /// <summary>
    /// Adds one hint per non-filler reward of each unlocked portal, so one portal can add several
    /// entries and weigh more in the random pick.
    /// </summary>
    private void AddItemsFromPortals()
    {
        for (var i = 0; i < Storage.sceneCount; i++)
        {
            if (Storage.isSceneLocked(i)) continue;

            var index = i;
            var rewards = Storage.getPortalRewards(i);
            foreach (var reward in rewards)
            {
                if (RewardParser.isFiller(reward)) continue;

                var fionaMessage = new FionaMessage
                {
                    message = Translations.translate("fiona_play_portal_for_item"),
                    action = () =>
                    {
                        MapController.Inst.HighLightPortal(index, true);
                        SceneController.Inst.onLevelStart(index, 1, reward);
                    },
                    reward = reward,
                    button = Translations.translate("fiona_show_button")
                };
                _fionaMessages.Add(fionaMessage);
            }
        }
    }

    /// <summary>
    /// Closes first, so the panel is reported closed before the action opens another screen or
    /// level.
    /// </summary>
    private void onNext()
    {
        onClose();
        if (_callback != null) _callback();
    }

    /// <summary>
    /// Also reached directly from skip; clearing the text keeps stale content from showing on the
    /// next open.
    /// </summary>
    private void onClose()
    {
        SoundController.playSound("click");
        GlobalUICanvas.Inst.PanelIsClosed(GetType().ToString());
        popupEffect.disable();
        text.text = string.Empty;
    }
}

/// <summary>
/// Data for one hint; displayMessage treats empty button and reward strings as absent.
/// </summary>
public class FionaMessage
{
    public System.Action action;
    public string message = string.Empty;
    internal string button = string.Empty;
    internal string reward = string.Empty;
}
