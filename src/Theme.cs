/// <summary>
/// Holds one theme's cost, selection and purchase flags plus its sprites, tint color and animator
/// controllers; Serializable lets Unity save and edit it as a field of another object.
/// </summary>
[System.Serializable]
public class Theme
{
    /// <summary>
    /// Which ThemeType this entry's assets belong to.
    /// </summary>
    public ThemeType type;
    public int cost;
    public bool selected;
    public bool purchased;

    public UnityEngine.Sprite Preview;
    public bool GlowEffect;
    public UnityEngine.Sprite groundSprite;
    public UnityEngine.Sprite UpperBackground;
    public UnityEngine.Color LowerBackgroundTint;
    public UnityEngine.Sprite LowerBackground;
    public UnityEngine.Sprite LowerTree1Sprite;
    public UnityEngine.Sprite LowerTree2Sprite;
    public UnityEngine.Sprite SpinnerSprite;
    public UnityEngine.Sprite WalkerSprite;
    public UnityEngine.Sprite FlyerSprite;
    public UnityEngine.RuntimeAnimatorController walkerAnimController;
    public UnityEngine.RuntimeAnimatorController flyerAnimController;
}
