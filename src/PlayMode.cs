/// <summary>
/// Two play modes: normal is the default value 0, and mirror is 1.
/// </summary>
public enum PlayMode
{
	normal,
	mirror
}
