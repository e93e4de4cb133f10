/*
 * Unity component holding only public character data fields, with no methods of its own.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
    public CharType type;
    public int cost;
    public Sprite sprite;
    /// <summary>
    /// Both selection flags start false until some other code sets them.
    /// </summary>
    public bool selected = false;
    public bool purchased = false;
    public int cashModifier = 0;
    public bool extraLife = false;
    public float speedModifier = 0;
    public bool tripleJumpEnabled = false;
    public string description;
}
