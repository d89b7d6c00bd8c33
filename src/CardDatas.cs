/*
 * Loads card definitions once from the dg_monsters XML text resource into two static lookups: a
 * list per group id in file order, and a map from card index to its record. Init must run before
 * getCard or any reader of the dictionaries, and a second call returns at once. Each CardData
 * answers ownership and hatching queries live from Storage instead of storing them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardData
{
  public int index;
  public string file;
  public string name;
  public string element;
  public string group_name;
  public int group_id;
  public int group_index;
  public float offset;

  public bool hasCard
  {
    get {
      return Storage.HasCard(index);
    }
  }

  public bool isHatching
  {
    get
    {
      return Storage.HatchingIds().Contains(index);
    }
  }
}

public class CardDatas
{
  public static Dictionary<int, List<CardData>> CardDict;
  public static Dictionary<int, CardData> CardDictByIndex;

  public CardDatas()
  {
  }

  public static void Init()
  {
    // The null check makes Init run only once; CardDictByIndex is created in the same call, so it
    // exists whenever CardDict does.
    if (CardDict != null)
      return;
    CardDict = new Dictionary<int, List<CardData>>();
    CardDictByIndex = new Dictionary<int, CardData>();
    XMLParser xmlParser = new XMLParser();
    string text = Resources.Load<TextAsset>("dg_monsters").text;
    XMLNode xmlNode = xmlParser.Parse(text);
    int count = xmlNode.GetNodeList("data>0>m").Count;
    for (int index = 0; index < count; ++index)
    {
      string name = xmlNode.GetValue("data>0>m>" + index + ">@name");
      CardData cardData = new CardData();
      cardData.index = int.Parse(xmlNode.GetValue("data>0>m>" + index + ">@index"));
      cardData.file = xmlNode.GetValue("data>0>m>" + index + ">@file");
      cardData.name = name;
      cardData.group_name = xmlNode.GetValue("data>0>m>" + index + ">@clan");
      cardData.element = xmlNode.GetValue("data>0>m>" + index + ">@element");
      // The file attribute must hold at least two underscore-separated integers: for "3_7" the
      // group id is 3 and the group index 7. Any other shape throws here.
      cardData.group_id = int.Parse(cardData.file.Split('_')[0]);
      cardData.group_index = int.Parse(cardData.file.Split('_')[1]);
      string offsetText = xmlNode.GetValue("data>0>m>" + index + ">@offset");
      // An empty offset attribute counts as 0; the invariant culture keeps "0.5" parsing the same
      // on comma-decimal locales.
      if (offsetText == string.Empty)
        offsetText = "0";
      cardData.offset = float.Parse(offsetText, System.Globalization.CultureInfo.InvariantCulture);
      if (!CardDict.ContainsKey(cardData.group_id))
        CardDict[cardData.group_id] = new List<CardData>();
      CardDict[cardData.group_id].Add(cardData);
      // A repeated index overwrites the earlier entry in this map, while both records stay in
      // their group lists.
      CardDictByIndex[cardData.index] = cardData;
    }
  }

  public static CardData getCard(int a_index)
  {
    // Throws KeyNotFoundException for an unknown index, and NullReferenceException if Init has not
    // run.
    return CardDictByIndex[a_index];
  }
}
