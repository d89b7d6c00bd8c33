/*
 * Loads the character list from an XML file into a static list and finds entries by name. Init
 * must run before getCharacter, which returns null when no name matches and the first match when
 * several do.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionCharactersConfig
{
    private static List<MissionCharacter> _characters;

    public static List<MissionCharacter> Characters
    {
        get
        {
            return _characters;
        }
        set
        {
            _characters = value;
        }
    }

    public static void Init()
    {
        _characters = new List<MissionCharacter>();
        string xmlString = StreamingAssetLoader.Inst().LoadXML_Sync("questcharacters/QuestCharacters", false);
        XMLParser parser = new XMLParser();
        XMLNode rootNode = parser.Parse(xmlString);
        // Each t element under the first data node yields one character from its id, file and
        // effect attributes; their load flag stays false.
        int numCharacters = rootNode.GetNodeList("data>0>t").Count;

        for (var i = 0; i < numCharacters; i++)
        {
            var mc = new MissionCharacter();
            mc.Name = rootNode.GetValue("data>0>t>"+i+">@id");
            mc.File = rootNode.GetValue("data>0>t>" + i + ">@file");
            mc.Effect = rootNode.GetValue("data>0>t>" + i + ">@effect");
            

            _characters.Add(mc);
        }

        // Appended after the XML entries with streaming-asset loading on, so an XML entry of the
        // same name is found first.
        _characters.Add(new MissionCharacter("Treasure Goblin", "Treasure Goblin", "", true));      
    }

    public static MissionCharacter getCharacter(string a_id)
    {
        return _characters.Find(x => x.Name == a_id);
    }
}
