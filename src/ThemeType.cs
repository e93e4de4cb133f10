/// <summary>
/// Names the two themes that a Theme entry's type field can hold.
/// </summary>
public enum ThemeType
{
    Underworld,
    Wonderland
}
