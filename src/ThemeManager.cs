/*
 * Singleton that owns the theme list and tracks which theme is selected and which are purchased.
 * It stores this in PlayerPrefs and applies the selected theme's sprites, tint and animator
 * controllers to shared prefabs and scene renderers. Awake either sets defaults on the first run
 * or loads the saved state, then builds one shop entry per theme from UiPrefab. UpdateInstantiated
 * sets each entry's button to Selected, Select or a price, and runs again after each selection,
 * purchase or cash change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ThemeManager : MonoBehaviour
{
    public static ThemeManager instance;

    public List<Theme> themes;

    public Theme SelectedTheme { get; set; }

    public GameObject GroundPrefab;

    public GameObject WalkerPrefab;
    public SpriteRenderer SpinnerPrefab;
    public GameObject FlyerPrefab;
    public SpriteRenderer LowerTree1Prefab;
    public SpriteRenderer LowerTree2Prefab;

    public SpriteRenderer UpperBackground;
    public SpriteRenderer LowerBackground;

    //used for instantiating UI elements with different textures
    public GameObject UiPrefab;
    public GameObject UiParent;

    /// <summary>
    /// Maps each shop UI entry to its theme type; only InitializeThemes adds to it, so a second
    /// call would add a second set of entries.
    /// </summary>
    private Dictionary<GameObject, ThemeType> allInstantiated;

    public Text CustomizeThemeText;
    public Image CustomizeThemeImage;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // Must exist before ResetSelectedPurchased or LoadSelected reaches UpdateInstantiated; it
        // is still empty then, so that refresh changes nothing until InitializeThemes.
        allInstantiated = new Dictionary<GameObject, ThemeType>();

        // Only the presence of this key is checked; its value is never read.
        if (!PlayerPrefs.HasKey("ThemeSelectionFirstTimer"))
        {
            PlayerPrefs.SetInt("ThemeSelectionFirstTimer", 1);
            ResetSelectedPurchased();
        }
        else//restore previous session by loading from memory
        {
            LoadSelected();
            LoadPurchased();
        }

        InitializeThemes();
    }

    private void LoadSelected()
    {
        if (PlayerPrefs.HasKey("SelectedTheme"))
        {
            // Enum.Parse turns the stored name back into a ThemeType and throws if the name
            // matches no member.
            SelectTheme(FindThemeOfType((ThemeType)System.Enum.Parse(typeof(ThemeType), PlayerPrefs.GetString("SelectedTheme"))));
        }
        else
        {
            SelectTheme(themes[0]);
        }
    }

    private void LoadPurchased()
    {
        foreach (Theme th in themes)
        {
            // A theme with no saved key keeps whatever purchased value it already had.
            if (PlayerPrefs.HasKey(th.type.ToString()))
            {
                // Only a stored 1 counts as purchased; any other value clears it.
                if (PlayerPrefs.GetInt(th.type.ToString()) == 1)
                {
                    th.purchased = true;
                }
                else
                {
                    th.purchased = false;
                }
            }
            else
            {
                Debug.Log("Can't load purchased theme - no save data found");
            }
        }
    }

    void OnDisable()
    {
        Save();
    }

    private void Save()
    {
        SaveSelected();
        SavePurchased();
        PlayerPrefs.Save();
    }

    private void SaveSelected()
    {
        if (SelectedTheme == null && PlayerPrefs.HasKey("SelectedTheme"))
        {
            SelectTheme(FindThemeOfType((ThemeType)System.Enum.Parse(typeof(ThemeType), PlayerPrefs.GetString("SelectedTheme"))));
        }
        // Stores the enum name, which LoadSelected parses back.
        PlayerPrefs.SetString("SelectedTheme", SelectedTheme.type.ToString());
    }

    private void SavePurchased()
    {
        foreach (Theme th in themes)
        {
            if (th.purchased)
            {
                PlayerPrefs.SetInt(th.type.ToString(), 1);
            }
            else
            {
                PlayerPrefs.SetInt(th.type.ToString(), 0);
            }
        }
    }

    public void ResetSelectedPurchased()//reset after first session
    {
        foreach (Theme th in themes)
        {
            th.selected = false;
            th.purchased = false;
        }

        // The first theme is the default: after a reset it is the only one owned and it is
        // selected. This needs a non-empty list.
        themes[0].purchased = true;
        SelectTheme(themes[0]);
        UpdateInstantiated();
        Save();
    }

    private void SelectTheme(ThemeType type)//assumes correct for now
    {
        SelectTheme(FindThemeOfType(type));
    }

    private void SelectTheme(Theme toSelect)
    {
        if (SelectedTheme != null)
        {
            SelectedTheme.selected = false;
        }

        // Clears every other theme's flag, so only the chosen theme stays marked as selected.
        foreach (Theme th in themes)
        {
            if (th.type.CompareTo(toSelect.type) != 0)
            {
                th.selected = false;
            }
        }

        SelectedTheme = toSelect;

        SelectedTheme.selected = true;

        // These writes change the prefab assets, so objects instantiated from them afterward show
        // the theme; objects already in the scene keep their old sprites.
        foreach (SpriteRenderer sr in GroundPrefab.GetComponentsInChildren<SpriteRenderer>())//assign ground texture and sprite
        {
            sr.sprite = SelectedTheme.groundSprite;
        }

        UpperBackground.sprite = SelectedTheme.UpperBackground;
        LowerBackground.sprite = SelectedTheme.LowerBackground;
        LowerBackground.color = SelectedTheme.LowerBackgroundTint;
        LowerTree1Prefab.sprite = SelectedTheme.LowerTree1Sprite;
        LowerTree2Prefab.sprite = SelectedTheme.LowerTree2Sprite;

        SpinnerPrefab.sprite = SelectedTheme.SpinnerSprite;

        WalkerPrefab.GetComponent<SpriteRenderer>().sprite = SelectedTheme.WalkerSprite;
        FlyerPrefab.GetComponent<SpriteRenderer>().sprite = SelectedTheme.FlyerSprite;

        WalkerPrefab.GetComponent<Animator>().runtimeAnimatorController = SelectedTheme.walkerAnimController;
        FlyerPrefab.GetComponent<Animator>().runtimeAnimatorController = SelectedTheme.flyerAnimController;

        UpdateInstantiated();

        CustomizeThemeText.text = toSelect.type.ToString();
        CustomizeThemeImage.sprite = toSelect.Preview;

        // Sets the key only; the write to disk happens in Save.
        SaveSelected();
    }

    public void PurchaseTheme(Theme th)
    {
        // HasCash is true when the cost is at most the cash, so with 100 cash a theme costing 100
        // can be bought, leaving 0.
        if (ScoreCounter.instance.HasCash(th.cost))
        {
            th.purchased = true;
            ScoreCounter.instance.AddCash(-th.cost);
            UpdateInstantiated();
            SavePurchased();//no need for saving selected cuz something is always selected
        }
    }

    public void InitializeThemes()
    {
        foreach (Theme th in themes)
        {
            GameObject g = Instantiate(UiPrefab, UiParent.transform);
            g.GetComponentInChildren<Image>().sprite = th.Preview;


            allInstantiated.Add(g, th.type);

        }

        UpdateInstantiated();
    }

    public void UpdateInstantiated()
    {

        foreach (GameObject go in allInstantiated.Keys)
        {
            // Looked up by type, so if two themes share a type, both entries show the first one.
            Theme th = FindThemeOfType(allInstantiated[go]);
            Text name = go.GetComponentInChildren<Text>();
            Button button = go.GetComponentInChildren<Button>();
            Text buttonText = button.GetComponentInChildren<Text>();
            if (th.selected)//for selected - apply selected message to button and apply name
            {
                buttonText.text = "Selected";
                name.text = th.type.ToString();
                // The selected entry has no listener, so clicking it does nothing.
                button.onClick.RemoveAllListeners();
            }
            else if (th.purchased)
            {
                buttonText.text = "Select";
                name.text = th.type.ToString();
                button.onClick.RemoveAllListeners();
                // th is declared inside the loop, so each lambda captures its own theme.
                button.onClick.AddListener(() =>
                {

                    SelectTheme(th);

                });
            }
            else
            {
                buttonText.text = "¤" + th.cost;
                name.text = th.type.ToString();
                // Affordability is checked at refresh time; AddCash calls UpdateInstantiated, so
                // buttons follow cash changes.
                bool available = ScoreCounter.instance.HasCash(th.cost);
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {

                    PurchaseTheme(th);

                });

                button.interactable = available;
            }
        }
    }

    private Theme FindThemeOfType(ThemeType type)
    {
        foreach (Theme th in themes)
        {
            if (th.type.CompareTo(type) == 0)
            {
                return th;
            }
        }
        // Returns null when no theme has the type, and callers use the result without checking.
        Debug.Log("Error, can't find requested theme type");
        return null;
    }

}
