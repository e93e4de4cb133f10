using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the stored high score on the menu.
/// </summary>
public class MenuScoreUpdate : MonoBehaviour
{

    public Text highScoreText;
    // Start is called before the first frame update
    void Start()
    {
        // Shows 0 when no high score has been saved.
        highScoreText.text = "High Score: " + PlayerPrefs.GetInt("HighScore", 0);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Overwrites the stored high score with 0 and refreshes the label.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.SetInt("HighScore", 0);
        highScoreText.text = "High Score: " + PlayerPrefs.GetInt("HighScore", 0);
    }
}
