/*
 * Reads build settings from the "config" XML streaming asset in a static constructor, which runs
 * on first access to any member. Generic values come from fixed paths under data. The release
 * platform is then chosen, and feature switches are read from that platform's node, falling back
 * to a generic node. Derived properties map the core game folder to the game kind and a name
 * suffix.
 */
using System;
using UnityEngine;
public static class ReleaseConfig
{
	public static bool IsGooglePlay;
	public static bool IsAmazon;
	public static bool IsIos;
	public static string AppIdentifier;
	public static string ReleaseName;
	public static string CoreGameFolder;
	public static bool UseCreatureGame;
	public static int SecondsBetweenInterstitialAds = 3 * 60;
	public static int NoInterstitialsFirstPlays = 6;

	public static bool UseInfluenceMedia;
	public static bool UseAdJoe;
	public static string AdJoeKey;

	private static string platformNode;

	static ReleaseConfig()
	{

		// The file is loaded synchronously, so the first access blocks until it is read.
		string xmlData = StreamingAssetLoader.Inst().LoadXML_Sync("config", false, true);
		XMLParser parser = new XMLParser();
		XMLNode rootNode = parser.Parse(xmlData);

		//get generic settings
		AppIdentifier = (string)rootNode.GetNode("data>0>GooglePlayID>0")["_text"];
		ReleaseName = (string)rootNode.GetNode("data>0>ProductName>0")["_text"];
		CoreGameFolder = (string)rootNode.GetNode("data>0>CoreGameFolder>0")["_text"];
		// These values overwrite the field initializers, which run before this body. The text must
		// be an integer, or Int32.Parse throws.
		SecondsBetweenInterstitialAds = Int32.Parse((string)rootNode.GetNode("data>0>SecondsBetweenInterstitialAds>0")["_text"]);
		NoInterstitialsFirstPlays = Int32.Parse((string)rootNode.GetNode("data>0>NoInterstitialsFirstPlays>0")["_text"]);

		//	identify release type:
		if (AppIdentifier.EndsWith(".amazon"))
		{
			IsAmazon = true;
			platformNode = "amazon";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			IsIos = true;
			platformNode = "ios";
		}
		else
		{
			IsGooglePlay = true;
			platformNode = "googleplay";
		}
		UseInfluenceMedia = getPlatformDependendValue("influencemedia", rootNode).ToLower() == "true";
		UseCreatureGame = getPlatformDependendValue("creaturegame", rootNode).ToLower() == "true";
		AdJoeKey = getPlatformDependendValue("adjoe", rootNode);
		// Any non-empty adjoe value turns the feature on.
		UseAdJoe = AdJoeKey.ToLower() != string.Empty;
	}
	public static bool IsWordSearch
	{
		get
        {
			if (CoreGameFolder == "_wordsearchgame")
				return true;
			return false;
        }
	}
	public static bool IsHiddenObject
	{
		get
        {
			if (CoreGameFolder == "_hiddenobjectgame")
				return true;
			return false;
        }
	}
	public static string ReleaseSuffix
	{
		get => getReleaseSuffix();
	}
	private static string getReleaseSuffix()
    {
		switch(CoreGameFolder)
        {
			case "_wordsearchgame":
				return "_ws";
			default:
				return string.Empty;
        }
    }

	/// <summary>
	/// Looks under data&gt;platform&gt;value first, then data&gt;generic&gt;value, and returns an
	/// empty string when neither exists, so callers comparing to "true" get false.
	/// </summary>
	private static string getPlatformDependendValue(string a_value, XMLNode a_node)
	{
		string txt = string.Empty;
		XMLNode valueNode = a_node.GetNode("data>0>" + platformNode + ">0>" + a_value + ">0");
		if (valueNode == null)
		{
			valueNode = a_node.GetNode("data>0>generic>0>" + a_value + ">0");
		}
		if (valueNode != null)
		{
			txt = (string)valueNode["_text"];
		}
		return txt;
	}
}
