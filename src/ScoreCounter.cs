using UnityEngine;
using UnityEngine.UI;

public class ScoreCounter: MonoBehaviour
{
    public static ScoreCounter instance;

    public int score;
    public int cash;

    public Text scoreText;
    public Text cashText;
    public Text HighScoreText;

    private void Awake()
    {
        if (instance == null)//for Singleton
        {
            //If I am the first instance, make me the Singleton
            instance = this;
        }
        else if (instance != this)
        {
            //If a Singleton already exists and you find
            //another reference in scene, destroy it
            Destroy(gameObject);
        }
        // Runs even on a duplicate that was just destroyed, as does the cash load below.
        DontDestroyOnLoad(this);

        cash = PlayerPrefs.GetInt("Cash",0);
        UpdateCashText();
    }

    public void ResetScore()
    {
        HighScoreText.text = PlayerPrefs.GetInt("HighScore", 0).ToString();
        score = 0;
        scoreText.text = score.ToString();
    }

    void OnDisable()
    {
        SaveCash();
    }

    public void SaveCash()
    {
        PlayerPrefs.SetInt("Cash", cash);
        PlayerPrefs.Save();
    }

    public void IncreaseScore()
    {
        score++;
        scoreText.text = score.ToString();         
        // The high score is written and flushed the moment it is beaten, so a run ending abruptly
        // keeps it.
        if(score > PlayerPrefs.GetInt("HighScore", 0))
        {
            PlayerPrefs.SetInt("HighScore", score);
            HighScoreText.text = score.ToString();
            PlayerPrefs.Save();
        }
    }

    public void AddCash()
    {
        // Cash earned is the run's score times the selected character's multiplier.
        AddCash(CharSelection.instance.selected.cashModifier * score);
    }

    public void AddCash(int amount)
    {
        // The amount is taken as it is, so a purchase passing -cost removes exactly its cost.
        cash += amount;
        UpdateCashText();
        // Shop buttons depend on the balance, so both shops are refreshed before saving.
        CharSelection.instance.UpdateInstantiated();
        ThemeManager.instance.UpdateInstantiated();
        SaveCash();
    }

    private void UpdateCashText()
    {

        cashText.text = "¤" + cash;
    }

    public bool HasCash(int amount)
    {
        return amount <= cash;
    }
}
