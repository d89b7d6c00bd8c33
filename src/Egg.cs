/*
 * Models a card egg for one card index: the card's group sets both how many element units hatching
 * costs and how long it takes, and hatch state is read from and written to Storage by index.
 * Callers check CanStartHatching, then StartHatching spends the elements and records the start
 * time; TimeSpanLeft and IsReadyHatching are derived from that time, HalveRemainingTime and
 * HatchNow move it back, and Open moves the card into the collection.
 */
using UnityEngine;
using System;

public class Egg
{
	const int AIR = 0;
	const int EARTH = 1;
	const int FIRE = 2;
	const int VOID = 3;
	const int WATER = 4;

	CardData _cardData;
	public TimeSpan HatchTime;
    private int _index;
    public bool IsHatching;
    public DateTime StartTime;
    private int [] _elements = new int[5];

    public Egg(int a_index)
    {
        _index = a_index;
        CardDatas.Init();
        // Seeds Unity's global random generator with the index before the extra elements are drawn
        // below, so the same index and the same calls in between give the same spread.
        UnityEngine.Random.InitState(a_index);
        _cardData = CardDatas.getCard(a_index);
		int numberOfElements = 0;
		// group_index 0 to 4 maps to 1 to 5 element units; any other value leaves 0, which gives
		// no cost and a zero hatch time.
		switch (_cardData.group_index)
        {
			case 0: numberOfElements = 1; break;
			case 1: numberOfElements = 2; break;
			case 2: numberOfElements = 3; break;
			case 3: numberOfElements = 4; break;
			case 4: numberOfElements = 5; break;
		}

		HatchTime = new TimeSpan(0, numberOfElements*30, 0);
		
		int cardMainTypeID = 0;
		// An unrecognised element string keeps index 0, so the main share goes to air.
		switch(_cardData.element)
        {
			case "air"	: cardMainTypeID = AIR; break;
			case "earth": cardMainTypeID = EARTH; break;
			case "fire"	: cardMainTypeID = FIRE; break;
			case "void"	: cardMainTypeID = VOID; break;
			case "water": cardMainTypeID = WATER; break;
		}

		// The main element gets about two thirds and the rest is spread at random over all five,
		// the main one included: 4 units give round(2.67) = 3 main plus 1 random; 2 units give 1
		// plus 1.
		_elements[cardMainTypeID] = Mathf.RoundToInt((float)numberOfElements / 1.5f);

		numberOfElements -= _elements[cardMainTypeID];
        for (; numberOfElements > 0; numberOfElements--)
            _elements[UnityEngine.Random.Range(0, 5)]++;

        IsHatching = Storage.IsHatching(a_index);
        StartTime = Storage.GetHatchStartTime(a_index);
    }

    public int Element_void_needed
	{
		get
		{
			return _elements[VOID];
		}
	}
	public int Element_air_needed
	{
		get
		{
			return _elements[AIR];
		}
	}
	public int Element_earth_needed
	{
		get
		{
			return _elements[EARTH];
		}
	}
	public int Element_water_needed
	{
		get
		{
			return _elements[WATER];
		}
	}
	public int Element_fire_needed
	{
		get
		{
			return _elements[FIRE];
		}
	}

	public string TimeLeft
	{
		get
		{
			TimeSpan time_left = TimeSpanLeft;

            if (time_left.TotalSeconds == 0)
                return null;

			return time_left.Hours.ToString("d2") + ":" + time_left.Minutes.ToString("d2") + ":" + time_left.Seconds.ToString("d2");
		}
	}

	public TimeSpan TimeSpanLeft
	{
	    get
	    {
	        if ( IsHatching )
	        {
                if (IsReadyHatching)
                {
                    return new TimeSpan(0);
                }
	            else
	            {
                    // Remaining time is the hatch duration minus the time elapsed since StartTime;
                    // this branch runs only while not ready, so the result is not negative.
                    long ticks_left = HatchTime.Ticks - (DateTime.Now - StartTime).Ticks;
                    return new TimeSpan(ticks_left);
                }
	        }
	        else
	        {
	            return HatchTime;
	        }
	    }
	}

    public void HalveRemainingTime()
    {
        // Moves the start back by half the remaining time: with 60 minutes total and 40 left,
        // StartTime shifts 20 minutes earlier and 20 remain.
        StartTime -= new TimeSpan(TimeSpanLeft.Ticks / 2);
        Storage.SetHatchStartTime(_index, StartTime);
    }

    internal void Open()
    {
        Storage.AddCard(Index);
        Storage.RemoveHatchCard(Index);
    }

    public bool IsReadyHatching
    {
        get { return DateTime.Now - StartTime > HatchTime; }
    }

    public bool CanStartHatching
    {
        get
        {
            bool can_hatch = true;

            if (IsHatching)          // it is hatching already 
                can_hatch = false;

            if (Storage.CountElement("element_air") < Element_air_needed)    // we don't have enough elements
                can_hatch = false;

            if (Storage.CountElement("element_earth") < Element_earth_needed)    // we don't have enough elements
                can_hatch = false;

            if (Storage.CountElement("element_fire") < Element_fire_needed)    // we don't have enough elements
                can_hatch = false;

            if (Storage.CountElement("element_void") < Element_void_needed)    // we don't have enough elements
                can_hatch = false;

            if (Storage.CountElement("element_water") < Element_water_needed)    // we don't have enough elements
                can_hatch = false;

            return can_hatch;
        }
    }

    public int Index
    {
        get { return _index;  }
    }

    /// <summary>
    /// Does not check CanStartHatching itself, so callers check it first.
    /// </summary>
    internal void StartHatching()
    {
        Storage.UseElement("element_air", Element_air_needed);
        Storage.UseElement("element_earth", Element_earth_needed);
        Storage.UseElement("element_fire", Element_fire_needed);
        Storage.UseElement("element_void", Element_void_needed);
        Storage.UseElement("element_water", Element_water_needed);
        StartTime = DateTime.Now;
        Storage.SetHatchStartTime(_index, StartTime);
        IsHatching = true;
    }

    internal void HatchNow()
    {
        // A start date far in the past makes the elapsed time exceed any HatchTime, so
        // IsReadyHatching becomes true; IsHatching is not changed.
        StartTime = new DateTime(1900, 1, 1);
        Storage.SetHatchStartTime(_index, StartTime);
    }
}
