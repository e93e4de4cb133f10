/*
 * Singleton charge meter for the super jump. While unpaused, Update fills chargingMeter as elapsed
 * time divided by ChargingTime and shows it on the slider. When the meter is full, it sets
 * Available, shows the text and turns on the camera animator's ToGlow flag. Reset empties the
 * meter and clears all three; ForceAvailable keeps the meter full until the next Reset.
 */
using UnityEngine;
using UnityEngine.UI;
using Kino;
using MK.Glow;

public class SuperJump : MonoBehaviour
{
    private float chargingMeter;
    private float timePassed;

    public Slider slider;
    public GameObject AvailableText;

    [HideInInspector]
    public bool Available = false;

    public float ChargingTime = 10;

    private MKGlowFree mkGlow;

    public Animator CamAnimator;

    public static SuperJump instance;

    private bool force;
    private bool paused;

    private void Awake()
    {
        if (instance == null)//for Singleton
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        paused = true;
        Reset();
        mkGlow = GameStateManager.instance.MkGlow;
    }

    // Update is called once per frame
    void Update()
    {
        if (force)
        {
            chargingMeter = 1;
        }
        else if(!paused)
        {
            timePassed += Time.deltaTime;
            // With ChargingTime 10, four seconds of unpaused play give 0.4.
            chargingMeter = timePassed / ChargingTime;                    
        }

        // This runs every frame once the meter is full, and Available stays true while the game is
        // paused.
        if(chargingMeter >= 1)
        {
            chargingMeter = 1;
            SuperJumpAvailable();
        }

        slider.value = chargingMeter;
    }

    public void Pause(bool toPause)
    {
        paused = toPause;
    }

    public void ForceAvailable()
    {
        force = true;
    }

    public void Reset()
    {
        force = false;

        Available = false;
        AvailableText.SetActive(false);
        chargingMeter = 0;
        timePassed = 0;
        CamAnimator.SetBool("ToGlow", false);
    }

    private void SuperJumpAvailable()
    {
        Available = true;
        AvailableText.SetActive(true);
        CamAnimator.SetBool("ToGlow", true);
    }
}
