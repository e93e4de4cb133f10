using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using Kino;
using MK.Glow;

/// <summary>
/// Drives one runner lane. The lower runner uses negative gravity and negated forces, so the same
/// jump code works for both lanes.
/// </summary>
public class PlayerMover : MonoBehaviour
{
    private float duration = 0.1f;                   // how fast should fade in/out animation be

    public AudioClip jumpClip;
    public AudioClip landingClip;

    private float JumpForce;
    private float DoubleJumpForce;
    private float ForceJumpForce;

    public bool isLowerPlayer;

    private Rigidbody2D rb2d;
    private Animator animator;
    private int jumpCount;
    private bool disabled;

    private AnalogGlitch analogGlitch;
    private bool toGlitch;
    private float lerp;

    private float SuperJumpHoldTime;
    private float HoldTime;

    private bool toHold;

    private Camera MainCam;

    private Quaternion DefaultParticleRotation = Quaternion.Euler(124, 90, 90);
    private Quaternion DownFacingParticleRotation = Quaternion.Euler(124, 0, 90);

    private float DoubleJumpGravity;

    private MKGlowFree mkGlow;
    private ParticleSystem particlesSystem;

    private SceneManager sceneManager;

    // Use this for initialization
    void Start()
    {
        sceneManager = SceneManager.instance;

        mkGlow = GameStateManager.instance.MkGlow;

        analogGlitch = GameStateManager.instance.analogGlitch;

        particlesSystem = Instantiate(sceneManager.ParticleSystemPrefab, transform).GetComponent<ParticleSystem>();
        SetParticleRotation(DefaultParticleRotation);

        particlesSystem.Stop();

        JumpForce = sceneManager.PlayerJumpForce;
        DoubleJumpForce = sceneManager.DoubleJumpForce;
        ForceJumpForce = sceneManager.ForceJumpForce;
        DoubleJumpGravity = sceneManager.DoubleJumpGravity;

        SuperJumpHoldTime = sceneManager.SuperJumpHoldTime;

        //find horizontal positon and set it
        Vector3 pos = Camera.main.WorldToScreenPoint(gameObject.transform.position);
        // Integer division puts the runner at one sixth of the screen width, e.g. 1080 px wide
        // gives x = 180 px. The depth from WorldToScreenPoint is kept, so the runner stays on its
        // plane.
        pos.x = Screen.width / 6;
        gameObject.transform.position = Camera.main.ScreenToWorldPoint(pos);
        
        //uses negative values for velocity because the lower player's rigidbody is facing down whereas the velocity and force for the upper player's is facing up

        if (isLowerPlayer)
        {
            // The forces are flipped once here. SetGravity later negates its argument for this
            // runner, so callers always pass the upper runner's value.
            GetComponent<Rigidbody2D>().gravityScale = -1;
            JumpForce = -JumpForce;
            DoubleJumpForce = -DoubleJumpForce;
            ForceJumpForce = -ForceJumpForce;
        }

        rb2d = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();

        animator.SetTrigger("Run");
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!disabled)
        {
            if (collision.gameObject.CompareTag("ground"))
            {
                animator = GetComponent<Animator>();
                // jumpCount > 0 means this contact ends a jump. The first touch of the ground
                // therefore plays no sound and no glitch.
                if (jumpCount > 0)
                {
                    toGlitch = true;
                    AudioController.instance.playSound(landingClip);
                }

                animator.ResetTrigger("Jump");
                animator.ResetTrigger("Fall");
                jumpCount = 0;
            }


            // Objects with these tags must carry an EnemyMover. Setting disabled first makes later
            // collisions and touches in this run do nothing.
            if (collision.gameObject.CompareTag("Enemy") || collision.gameObject.CompareTag("bee") || collision.gameObject.CompareTag("Walker"))//dying is here
            {
                if (!collision.gameObject.GetComponent<EnemyMover>().dead)
                {
                    disabled = true;
                    if (GameStateManager.instance.InternetConnection)
                    {
                        AnalyticsEvent.GameOver(ScoreCounter.instance.score, collision.gameObject.name);
                    }
                    AudioController.instance.playSound(sceneManager.deathClip);
                    GameStateManager.instance.Death();
                }
            }
        } 
    }

    void Update()
    {
        if (!disabled)
        {
            if (toGlitch)
            {
                // lerp runs from 0 to 1 in duration (0.1 s). SmoothStep passes 0.48 near lerp
                // 0.88, so the drift snaps back to 0 after about 0.09 s.
                lerp += Time.deltaTime / duration;
                analogGlitch.colorDrift = Mathf.SmoothStep(0, 0.5f, lerp);
                if (analogGlitch.colorDrift > 0.48f)
                {
                    toGlitch = false;
                    analogGlitch.colorDrift = 0;
                    lerp = 0;
                }

            }

            if(IsPlayerLanding())//if velocity is approaching 0 and is close to the ground then set gravity back to default and (interrupt jump state) go to idle state
            {
                // Only a super jump leaves gravity away from ±1. SetGravity(1) gives -1 for the
                // lower runner.
                if (rb2d.gravityScale != 1 && rb2d.gravityScale != -1)
                {
                    SetGravity(1);
                }

                animator.SetTrigger("Land");
            }
            else if(IsPlayerFaling())
            {
                animator.SetTrigger("Fall");
            }
          
            //Process Touch Input
            if (Input.touchCount > 0)
            {
                foreach(Touch t in Input.touches)
                {
                    // Touches over UI are ignored unless the tutorial is active. Each touch is
                    // checked on its own, so both lanes can jump in the same frame.
                    if (t.phase == TouchPhase.Began && (!EventSystem.current.IsPointerOverGameObject(t.fingerId) || Tutorial.instance.IsActive))
                    {
                        if (ThisPlayersSideSelectedTouch(t))
                        {
                            // A new touch on this half cancels any pending hold.
                            HoldTime = 0;
                            toHold = false;
                            int jumpType = GetJumpType();//3 - hold jump or double jump depending on availability, with hold jump having to be able to jump within SuperJump instance is able, 2 - double jump, 1 - first jump, 0 - no jump 
                            if (jumpType == 1)
                            {
                                Jump();
                            }
                            else if (jumpType == 2)
                            {
                                DoubleJump();
                            }
                            else if (jumpType == 3)
                            {
                                // The jump is deferred here. Holding for SuperJumpHoldTime gives a
                                // super jump. Releasing earlier gives a plain double jump, but
                                // only from jumpCount 1.
                                toHold = true;
                            }
                        }
                    }

                    if ((t.phase == TouchPhase.Stationary || t.phase == TouchPhase.Moved))//start counting if user holding down and is on a valid place on map OR jump is available,
                                                                                          //condition 1 - user is on a valid place on map and jump is still available
                                                                                          //condition 2 - user is on a valid place but jump is not available however the SuperJump is able so it changes to hold state
                                                                                          //if conditions is met then time count starts. Player is either given a hold jump (toHold = true) or
                                                                                          //a double jump (toHold = false and jumpCount == 1)
                    {
                        if(toHold && ThisPlayersSideSelectedTouch(t))
                        {
                            HoldTime += Time.deltaTime;
                            if (HoldTime >= SuperJumpHoldTime)
                            {
                                SuperDoubleJump();
                                toHold = false;
                                HoldTime = 0;
                            }
                        }                      
                    }
                    else//If user removed finger then hold jump time is reset, system stops counting
                    {
                        // HoldTime is shared by all touches. Any touch in another phase, on either
                        // half, restarts the count.
                        HoldTime = 0;
                    }

                    if ((t.phase == TouchPhase.Ended) && toHold)//If user removed finger and there is still a moment to hold the jump to gain super jump (even within different valid spawn places) then give a normal double jump
                    {
                        // From jumpCount 2 a release gives nothing, so a third jump exists only as
                        // a super jump.
                        if(ThisPlayersSideSelectedTouch(t) && jumpCount == 1)
                        {
                            DoubleJump();
                        }                       
                    }
                }
            }
        }
    }

    private int GetJumpType()//3 - hold jump or double jump depending on availability, with hold jump having to be able to jump within SuperJump instance is able, 2 - double jump, 1 - first jump, 0 - no jump 
    {
        // Mapping: 0 jumps gives 1. 1 jump gives 3 if super is available, else 2. 2 jumps gives 3
        // if super is available, else 0.
        if (jumpCount > 2)
        {
            return 0;
        }
        else if (jumpCount == 0)
        {
            return 1;
        }
        else if (jumpCount == 1)
        {
            if (!SuperJump.instance.Available)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }  
        else if(jumpCount == 2)//avoids triple jump (COND 1, intentional)
        {
            if (SuperJump.instance.Available)
            {
                return 3;
            }
            else
            {
                return 0;
            }
        }
        return 0;
    }

    private bool ThisPlayersSideSelectedMouse()//determines if player is either on upper or lower side of the screen
    {
        return (Input.mousePosition.y > Screen.height / 2 && !isLowerPlayer) || (Input.mousePosition.y < Screen.height / 2 && isLowerPlayer);
    }

    private bool ThisPlayersSideSelectedTouch(Touch t)//determines if player is either on upper or lower side of the screen
    {
        // Integer halving means a touch exactly on the middle row belongs to neither runner.
        return (t.position.y > Screen.height / 2 && !isLowerPlayer) || (t.position.y < Screen.height / 2 && isLowerPlayer);
    }

    private bool IsPlayerFaling()
    {
        // Falling is measured in the runner's own frame: downward for the upper runner, upward for
        // the lower one.
        return ((rb2d.velocity.y < 0) && !isLowerPlayer) || ((rb2d.velocity.y > 0) && isLowerPlayer);
    }

    private bool IsPlayerLanding()
    {
        // Landing means falling while within 2 world units of y = 0 on the runner's side.
        return (transform.position.y < 2 && (rb2d.velocity.y < 0 && !isLowerPlayer)) || (transform.position.y > -2 && (rb2d.velocity.y > 0 && isLowerPlayer));
    }

    public void Jump()//just jump without any special conditions
    {
        // Restores normal gravity in case reduced super jump gravity is still set.
        SetGravity(1);
        Jump(JumpForce);
    }

    public void DoubleJump()//double jump, reset horizontal velocity
    {
        // Both axes are zeroed, so the impulse starts from rest whatever the current fall speed.
        rb2d.velocity = new Vector2(0, 0);
        Jump(DoubleJumpForce);
    }

    private void SuperDoubleJump()//Function for a SuperJump which has three different state properies and their respective resets
    {
        // Set before DoubleJump, which leaves gravity alone. The reduced gravity lasts until
        // Update sees a landing.
        SetGravity(DoubleJumpGravity);//Reduced Gravity to give a floating impression

        SuperJump.instance.Reset();//reset the SuperJump meter back to full
    
        DoubleJump();//Normal double jump

        StartCoroutine(SuperJumpParticlesCoroutine());//changes pitch, throw in more obstacles etc system to let the player know they have gained an advantage
    }

    /// <summary>
    /// Does not count as a jump and plays no sound, so the runner keeps its normal jumps
    /// afterwards.
    /// </summary>
    public void ForceJump()//Function used for when doing a level up sequence where we give a player extra jump so a user doesnt accidentaly touch an enemy and die.
    {
        if (!disabled)
        {
            animator.ResetTrigger("Land");
            animator.SetTrigger("Jump");

            rb2d.AddForce(new Vector2(0, ForceJumpForce), ForceMode2D.Impulse);
        }
    }

    public void Jump(float jumpForce)
    {
        AudioController.instance.playSound(jumpClip);

        animator.ResetTrigger("Land");
        animator.SetTrigger("Jump");

        rb2d.AddForce(new Vector2(0, jumpForce), ForceMode2D.Impulse);

        // Counts jumps since the last ground contact. OnCollisionEnter2D resets it.
        jumpCount++;
    }

    /// <summary>
    /// Runs every frame until landing. The particles turn downward once falling and return to the
    /// default rotation only on the next super jump.
    /// </summary>
    private IEnumerator SuperJumpParticlesCoroutine()
    {
        bool toPlay = true;

        //Begin Super Jump
        mkGlow.GlowIntensityInner = sceneManager.SuperJumpGlowEffect;
       

        particlesSystem.Play();
        SetParticleRotation(DefaultParticleRotation);
        
        while (toPlay)
        {
            if (IsPlayerLanding())//STOP glow effect when landing
            {
                toPlay = false;
            }
            else if (IsPlayerFaling())
            {
                SetParticleRotation(DownFacingParticleRotation);
            }

            yield return null;
        }

        //stop glow
        mkGlow.GlowIntensityInner = 0;
        
        particlesSystem.Stop();
    }

    private void SetParticleRotation(Quaternion quaternion)
    {
        particlesSystem.gameObject.transform.localRotation = quaternion;
    }

    /// <summary>
    /// Callers pass the upper runner's value. The lower runner gets it negated.
    /// </summary>
    private void SetGravity(float g)
    {
        if (isLowerPlayer)
        {
            rb2d.gravityScale = -g;
        }
        else
        {
            rb2d.gravityScale = g;
        }
    }

    public void SetPaused(bool p)
    {
        // Also blocks touch input and collision handling, since both check disabled.
        disabled = p;
    }

    public void Die()
    {
        disabled = true;
        GetComponent<Animator>().SetTrigger("Die");
    }
}
