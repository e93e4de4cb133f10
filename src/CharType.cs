/// <summary>
/// Lists four character variants, with Red first at value zero.
/// </summary>
public enum CharType
{
    Red,
    Yellow,
    Pizzi,
    Rainbow
}
