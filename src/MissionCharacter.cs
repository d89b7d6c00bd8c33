/*
 * Holds one character entry's name, sprite file, effect string and load flag. Clone copies all
 * four, and ToString joins name, file and effect with '|' for the controller's change check; the
 * load flag is left out of it.
 */
using UnityEngine;

public class MissionCharacter
{
    public string Name;
    public string File;
    public string Effect;
    public bool LoadFromStreamingAssets;

    public MissionCharacter() { }
    public MissionCharacter(string a_name, string a_file, string a_effect, bool a_loadFromStreamingAssets)
    {
        Name = a_name;
        File = a_file;
        Effect = a_effect;
        LoadFromStreamingAssets = a_loadFromStreamingAssets;
    }

    public MissionCharacter Clone()
    {
        return new MissionCharacter(Name, File, Effect, LoadFromStreamingAssets);
    }

    public override string ToString()
    {
        return Name + "|" + File + "|" + Effect;
    } 
}
