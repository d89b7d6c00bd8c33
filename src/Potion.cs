/*
 * Represents a timed potion with a string id, a type looked up from that id, and an expiration
 * moment. It round-trips through a compact "id|binaryDate" string: the constructor builds that
 * string once and CreateFromStorageString parses it back into a new Potion.
 */
using System;

public class Potion
{
	public string id;
	public DateTime expirationDate;
	public const char SEPARATOR = '|';
	public PotionType type;
	private string _storageString = string.Empty;

	/// <summary>
	/// Expiration is set from the local clock at construction; for example, a 30-minute duration
	/// created at 14:00 expires at 14:30.
	/// </summary>
	public Potion(string a_id, TimeSpan a_duration) : this(a_id, DateTime.Now + a_duration)
	{
	}

	public Potion(string a_id, DateTime a_expirationDate)
	{
		id = a_id;
		expirationDate = a_expirationDate;
		// The string reflects the values passed in here; assigning id or expirationDate afterwards
		// leaves it unchanged. The id must not contain the separator, or parsing will split it in
		// the wrong place.
		_storageString = id + SEPARATOR + expirationDate.ToBinary().ToString();
		type = GetPotionTypeFromID(id);
	}

	public static PotionType GetPotionTypeFromID(string a_id)
	{
		switch (a_id)
		{
			case "potion_energy":
				return PotionType.energy;
			case "potion_luck":
				return PotionType.luck;
			case "potion_coins":
				return PotionType.coins;
			default:
				return PotionType.unknown;
		}
	}

	public bool hasExpired()
	{
		// The test is strictly negative, so at the exact expiration tick the potion still counts
		// as live.
		return (expirationDate - DateTime.Now).Ticks < 0;
	}

	public string FormattedTimeRemaining
	{
		get
		{
			TimeSpan remaining = TimeRemaining;
			// Total hours are truncated rather than wrapped at 24, so 26 h 5 min 3 s shows as
			// "26:05:03".
			return string.Format("{0:00}:{1:00}:{2:00}", (int)remaining.TotalHours, remaining.Minutes, remaining.Seconds);
		}
	}

	public TimeSpan TimeRemaining
	{
		get
		{
			TimeSpan remaining = expirationDate - DateTime.Now;
			if (remaining.Ticks < 0)
			{
				remaining = TimeSpan.Zero;
			}
			return remaining;
		}
	}

	public string getStorageString()
	{
		return _storageString;
	}

	public static Potion CreateFromStorageString(string a_storageString)
	{
		string[] parts = a_storageString.Split(SEPARATOR);
		// ToBinary and FromBinary keep the DateTime kind, so a local time stored here reads back
		// as local.
		return new Potion(parts[0], DateTime.FromBinary(Convert.ToInt64(parts[1])));
	}
}
