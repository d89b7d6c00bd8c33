// Creatures: eggs from rewards, the `cards` scene with its hatchers, the element shop and the creature button.
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class CreatureTests
{
    /// <summary>Boots to the map with creatures unlocked: land 1 reached and played.</summary>
    static void BootWithCreatures()
    {
        Isolated.BootToMap();
        Storage.UnlockLand(1);
        Storage.CurrentLand = 1;
    }

    /// <summary>Wins the rewards on the map's reward screen and closes it.</summary>
    static void Win(params string[] rewards)
    {
        SceneController.Inst.showMultiRewardScreen(rewards.ToList(), RewardScreen.RewardSource.gift);
        var screen = SceneController.Inst.rewardScreen.GetComponent<RewardScreen>();
        for (int i = 0; i < rewards.Length; i++)
        {
            Host.RunFrames(30);
            Host.Tap(screen.CloseButton.gameObject);
        }
        Host.RunFrames(60);
    }

    /// <summary>The creature button opens the cards scene; its first-visit tutorial is closed.</summary>
    static CardHatch[] OpenCards()
    {
        Host.Tap(CreatureButton.Inst.gameObject);
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "cards" && CardScreen.Inst != null, 200));
        Host.RunFrames(10);
        MapTests.ReadTutorial();
        return CardScreen.Inst.Content2.GetComponentsInChildren<CardHatch>(true);
    }

    /// <summary>A tap on the list at the object's point: the card or hatcher there zooms in, or the zoomed one out.</summary>
    static void TapOn(GameObject go)
    {
        Host.TapScreen(go.transform.position);
        Host.RunFrames(15);
    }

    static void Tap(GameObject go) => MissionTests.Tap(go, 15);

    static GameObject Close(Component screen) => screen.transform.Find("CloseButton").gameObject;

    static string ButtonText(CardHatch hatch) => hatch.Button.GetComponentInChildren<TextMeshProUGUI>().text;

    static readonly string[] ElementIds = { "element_air", "element_earth", "element_fire", "element_void", "element_water" };

    static int[] Elements() => ElementIds.Select(Storage.CountElement).ToArray();

    static void NoExceptions() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));

    [Fact]
    public void An_egg_won_as_a_reward_hatches_in_the_cards_scene_into_an_owned_card() => Isolated.Run(() =>
    {
        BootWithCreatures();
        Storage.Coins = 1000;
        Win("item:card_egg");
        // The first egg is card 26, with the elements it needs.
        Assert.Equal(new[] { 26, -1, -1 }, Storage.HatchingIds());
        var egg = new Egg(26);
        Assert.Equal(2, Elements().Sum());
        Assert.True(egg.CanStartHatching);

        var hatch = OpenCards()[0];
        // The hatchers, then the 27 cards of dg_monsters by clan.
        Assert.Equal(new[] { "Hatching", "Forest Clan", "Storm Clan", "Ember Clan", "Shadow Clan", "Tide Clan", "Stone Clan" },
            CardScreen.Inst.Content2.GetComponentsInChildren<TextMeshProUGUI>(true).Where(t => t.name == "Caption").Select(t => t.text));
        Assert.Equal(27, CardScreen.Inst.Content2.GetComponentsInChildren<Card>(true).Length);
        Assert.Equal("0 of 27 creatures", CardScreen.Inst.ProgressLabel.text);
        TapOn(hatch.gameObject);
        Assert.Equal("Hatch", ButtonText(hatch));
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
        Tap(hatch.Button);
        Assert.True(Storage.IsHatching(26));
        // The hatch start reads the same after the device's culture changes.
        var start = Storage.GetHatchStartTime(26);
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        Assert.Equal(start, Storage.GetHatchStartTime(26));
        Assert.Equal(0, Elements().Sum());

        TapOn(hatch.gameObject);
        Assert.True(hatch.HalveTimeGameObject.activeSelf && hatch.BuyButton.activeSelf);
        Tap(hatch.BuyButton);
        Assert.Equal(800, Storage.Coins);
        Assert.Equal("Open", ButtonText(hatch));
        Tap(hatch.Button);
        Host.RunSeconds(4);

        // The card is owned: the hatch animation has played and it shows its creature.
        Assert.True(Storage.HasCard(26));
        Assert.Equal(new[] { -1, -1, -1 }, Storage.HatchingIds());
        Assert.Equal("1 of 27 creatures", CardScreen.Inst.ProgressLabel.text);
        var card = CardScreen.Inst.Content2.GetComponentsInChildren<Card>(true).Single(c => c.Index.text == "026");
        Assert.True(card.gameObject.activeSelf && card.BackgroundImage.gameObject.activeSelf && card.ShinyOutline.activeSelf);
        Assert.NotNull(card.image.texture);
        Assert.Equal(1f, card.Blood.TurnToBlood);

        // An owned card zooms in on a tap, and the next tap zooms it out.
        TapOn(card.gameObject);
        Assert.Equal(3f, card.transform.localScale.x, 2);
        TapOn(card.gameObject);
        Assert.Equal(1.2f, card.transform.localScale.x, 2);
        // Up scrolls the list back to the hatchers, out of the last clan's row.
        Tap(CardScreen.Inst.UpButton);
        Host.RunSeconds(1.5f);
        Assert.True(hatch.gameObject.activeSelf && !card.gameObject.activeSelf);

        Tap(Close(CardScreen.Inst));
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 200));
        NoExceptions();
    });

    [Fact]
    public void An_egg_needs_its_elements_which_the_element_shop_sells_and_hatching_spends_half_an_hour_each() => Isolated.Run(() =>
    {
        BootWithCreatures();
        Win("item:card_egg", "item:card_egg");
        var ids = Storage.HatchingIds();
        Assert.Equal(26, ids[0]);
        Assert.NotEqual(-1, ids[1]);
        // Card 26 (clan index 1) needs two elements, at least one of its own, water; it hatches in an hour.
        var first = new Egg(26);
        Assert.Equal(2, first.Element_air_needed + first.Element_earth_needed + first.Element_fire_needed + first.Element_void_needed + first.Element_water_needed);
        Assert.True(first.Element_water_needed >= 1);
        Assert.Equal(60, first.HatchTime.TotalMinutes);

        var hatchers = OpenCards();
        TapOn(hatchers[0].gameObject);
        Tap(hatchers[0].Button);
        Assert.Equal(new int[5], Elements());
        // The second egg is not the first: it came without elements, so its hatcher leads to the element shop.
        var second = new Egg(ids[1]);
        var needed = new[] { second.Element_air_needed, second.Element_earth_needed, second.Element_fire_needed, second.Element_void_needed, second.Element_water_needed };
        Assert.False(second.CanStartHatching);
        TapOn(hatchers[1].gameObject);
        Assert.Equal("Elements", ButtonText(hatchers[1]));
        Tap(hatchers[1].Button);
        var shop = CardScreen.Inst.MiniCardShop;
        Assert.True(shop.gameObject.activeSelf);
        Assert.Equal(needed.Count(n => n > 0), shop.Content.GetComponentsInChildren<ShopEntryController>().Length);
        // Too few coins: the coin shop opens, and when it closes the entries come back as the shop drew them.
        Storage.Coins = 0;
        Tap(shop.Content.GetComponentInChildren<ShopEntryController>().BuyButton.gameObject);
        Assert.True(MiniCoinShop.Inst.gameObject.activeSelf);
        Tap(MiniCoinShop.Inst.transform.Find("Close").gameObject);
        Assert.All(shop.Content.GetComponentsInChildren<ShopEntryController>(), e => Assert.Contains("Elements needed for Egg", e.Description.text));

        // Each element costs 100 coins; the shop lists its entries anew after each buy.
        Storage.Coins = 2000;
        for (int bought = 0; !second.CanStartHatching; bought++)
        {
            Assert.True(bought < 10);
            Tap(shop.Content.GetComponentsInChildren<ShopEntryController>()
                .First(e => Storage.CountElement(e.Item.id) < needed[System.Array.IndexOf(ElementIds, e.Item.id)]).BuyButton.gameObject);
        }
        Assert.Equal(needed, Elements());
        Assert.Equal(2000 - 100 * needed.Sum(), Storage.Coins);
        Tap(Close(shop));
        Assert.False(shop.gameObject.activeSelf);

        // The hatcher is still zoomed in and can hatch now.
        Assert.Equal("Hatch", ButtonText(hatchers[1]));
        Tap(hatchers[1].Button);
        Assert.Equal(new int[5], Elements());
        second = new Egg(ids[1]);
        Assert.True(second.IsHatching && !second.IsReadyHatching);
        Assert.Equal(30 * needed.Sum(), second.HatchTime.TotalMinutes);
        Assert.InRange(second.TimeSpanLeft.TotalMinutes, 30 * needed.Sum() - 1, 30 * needed.Sum());
        NoExceptions();
    });

    [Fact]
    public void Hatching_now_takes_200_coins_or_a_rewarded_ad_and_a_ready_egg_lights_the_creature_button() => Isolated.Run(() =>
    {
        BootWithCreatures();
        Storage.Coins = 150;
        Win("item:card_egg");
        var hatch = OpenCards()[0];
        // The hour counts from the hatch, however long the screen was open before it.
        System.Threading.Thread.Sleep(2000);
        TapOn(hatch.gameObject);
        Tap(hatch.Button);
        Host.RunSeconds(1.5f);
        Assert.Equal("00:59:59", hatch.Element_Time.text);
        // Not ready yet: the action says so in a popup (called: its button is hidden while the egg hatches); zoomed in,
        // only the hatch-now controls show.
        hatch.onActionButton();
        Assert.True(CardScreen.Inst.HatchNotYetReadyPopup.gameObject.activeSelf && GlobalUICanvas.Inst.AnyPanelsOpen);
        Tap(Close(CardScreen.Inst.HatchNotYetReadyPopup));
        Assert.False(CardScreen.Inst.HatchNotYetReadyPopup.gameObject.activeSelf || GlobalUICanvas.Inst.AnyPanelsOpen);
        TapOn(hatch.gameObject);
        Assert.True(hatch.HalveTimeGameObject.activeSelf);
        Assert.False(hatch.Button.activeSelf);
        // 150 coins are too few for the 200-coin hatch now: its buy button stays hidden.
        Assert.False(hatch.BuyButton.activeSelf);

        // Without an ad to show nothing changes; a watched ad makes the egg ready.
        FGLEnhance.RewardedAdAvailable = false;
        Tap(hatch.HalveTimeGameObject.transform.Find("AdButton").gameObject);
        Host.RunSeconds(1.5f);
        Assert.False(new Egg(26).IsReadyHatching);
        FGLEnhance.RewardedAdAvailable = true;
        Tap(hatch.HalveTimeGameObject.transform.Find("AdButton").gameObject);
        Host.RunSeconds(1.5f);
        Assert.True(new Egg(26).IsReadyHatching);
        Assert.Equal(150, Storage.Coins);
        Assert.Equal("Ready", hatch.Element_Time.text);
        Assert.Equal("Open", ButtonText(hatch));

        // Back on the map, the creature button's alert tells of the egg that is ready to open.
        Host.PressKey(KeyCode.Escape);
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && CreatureButton.Inst != null, 200));
        Host.RunFrames(5);
        Assert.True(CreatureButton.Inst.CoinAlert.activeSelf);
        NoExceptions();
    });

    [Fact]
    public void Three_hatcher_slots_hold_the_eggs_and_an_empty_slot_takes_no_tap() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        // On the first land, before any egg, the creature button only tells that creatures come later.
        Host.Tap(CreatureButton.Inst.gameObject);
        Host.RunFrames(30);
        Assert.Equal("map", Host.ActiveSceneName);
        Assert.Equal("Creatures come to you in the next land.", TutorialPopupSmall.Inst.text.text);

        Storage.UnlockLand(1);
        Storage.CurrentLand = 1;
        Storage.Coins = 1000;
        Win("item:card_egg");
        var hatchers = OpenCards();
        Assert.True(hatchers[0].enabledCard.activeSelf);
        Assert.False(hatchers[1].enabledCard.activeSelf || hatchers[2].enabledCard.activeSelf);
        TapOn(hatchers[1].gameObject);
        Assert.Equal(1.2f, hatchers[1].transform.localScale.x, 2);

        // An opened egg leaves its slot empty too: a tap there neither zooms nor adds the card again.
        TapOn(hatchers[0].gameObject);
        Tap(hatchers[0].Button);
        TapOn(hatchers[0].gameObject);
        Tap(hatchers[0].BuyButton);
        Tap(hatchers[0].Button);
        Host.RunSeconds(4);
        TapOn(hatchers[0].gameObject);
        Assert.Equal(1.2f, hatchers[0].transform.localScale.x, 2);
        Assert.Equal(1, Storage.CardCount(26));

        // Three eggs fill the three slots; a fourth finds no free slot and is not added. Elements are won too.
        Tap(Close(CardScreen.Inst));
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 200));
        Host.RunFrames(30);
        Win("item:card_egg", "item:card_egg", "item:card_egg", "item:card_egg", "item:element_fire");
        Assert.Equal(new[] { 0, 0, 1, 0, 0 }, Elements());
        var ids = Storage.HatchingIds();
        Assert.Equal(3, ids.Count(id => id != -1));
        Assert.DoesNotContain(26, ids);
        Assert.Equal(3, ids.Distinct().Count());
        Assert.Contains(FGLEnhance.LoggedEvents, e => e.Contains("can't find an egg id"));
        Assert.Equal(3, OpenCards().Count(h => h.enabledCard.activeSelf));
        NoExceptions();
    });

    [Fact]
    public void A_drag_up_scrolls_the_cards_list_to_the_last_clan_whose_cards_take_a_tap() => Isolated.Run(() =>
    {
        BootWithCreatures();
        OpenCards();
        var last = CardScreen.Inst.Content2.GetComponentsInChildren<Card>(true).Last();
        Assert.False(last.gameObject.activeSelf);
        // The list moves with the finger and stops at its end, where the last clan's cards are on the screen.
        for (int i = 0; i < 4; i++) Host.Drag(new Vector2(540, 200), new Vector2(540, 1700), 10);
        Host.RunFrames(60);
        Assert.True(last.gameObject.activeSelf);
        Assert.InRange(last.transform.position.y, 0, Screen.height);
        Assert.Equal(0, CardScreen.Inst.ScrollRect.verticalNormalizedPosition, 3);

        // Owned, such a card zooms in on a tap.
        Storage.AddCard(int.Parse(last.Index.text));
        TapOn(last.gameObject);
        Assert.Equal(3f, last.transform.localScale.x, 2);
        NoExceptions();
    });
}
