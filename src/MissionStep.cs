/// <summary>
/// One step of a quest: who speaks, what they say, the item the step asks for and the reward or
/// character effect that comes with it.
/// </summary>
public class MissionStep
{
	public string character;
	public string text;
	public string item_id;
	public string reward;
	public string effect;
	public int index;
	public bool isEmpty;
}
