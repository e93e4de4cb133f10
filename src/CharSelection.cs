/*
 * Keeps the roster of playable characters, which of them are owned and which one is active, stores
 * both in PlayerPrefs and shows them in a list of generated UI entries. Awake sets up the shared
 * instance. On first run it makes only the first character owned and selected; on later runs it
 * loads the saved choice and ownership. It then builds one UI entry per character.
 * UpdateInstantiated redraws every entry's label and button handler from the characters' flags,
 * and selecting or buying changes those flags, redraws the entries and saves. The customization
 * panel replaces the main menu or the game-over screen, and Back shows whichever of the two opened
 * it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharSelection : MonoBehaviour
{
    /// <summary>
    /// Shared instance assigned in Awake; other scripts read the current selection through it.
    /// </summary>
    public static CharSelection instance;
    public Character selected { get; set; }
    public List<Character> characters;
    public GameObject CustomizationGameObject;
    public GameObject mainMenuObject;
    public GameObject GameOverObject;
    public GameObject CharSelectPanel;
    public GameObject SocialObject;

    public GameObject UiPrefab, UiParent;

    public Text CustomizeCharText;
    public Image CustomizeCharImage;

    // for updating text
    Dictionary<GameObject, CharType> allInstantiated;
    /// <summary>
    /// Screen hidden by the last Open call; Back reactivates it, so Back needs OpenFromMainMenu or
    /// OpenFromGameOver to have run first.
    /// </summary>
    GameObject ToReturnTo;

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
        DontDestroyOnLoad(this);
        // Created before loading because ResetSelectedPurchased calls UpdateInstantiated, which
        // walks this map; it is still empty then, and InitializeCharacters fills it afterwards.
        allInstantiated = new Dictionary<GameObject, CharType>();
        // The key only marks that defaults were written once; its value is never read.
        if (!PlayerPrefs.HasKey("CharSelectionFirstTimer"))
        {
            PlayerPrefs.SetInt("CharSelectionFirstTimer", 1);
            ResetSelectedPurchased();
        }
        else // load it all
        {
            LoadSelected();
            LoadPurchased();
        }

        InitializeCharacters();
    }

    private void OnDisable()
    {
        // Ownership is written whenever this object is disabled; PlayerPrefs.Save is not called
        // here.
        SavePurchased();
    }

    private void Update()
    {
        // Escape acts only while the customization panel is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (CustomizationGameObject.activeSelf) Back();
        }
    }

    // this is a hackish way.  game manager should handle this? or some other scene manager who knows what scene we're in
    public void Back()
    {
        SocialObject.SetActive(true);
        CustomizationGameObject.SetActive(false);
        ToReturnTo.SetActive(true);
    }

    public void OpenFromMainMenu()
    {
        ToReturnTo = mainMenuObject;
        mainMenuObject.SetActive(false);
        SocialObject.SetActive(false);
        CustomizationGameObject.SetActive(true);
    }

    public void OpenFromGameOver()
    {
        ToReturnTo = GameOverObject;
        SocialObject.SetActive(false);
        GameOverObject.SetActive(false);
        CustomizationGameObject.SetActive(true);
    }

    public void ResetSelectedPurchased()
    {
        foreach (Character ch in characters)
        {
            ch.selected = false;
            ch.purchased = false;
        }
        // Index 0 is the character owned by default, so the list must hold at least one entry.
        characters[0].purchased = true;
        SelectCharacter(characters[0]);
        UpdateInstantiated();
        Save();
    }

    void Save()
    {
        SaveSelected();
        SavePurchased();
        PlayerPrefs.Save();
    }
    void LoadSelected()
    {
        if (PlayerPrefs.HasKey("SelectedChar"))
        {
            // The stored string is the enum name written by SaveSelected, parsed back to CharType;
            // Enum.Parse throws on a name that CharType lacks.
            SelectCharacter(FindCharOfType((CharType)Enum.Parse(typeof(CharType), PlayerPrefs.GetString("SelectedChar"))));
        }
        else // yeah, don't need this but let me leave it just in case we mess up
        {
            SelectCharacter(characters[0]);
        }
        selected.selected = true;
    }
    void SaveSelected()
    {
        // When nothing is selected yet, the saved type is reused so the value written back is
        // unchanged.
        if (selected == null && PlayerPrefs.HasKey("SelectedChar"))
        {
            selected = FindCharOfType((CharType)Enum.Parse(typeof(CharType), PlayerPrefs.GetString("SelectedChar")));
        }
        PlayerPrefs.SetString("SelectedChar", selected.type.ToString());
    }
    void SavePurchased()
    {
        // One int key per CharType name, 1 for owned and 0 otherwise; every enum value needs a
        // matching character, because FindCharOfType returns null when none matches.
        foreach (CharType type in Enum.GetValues(typeof(CharType)))
        {
            if (FindCharOfType(type).purchased == true)
            {
                PlayerPrefs.SetInt(type.ToString(), 1);
            }
            else
            {
                PlayerPrefs.SetInt(type.ToString(), 0);
            }
        }
    }

    void LoadPurchased()
    {
        foreach (CharType type in Enum.GetValues(typeof(CharType)))
        {
            // GetInt returns 0 for a missing key, so unsaved types stay unowned; this loop only
            // sets flags to true and never clears them.
            if (PlayerPrefs.GetInt(type.ToString()) == 1)
            {
                if (FindCharOfType(type) != null)
                {
                    FindCharOfType(type).purchased = true;
                }
                else
                {
                    Debug.Log("Can't load purchased character - type not found");
                }
            }
        }
    }

    public void InitializeCharacters()
    {
        foreach (Character ch in characters)
        {
            // One clone per character under UiParent; the map keeps its type so UpdateInstantiated
            // can look up the Character later.
            GameObject clone = Instantiate(UiPrefab, UiParent.transform);
            clone.GetComponentInChildren<Image>().sprite = ch.sprite;
            allInstantiated.Add(clone, ch.type);
        }
        UpdateInstantiated();
    }

    // called when select, purchase, or load is called.
    public void UpdateInstantiated()
    {
        // Each entry takes one of three states: selected shows "Selected" with no click handler,
        // owned shows "Select" wired to SelectCharacter, and unowned shows the cost and buys on
        // click. Listeners are cleared each time so repeated refreshes don't stack handlers.
        foreach (GameObject ob in allInstantiated.Keys)
        {
            Character ch = FindCharOfType(allInstantiated[ob]);
            Text desc = ob.GetComponentInChildren<Text>();
            Button but = ob.GetComponentInChildren<Button>();
            Text butText = but.GetComponentInChildren<Text>();
            if (ch.selected)
            {
                butText.text = "Selected";
                desc.text = "<b>" + ch.type.ToString() + "</b>" + "\n" + "<i>" + ch.description + "</i>";
                but.onClick.RemoveAllListeners();
            }
            else if (ch.purchased)
            {
                butText.text = "Select";
                desc.text = "<b>" + ch.type.ToString() + "</b>" + "\n" + "<i>" + ch.description + "</i>";
                but.onClick.RemoveAllListeners();
                but.onClick.AddListener(delegate () { SelectCharacter(ch); });
            }
            else
            {
                butText.text = "¤" + ch.cost;
                desc.text = "<b>" + ch.type.ToString() + "</b>" + "\n" + "<i>" + ch.description + "</i>";
                // Example: a cost of 50 with 30 cash makes the buy button non-interactable until
                // cash reaches 50.
                bool canPurchase = ScoreCounter.instance.HasCash(ch.cost);
                but.onClick.RemoveAllListeners();
                but.onClick.AddListener(delegate () { PurchaseCharacter(ch); });
                but.interactable = canPurchase;
            }
        }
    }

    public void SelectCharacter(Character ch)
    {
        // Clears the flag on the previous choice so it stops showing as selected.
        if (selected != null)
        {
            selected.selected = false;
        }
        foreach (Character other in characters)
        {
            // can't find alternative to changing all of them so I'm just going to check if its the same type
            if (other.type.CompareTo(ch.type) != 0)
            {
                ch.selected = false;
            }
        }
        // Sets the flags first, then redraws the entries, updates the customization preview,
        // passes the character's game object to ChangePlayers and stores the choice.
        selected = ch;
        selected.selected = true;
        UpdateInstantiated();
        CustomizeCharText.text = ch.type.ToString();
        CustomizeCharImage.sprite = ch.sprite;

        SceneManager.instance.ChangePlayers(ch.gameObject);
        // Only the selection is written here; PlayerPrefs.Save is not called.
        SaveSelected();
    }

    public void PurchaseCharacter(Character ch)
    {
        // With too little cash nothing happens; otherwise the cost is subtracted by adding its
        // negative, e.g. cost 50 removes 50.
        if (ScoreCounter.instance.HasCash(ch.cost))
        {
            ch.purchased = true;
            ScoreCounter.instance.AddCash(-ch.cost);
            UpdateInstantiated();
            SavePurchased();
        }
    }

    /// <summary>
    /// Linear search that returns the first character of the given type, or null if none matches.
    /// </summary>
    Character FindCharOfType(CharType type)
    {
        foreach (Character curr in characters)
        {
            if (curr.type == type)
            {
                return curr;
            }
        }
        return null;
    }
}
