/*
 * Counts consecutive land_0, land_1 and later translation keys, stopping at the first missing
 * index.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SetCounter {
  public static int getSetCount() {
    int noOfLands = 0;
    while (Translations.HasTranslationFor("land_" + noOfLands)) {
      noOfLands += 1;
    }
    return noOfLands;
  }
}
