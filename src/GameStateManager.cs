/*
 * Runs the life of a play session through one shared instance: it slides the scene from its menu
 * pose into play, pauses and resumes by switching time scale and the other managers, and ends a
 * run with a glitch ramp into the game-over screen. StartGame and Resurrect both lead into
 * InitializeGame, which resets the other singletons, swaps UI panels and starts the Animations
 * coroutine. That coroutine sets toRestart, so every later start takes the glitch path instead of
 * the scene slide. Death chooses between the extra-life panel, a rewarded-video offer and
 * GameOver. Analytics events are sent only while InternetConnection is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Kino;
using UnityEngine.Analytics;
using MK.Glow;

public class GameStateManager : MonoBehaviour
{

    public bool invincible;

    public AudioClip deathMusic;

    public AudioClip playClip;
    public AudioClip menuClip;

    public bool InternetConnection;


    #region Attributes

    /// <summary>
    /// Set in Awake; other scripts reach the manager through this field.
    /// </summary>
    public static GameStateManager instance = null;

    public Text AnimationText;

    public GameObject ScoresObject;
    public GameObject PauseMenuObject;
    public GameObject PauseBtnObject;
    public GameObject GameOverObject;
    public GameObject SceneObject;
    public GameObject CashObject;
    public Text GameOverScoreText;

    /// <summary>
    /// True only for a start made while the "firstTimer" PlayerPrefs key was missing; it makes
    /// Animations start the tutorial.
    /// </summary>
    private bool firstTimer;
    public GameObject SocialObject;



    /// <summary>
    /// Play pose is read in Start from where the scene object sits when the game launches.
    /// </summary>
    private Vector3 playStatePosition;
    private Vector3 playStateScale;

    private Vector3 menuStatePosition;
    private Vector3 menuStateScale;


    public Camera cam;

    /// <summary>
    /// Progress of the game-over glitch ramp; it is put back to 0 after each ramp so the next one
    /// starts from zero.
    /// </summary>
    private float lerp;
    private float LerpDuration = 2f;

    public GameObject MainMenu;
    public GameObject Game;

    public AnimationCurve animCurve;

    public GameObject WatchVideoPanel;

    private float currentPercentage;

    /// <summary>
    /// False until the first start animation ends; after that every start counts as a retry and
    /// fades glitches instead of sliding the scene.
    /// </summary>
    private bool toRestart;

    /// <summary>
    /// Seconds the game-over ramp takes for lerp to go from 0 to 1.
    /// </summary>
    private float duration = 0.3f;

    private DigitalGlitch digitalGlitch;

    public MKGlowFree MkGlow { get; set; }
    public AnalogGlitch analogGlitch { get; set; }


    private int retryCount;

    public static  bool DEV_MODE = false;
    #endregion

    public bool ExtraLifeAvaialable;
    public GameObject ExtraLifePanel;

    /// <summary>
    /// Set by the Trigger methods and handled in Update, so the work runs in the next frame's
    /// update.
    /// </summary>
    private bool GameOverTrigger;
    private bool extraLifeTrigger;

    private void Awake()
    {
        // A second manager destroys its own game object and leaves the first as instance.
        if(instance == null)
        {
            instance = this;
        }else if(instance != this)
        {
            Destroy(gameObject);
        }

        // The camera must carry these effect components; the glitch code reads them with no null
        // checks.
        MkGlow = cam.GetComponent<MKGlowFree>();
        digitalGlitch = cam.GetComponent<DigitalGlitch>();
        analogGlitch = cam.GetComponent<AnalogGlitch>();
    }

    void Start()
    {
        // Any reachable network, carrier or local area, counts as connected.
        InternetConnection = Application.internetReachability == NetworkReachability.NotReachable ? false : true;
        
        GameOverTrigger = false;
        extraLifeTrigger = false;
        toRestart = false;
        retryCount = 0;

        playStatePosition = SceneObject.transform.position;
        playStateScale = SceneObject.transform.localScale;

        // Menu pose keeps x and z, puts y at the bottom edge of the camera view (world point of
        // the screen origin) minus 0.4, and stretches y scale to 1.9.
        menuStatePosition = SceneObject.transform.position;
        menuStatePosition.y = cam.ScreenToWorldPoint(new Vector3(0,0,0)).y;
        menuStatePosition.y = menuStatePosition.y - 0.4f;
        menuStateScale = SceneObject.transform.localScale;
        menuStateScale.y = 1.9f;


        SceneObject.transform.position = menuStatePosition;
        SceneObject.transform.localScale = menuStateScale;

        AudioController.instance.playMusic(menuClip);

        Debug.Log("GameStart initialized");
    }

    private void Update()
    {

        // Clearing the flag after the call makes each trigger run once.
        if (GameOverTrigger)
        {
            GameOver();
            GameOverTrigger = false;
        }

        if (extraLifeTrigger)
        {
            OpenExtraLifePanel();
            extraLifeTrigger = false;
        }

    }

    public void StartGame()
    {
        
        // Only fresh starts reset the score; Resurrect skips this, so the score carries on.
        ScoreCounter.instance.ResetScore();
        InitializeGame();

        ResetExtraLife();
    }

    /// <summary>
    /// Continues the current run: unpauses, keeps the score, logs a skip with it and spends the
    /// extra life.
    /// </summary>
    public void Resurrect()
    {
        PlayPause(true);
        if(InternetConnection)
            AnalyticsEvent.LevelSkip(ScoreCounter.instance.score);
        InitializeGame();
        ExtraLifeAvaialable = false;
    }

    private void InitializeGame()
    {
        // The key's presence alone marks a returning player; its stored value is never read.
        if (PlayerPrefs.HasKey("firstTimer"))
        {
            firstTimer = false;
        }
        else
        {
            Debug.Log("Player is a first timer");
            PlayerPrefs.SetInt("firstTimer", 1);
            firstTimer = true;
            if (InternetConnection)
                AnalyticsEvent.FirstInteraction();
        }


        // Reachability is checked again on each start, since the network can change after Start.
        InternetConnection = Application.internetReachability == NetworkReachability.NotReachable ? false : true;


        Debug.Log("Starting game");


        AdManager.instance.HideBanner();

        AudioController.instance.playMusic(playClip);

        // Retry starts the effects at full strength so that Animations can fade them down to zero.
        if (toRestart)
        {
            retryCount++;

            if (InternetConnection)
                AnalyticsEvent.LevelStart("Retry", retryCount);

            digitalGlitch.intensity = 1;
            analogGlitch.verticalJump = 1;
            analogGlitch.colorDrift = 1;
        }
        else
        {
            if (InternetConnection)
                AnalyticsEvent.GameStart();
        }


        SuperJump.instance.Reset();
        SuperJump.instance.Pause(false);

        AnimationText.GetComponent<Animator>().SetBool("CashOut", false);

        SocialObject.SetActive(false);
        PauseBtnObject.SetActive(true);
        ScoresObject.SetActive(true);
        CashObject.SetActive(false);


        MainMenu.SetActive(false);
        Game.SetActive(true);
        GameOverObject.SetActive(false);
        SceneManager.instance.ResetScene();

        Spawner.instance.ResetEnemies();

        AudioController.instance.UpdateButtonObjects();
        
        StartCoroutine("Animations");


    }

    /// <summary>
    /// Runs the start transition. elapsed grows by twice deltaTime per frame, so with LerpDuration
    /// 2 it lasts about one real second. At elapsed 1, currentPercentage is 0.5: on a retry the
    /// glitches sit at 0.5, and on a first start the scene sits at animCurve(0.5) between the two
    /// poses.
    /// </summary>
    IEnumerator Animations()
    {
        
        //  Lerp Scene      
        float elapsed = 0f;
        while (elapsed < LerpDuration)
        {
                         

            currentPercentage = elapsed / LerpDuration;

            if(toRestart)
            {
                analogGlitch.verticalJump = 1-currentPercentage;
                analogGlitch.colorDrift = 1-currentPercentage;
                digitalGlitch.intensity = 1 - currentPercentage;

                SceneObject.transform.position = playStatePosition;
                SceneObject.transform.localScale = playStateScale;
            }
            else
            {
                float t = animCurve.Evaluate(currentPercentage);

                SceneObject.transform.position = Vector3.Lerp(menuStatePosition, playStatePosition, t);
                SceneObject.transform.localScale = Vector3.Lerp(menuStateScale, playStateScale, t);
            }
            
            yield return null;
            elapsed += Time.deltaTime * 2f;
        }

        // The loop stops before currentPercentage reaches 1, so the effects are set to zero here.
        digitalGlitch.intensity = 0;
        analogGlitch.verticalJump = 0;
        analogGlitch.colorDrift = 0;

        toRestart = true;

        if (firstTimer)
            Tutorial.instance.Initialize();

        Debug.Log("Game started");

    }

    /// <summary>
    /// If the pause menu is open this resumes and hides it; otherwise it pauses and shows it.
    /// </summary>
    public void OnPlayPause()
    {
        PlayPause(PauseMenuObject.activeSelf);
        PauseMenuObject.SetActive(!PauseMenuObject.activeSelf);
    }

    /// <summary>
    /// Time scale 0 stops deltaTime-driven motion; 1 restores normal speed.
    /// </summary>
    public void PlayPause(bool toPlay)
    {
        SceneManager.instance.PausePlayersAndGround(!toPlay);
        PauseBtnObject.SetActive(toPlay);
        SuperJump.instance.Pause(!toPlay);
        if (toPlay)
            Time.timeScale = 1;
        else
            Time.timeScale = 0;
    }

    public void TriggerGameOver()
    {
        GameOverTrigger = true;
    }

    public void TriggerExtraLifePanel()
    {
        extraLifeTrigger = true;
    }


    public void Death()
    {

        // Order of choice: unused extra life first, then a rewarded-video offer if the ad manager
        // allows one, else game over.
        if(ExtraLifeAvaialable)
        {
            OpenExtraLifePanel();
        }else if(AdManager.instance.IsTimeToShowRewarded(false))
        {
            PlayPause(false);
            WatchVideoPanel.SetActive(true);
        }
        else
        {
            GameOver();
        }

    }

    public void GameOver()
    {
        // While invincible is set, a death ends nothing.
        if (!invincible)

        {

            if (InternetConnection)

                AnalyticsEvent.GameOver(ScoreCounter.instance.score);

            StartCoroutine(GameOverCoRoutine());

        }

    }

    public void OpenExtraLifePanel()
    {
        // The flag is cleared on opening, so the panel appears at most once per life.
        if(ExtraLifeAvaialable)
        {
            PlayPause(false);
            ExtraLifePanel.SetActive(true);
            ExtraLifeAvaialable = false;
        }
    }

    /// <summary>
    /// Game-over sequence. Play is first resumed so deltaTime is not zero during the ramp. With
    /// duration 0.3, lerp reaches 1 after about 0.3 seconds, where SmoothStep gives 0.8; the loop
    /// ends once intensity passes 0.78, just before that.
    /// </summary>
    IEnumerator GameOverCoRoutine()
    {
        PlayPause(true);

        SuperJump.instance.Pause(false);

        InternetConnection = Application.internetReachability == NetworkReachability.NotReachable ? false : true;


        SuperJump.instance.Pause(true);

        SuperJump.instance.Reset();

        Spawner.instance.PauseSpawnerAndEnemies(true);

        SceneManager.instance.PausePlayersAndGround(true);

        SceneManager.instance.KillPlayers();

        


        while (digitalGlitch.intensity < 0.78f)

        {

            lerp += Time.deltaTime / duration;
            digitalGlitch.intensity = Mathf.SmoothStep(0.0f, 0.8f, lerp);
            analogGlitch.colorDrift = Mathf.SmoothStep(0.0f, 0.8f, lerp);

                        
            yield return null;
        }

        digitalGlitch.intensity = 0;
        analogGlitch.colorDrift = 0;

        lerp = 0;

        
        CashObject.SetActive(true);
        PauseBtnObject.SetActive(false);
        // Cash is score times the selected character's cashModifier, e.g. score 40 with modifier 3
        // shows + ¤120.
        GameOverScoreText.text = "Score: " + ScoreCounter.instance.score + "\n + ¤"+(ScoreCounter.instance.score * CharSelection.instance.selected.cashModifier);
        SocialObject.SetActive(true);
        ScoresObject.SetActive(false);
        GameOverObject.SetActive(true);

        AdManager.instance.UpdateFreeCashButtonText();

        AudioController.instance.playMusic(deathMusic);

        AdManager.instance.DisplayBanner();

        AdManager.instance.ShowInterstitial();
        
        TriggerScoreAnimation(ScoreCounter.instance.score);
    }

    /// <summary>
    /// Shows the cash gain and plays the "CashOut" animation, which InitializeGame turns off on the
    /// next start.
    /// </summary>
    public void TriggerScoreAnimation(int score)
    {
        int cash = ScoreCounter.instance.score * CharSelection.instance.selected.cashModifier;
        AnimationText.text = "¤"+ cash;
        AnimationText.GetComponent<Animator>().SetBool("CashOut", true);
    }

    void ResetExtraLife()
    {
        // Each fresh start gives back an extra life only if the selected character has one.
        ExtraLifeAvaialable = CharSelection.instance.selected.extraLife;
    }

    public void OpenReview()
    {
        Application.OpenURL("market://details?id=com.MelroVan.DoubleJumper");
    }

    public void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }


}
