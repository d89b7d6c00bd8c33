/*
 * Static queries over the card catalogue and the player's collection, combining CardDatas' tables
 * with Storage and the card_egg inventory item. The properties build on one another:
 * FreeSlotsAvailable and HatchingCardCount both depend on AnyUniqueCardsLeft, and
 * GenerateRandomNewCardIndex needs a free slot before it picks. IsCheat makes the collected counts
 * report the full catalogue. CardDatas.Init must have run first, since every catalogue read uses
 * its dictionaries.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using static CardDatas;
using static UnityEngine.Random;
using static Storage;
using static Track;

public static class CardsInfo
{
  public const int MAX_HATCHERS = 3;
  public const bool ALLOW_REPEATED_CARDS = false;

  public static int TotalCards
  {
    get { return CardDictByIndex.Count;}
  }

  public static int CardsCollected
  {
    get { return IsCheat ? CardDictByIndex.Count : Storage.CardsCollected.Count;}
  }

  public static int CardsMissing
  {
    get { return IsCheat ? 0 : TotalCards - Storage.CardsCollected.Count;}
  }

  public static bool IsCreatureCardsLocked
  {
    get {
      if (!ReleaseConfig.UseCreatureGame)
        return true;
      if (UnlockedLands == 0)
        return true;

      // Locks on the first land only when nothing is collected and the hatching count is exactly
      // 0; a −1 count, meaning no egg item or nothing left, does not lock.
      if (CurrentLand == 0 && CardsCollected == 0 && HatchingCardCount == 0 && CardsCollected == 0)
        return true;
      return false;
    }
  }

  public static int UniqueCardsCollected
  {
    get
    {
      if (IsCheat)
        return CardDictByIndex.Count;
      var count = 0;
      foreach (var kvp in CardDictByIndex)
      {
        if (kvp.Value.hasCard)
          count++;
      }
      return count;
    }
  }

  public static bool AnyUniqueCardsLeft
  {
    get
    {
      foreach (var kvp in CardDictByIndex)
      {
        // A looser form of the random pick's test, which also skips unnamed cards, so the pick can
        // still return −1 when this is true.
        if (!kvp.Value.hasCard && !kvp.Value.isHatching)
          return true;
      }
      return false;
    }
  }

  public static bool FreeSlotsAvailable
  {
    get {
      var item = ItemsAndCollections.getItem("card_egg");
      if (item == null)
        return false;

      if (!AnyUniqueCardsLeft)
        return false;

      // Free while fewer than three card_egg items are held: 2 gives true, 3 gives false.
      return item.InventoryCount < MAX_HATCHERS;
    }
  }

  public static int HatchingCardCount
  {
    get
    {
      var item = ItemsAndCollections.getItem("card_egg");
      if (item == null)
        return -1;

      // −1 signals no egg item or nothing left to hatch, not a count.
      if (!AnyUniqueCardsLeft)
        return -1;

      return item.InventoryCount;
    }
  }

  public static bool AnyCardsReadyToOpen
  {
    get
    {
      foreach (var id in Storage.HatchingIds())
      {
        // Empty slots (−1) are skipped, and each other id gets a fresh Egg to query.
        if (id != -1 && new Egg(id).IsReadyHatching)
          return true;
      }
      return false;
    }
  }

  public static bool AnyCardsReadyToHatch
  {
    get
    {
      foreach (var id in Storage.HatchingIds())
      {
        if (id != -1 && new Egg(id).CanStartHatching)
          return true;
      }
      return false;
    }
  }

  internal static int GenerateRandomNewCardIndex()
  {
    if (!FreeSlotsAvailable)
      return -1;

    List<int> availableCards = new List<int>();
    foreach (var kvp in CardDatas.CardDict)
    {
      foreach (var card in kvp.Value)
      {
        // Cards with a null or empty name are never offered.
        if (card.name != string.Empty && card.name != null && !card.hasCard && !card.isHatching)
        {
          availableCards.Add(card.index);
        }
      }
    }
    if (availableCards.Count == 0)
      return -1;
    else
      return availableCards[Random.Range(0, availableCards.Count)];
  }

  internal static bool IsFirstCard
  {
    get { return !Storage.AnyCardsHatching && UniqueCardsCollected == 0; }
  }

  internal static void AddElementsNeeded(int randomCard)
  {
    // Adds exactly the amounts this card's egg requires, one call per element type.
    var egg = new Egg(randomCard);
    Storage.AddElement("element_air",   egg.Element_air_needed  );
    Storage.AddElement("element_earth", egg.Element_earth_needed);
    Storage.AddElement("element_fire",  egg.Element_fire_needed );
    Storage.AddElement("element_void",  egg.Element_void_needed );
    Storage.AddElement("element_water", egg.Element_water_needed);
  }

  public static bool IsCheat = false;
}
