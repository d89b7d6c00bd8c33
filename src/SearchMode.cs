/// <summary>
/// Three search modes (words, images, shadows); words is value 0 and the default.
/// </summary>
public enum SearchMode
{
    words,
    images,
    shadows
}
