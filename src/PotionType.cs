/// <summary>
/// Potion kinds energy, luck and coins, with unknown as value 3; energy is default 0.
/// </summary>
public enum PotionType
{
    energy,
    luck,
    coins,
    unknown
}
