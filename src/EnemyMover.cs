/*
 * Moves an obstacle leftward across the screen, sends it back to the right edge and awards a point
 * once it passes the player. Its speed is a base value, randomized for "bee" and "Walker" tags,
 * scaled by the selected character's speedModifier. While the player is inside its trigger and the
 * enemy is at least 1.5 units from y 0, it homes toward the player; otherwise it drifts left.
 * Reset returns it to spawn and leaves it disabled, so SetPaused(false) must run before it moves
 * again. Dead bees gain a Rigidbody2D and drift away from the centre line.
 */
using MK.Glow;
using System.Collections;
using UnityEngine;

public class EnemyMover : MonoBehaviour
{

    public float AverageSpeed = 5f;
    private float speedModifier; 
    private float speed;  
    /// <summary>
    /// Enemies respawn after passing x -15, so each pass covers about 30 units.
    /// </summary>
    private float SpawnPosx = 15f;
    private Vector2 newPos = new Vector2();
    /// <summary>
    /// While true, Update skips movement, scoring and resets entirely.
    /// </summary>
    public bool disabled = true;  // used to start the game
    public bool dead = false;
    public float rotationSpeed = 4f;
    /// <summary>
    /// Tilt of -20 degrees on z applied while homing above y 0.
    /// </summary>
    private Quaternion targetRotaton = Quaternion.Euler(0, 0, -20f);
    private Quaternion defaultQuaternion;
    private Vector2 defaultPosition;
    /// <summary>
    /// Ensures one pass scores only once; cleared in Reset.
    /// </summary>
    private bool increasedScore;
    
    private MKGlowFree mkGlow;
    private GameObject playerObject;
    private bool isPlayerInRange;

    // Start is called before the first frame update
    void Start()
    {
        mkGlow = GameStateManager.instance.MkGlow;
        foreach (Transform child in transform)
        {
            if (child.CompareTag("Glow"))
            {
                // Children tagged Glow follow the current theme's GlowEffect flag, read once at
                // Start.
                child.gameObject.SetActive(ThemeManager.instance.SelectedTheme.GlowEffect);
            }
        }
        UpdateSpeedModifier();
        // Captured before Reset moves the enemy; Spawn restores bees to these values.
        defaultQuaternion = this.gameObject.transform.rotation;
        defaultPosition =  this.gameObject.transform.position;
        Reset();
    }

    void UpdateSpeedModifier()
    {
        // Read from the character selected at that moment and refreshed on each Reset, so a new
        // character takes effect from the next respawn.
        speedModifier = CharSelection.instance.selected.speedModifier;
    }

    // Update is called once per frame
    void Update()
    {
        if (!disabled)
        {
            if (!dead && isPlayerInRange)
            {
                if (this.gameObject.transform.position.y >= 1.5f || this.gameObject.transform.position.y <= -1.5f)
                {
                    // MoveTowards moves at most speedModifier*speed*deltaTime units per frame,
                    // e.g. 1.2*5*0.02 = 0.12 units.
                    this.gameObject.transform.position = Vector2.MoveTowards(this.gameObject.transform.position, playerObject.transform.position, speedModifier*speed * Time.deltaTime);

                    if(this.gameObject.transform.position.y > 0f){
                    this.gameObject.transform.rotation = Quaternion.Lerp(this.gameObject.transform.rotation, targetRotaton, speedModifier*rotationSpeed * Time.deltaTime);
                    }
                }
                else
                {
                    newPos = transform.position;
                    // Lerps toward a point one unit left with factor
                    // speedModifier*speed*deltaTime; 1*5*0.02 = 0.1 moves 0.1 units per frame, and
                    // Vector2.Lerp clamps the factor, so no frame moves more than one unit.
                    newPos.x--;
                    this.gameObject.transform.position = Vector2.Lerp(transform.position, newPos, speedModifier*speed * Time.deltaTime);
                }
            }
            else
            {
                newPos = transform.position;
                newPos.x--;
                this.gameObject.transform.position = Vector2.Lerp(transform.position, newPos, speedModifier*speed * Time.deltaTime); 
            }

         if ((GetComponent<Transform>().position.x < -15f))
                {
                    Reset();
                }
            // An enemy that reaches the band between y -0.2 and 0.2, such as one that homed onto
            // the centre line, is also respawned.
            if ( gameObject.transform.position.y < 0.2 && gameObject.transform.position.y > -0.2 )
            {
           
            Reset();
        }
             if (dead && gameObject.CompareTag("bee")){
                 if (gameObject.GetComponent<Rigidbody2D>()==null){
                    gameObject.AddComponent<Rigidbody2D>();
                }
                gameObject.GetComponent<Animator>().SetBool("dead", dead);

                // Below y 0 gravity is reversed, so a dead bee drifts away from the centre line on
                // either side.
                if (gameObject.transform.position.y < 0) { gameObject.GetComponent<Rigidbody2D>().gravityScale = -1; }
            }
            // Scores once when its x is half a unit behind the first object tagged Player; at
            // least one such object must exist.
            if (this.transform.position.x < GameObject.FindGameObjectsWithTag("Player")[0].transform.position.x - 0.5 && !increasedScore && !disabled) 
            { 
                ScoreCounter.instance.IncreaseScore();
               
                increasedScore = true;
            }  
        }
    }

