/*
 * Keeps a static dictionary of translation strings loaded from a Resources XML asset and then, if
 * present, from an XML file in persistent data whose entries replace same-ID ones. translate looks
 * up an ID, picks a variant when the text holds several separated by |, decodes a few escapes and
 * fills $0, $1 placeholders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Translations
{
	private static Dictionary<string,string> _translations;
	private static List<string> _variantsUsed;

	public static void InitTranslations(bool a_force = false)
	{
		// Without a_force a second call does nothing, so the dictionary is loaded once.
		if(_translations!=null && !a_force)
		{
			return;
		}
		Debug.Log("Init Translations");
		_translations = new Dictionary<string,string>();
		_variantsUsed = new List<string>();
		importXML(Resources.Load<TextAsset>("Translations").text);
		importSetTranslations();
		Resources.UnloadUnusedAssets();
	
	}
	
	public static void importSetTranslations()
	{
		if (_translations == null) 
		{
			InitTranslations();	
		}
		
		// a_mightNotExist is true, so a missing file gives String.Empty silently and only the
		// built-in texts stay.
		string translationData = StreamingAssetLoader.Inst().LoadXML_Sync("Translations", true);
		if(translationData != String.Empty) { 
			importXML(translationData); 
		}
	}

	private static void importXML(string a_xml)
	{
		XMLParser parser = new XMLParser();
		XMLNode file = parser.Parse(a_xml);
		XMLNodeList list = file.GetNodeList("data>0>t");
		for (int i = 0, len = list.Count; i < len; i++)
		{
			// Assigning by key lets a later import replace earlier text for the same ID.
			_translations[file.GetValue("data>0>t>" + i + ">@id")] = file.GetValue("data>0>t>" + i + ">@text");
		}
		
	}
	
	public static string translate(string a_id, string[] a_substitutes = null, bool returnEmptyIfNotAvailable = false)
	{
		if(_translations == null)
		{
			InitTranslations();	
		}
		string translated;
		if(!_translations.TryGetValue(a_id, out translated))
		{
			if(returnEmptyIfNotAvailable)
			{
				translated = string.Empty;
			}else
			{
				// A missing ID shows the ID itself unless the caller asks for an empty string.
				translated = a_id;
			}
		}
		
		if(translated.Contains("|"))
		{
			string[] variants = translated.Split('|');
			bool usedBefore = _variantsUsed.Contains(a_id);
			
			// The first use of an ID gives the first variant; later uses pick at random, repeating
			// until the pick differs from the previous one.
			if(!usedBefore)
			{
				translated = variants[0];
			}else
			{
				do
				{
					translated = variants[UnityEngine.Random.Range(0,variants.Length)];
				}
				while (translated == lastUsedVariant[a_id]);
			}
			
			_variantsUsed.Add(a_id);
			lastUsedVariant[a_id] = translated;
		}
		
		// Order matters here. &amp; is decoded last, so "&amp;apos;" ends as "&apos;" and not as
		// an apostrophe.
		translated = translated.Replace("\\n", "\n");
		translated = translated.Replace("&apos;", "\'");
		translated = translated.Replace("&amp;", "&");
		
		//extended substitution
		if(a_substitutes != null)
		{
			int i = 0;
			foreach(string s in a_substitutes)
			{
				// For example, "Won $0 coins" with {"50"} gives "Won 50 coins".
				translated = translated.Replace("$"+i, s);
				++i;
			}
			
		}
		
		
		return translated;
	}
	
	static Dictionary<string, string> lastUsedVariant = new Dictionary<string, string>();


	internal static bool hasVariations(string a_translationID)
	{
		return _translations.ContainsKey(a_translationID + "_1");
	}
	
	internal static bool HasTranslationFor(string a_translationID)
	{
		if(_translations == null)
		{
			InitTranslations();
		}
		return _translations.ContainsKey(a_translationID);
	}
	
	internal static int variationCount(string a_translationID)
	{
		int id = 1;
		// With keys x_1 and x_2 present, the loop stops at 3 and returns 2.
		while (_translations.ContainsKey(a_translationID+"_"+id))
		{
			++id;
		}
		return id -1;
	}
	
	internal static string getTranslateVariation(string a_translationID, int a_index)
	{
		// Index 0 maps to the suffix _1, matching variationCount's numbering.
		++a_index;
		return translate(a_translationID + "_" + a_index);
	}
}