    public void SetPaused(bool p)
    {
        disabled = p;
    }
    
    
    public void Spawn()
    {
        // Bees first get back the rotation and position they had at Start, undoing the homing
        // tilt; then every enemy moves to SpawnPosx at its current y.
        if (gameObject.CompareTag("bee"))
        {
            this.transform.rotation = defaultQuaternion;
            this.GetComponent<Transform>().position = defaultPosition;
        }
        this.GetComponent<Transform>().position = new Vector2(SpawnPosx, transform.position.y);
        disabled = false;
    }

    // Setting up speed and that enemy Spawns are safe, so there's no weird overlapings
    public void Reset()
    {
        if (gameObject.CompareTag("bee"))
        {
            // Removes the Rigidbody2D added on death and clears the animator's dead flag.
            Destroy(gameObject.GetComponent<Rigidbody2D>());
            dead = false;
            gameObject.GetComponent<Animator>().SetBool("dead", dead);
        }
        if (gameObject.CompareTag("bee") || gameObject.CompareTag("Walker"))
        {
            // Example: AverageSpeed 5 gives a speed between 4 and 6.
            speed = Random.Range(AverageSpeed - 1, AverageSpeed + 1);
        }
        else
        {
            speed = AverageSpeed;
        }
        // Changing the speed depending on the character the player chose
        UpdateSpeedModifier();

        Spawn();
        // Spawn enables the enemy, so this overrides it and leaves the enemy idle until
        // SetPaused(false).
        disabled = true; // Putting disabled true for that reason, so there won't be any bugs
        increasedScore = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Remembers the player as the homing target; entering and leaving the trigger toggle
            // isPlayerInRange.
            playerObject = collision.gameObject;
            isPlayerInRange = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            isPlayerInRange = false;
        }
    }

    
    // Making speed the same and small 
     private void OnCollisionEnter2D(Collision2D collision)
     {
         if ((collision.gameObject.CompareTag("Enemy") || collision.gameObject.CompareTag("bee")))
         {
             // Hitting another enemy or bee sets a fixed speed that lasts until the next Reset.
             speed = 5f; // added these here for consistency. Probably would be better to be random speed? but small issue
         }
     }

    // Extra, so situations can be created and used.
    public bool isDisabled()
    {
        return disabled;
    }

    /// <summary>
    /// Raises the inner glow toward 0.07 over at most 0.1 seconds, then sets it to 0 once it passes
    /// 0.06, giving a short flash.
    /// </summary>
    IEnumerator GlowCoroutine()
    {
        bool toGlitch = true;

        float lerp = 0;
        float duration = 0.1f;

        while (toGlitch == true)
        {

            lerp += Time.deltaTime / duration;

            // SmoothStep clamps lerp to 0..1, e.g. lerp 0.5 gives 0.035.
            mkGlow.GlowIntensityInner = Mathf.SmoothStep(0f, 0.07f, lerp);


            if (mkGlow.GlowIntensityInner > 0.06f)
            {

                toGlitch = false;
                mkGlow.GlowIntensityInner = 0f;
                lerp = 0f;
            }

            yield return null;
        }

    }
}
