/*
 * Singleton that owns the scrolling ground and the players object, and passes jump, pause and
 * death calls on to the players. ResetScene destroys any previous ground and players, instantiates
 * new ones under SceneObject, gathers their PlayerMovers and turns ground movement on. Update then
 * slides the two ground segments left and moves whichever passes -24.96 to 24.96 beyond the other.
 * PlayerMover reads its jump forces, super-jump gravity, hold time and particle prefab from the
 * public fields here.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneManager : MonoBehaviour
{
    public static SceneManager instance;

    public AudioClip deathClip;

    public GameObject SceneObject;

    public float groundSpeed = 3;

    /// <summary>
    /// Set true in Start and false only by ResetScene or an unpause, so Update never touches
    /// ground1 or ground2 before ResetScene has created them.
    /// </summary>
    private bool groundMovementDisabled;

    /// <summary>
    /// Copied from the selected character and multiplied into the ground speed, so a faster
    /// character scrolls the ground faster.
    /// </summary>
    private float speedModifier;

    public GameObject groundPrefab;

    private GameObject groundObject;

    private GameObject ground1;
    private GameObject ground2;

    public GameObject PlayersPrefab;

    private GameObject playersObject;

    /// <summary>
    /// Filled by ResetScene; the jump, pause and kill methods iterate it, so they need ResetScene
    /// to have run first.
    /// </summary>
    private List<PlayerMover> AllPlayerMovers;

    public float PlayerJumpForce = 14;
    public float DoubleJumpForce = 12;
    public float ForceJumpForce = 4;

    /// <summary>
    /// Gravity scale that a super jump applies through PlayerMover.SetGravity; it has no default,
    /// so it stays 0 unless set in the inspector.
    /// </summary>
    public float DoubleJumpGravity;

    public float SuperJumpGlowEffect = 0.1f;

    public GameObject ParticleSystemPrefab;

    public float SuperJumpHoldTime = 0.5f;

    // Use this for initialization
    void Awake()
    {
        if (instance == null)//for Singleton
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {
        UpdateSpeedModifier();
        // Start runs after every Awake, so CharSelection.instance is assigned by now; the ground
        // stays still until ResetScene.
        groundMovementDisabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!groundMovementDisabled)
        {
            // Each call lerps toward a point 1 unit to the left with t = speedModifier *
            // groundSpeed * deltaTime. For example, 1 * 3 * (1/60) gives t = 0.05, a shift of 0.05
            // units per frame. That is 3 units per second, and never more than 1 unit per frame,
            // because Lerp clamps t.
            MoveGround(ground1);
            MoveGround(ground2);

            // Both orders are checked so that either segment can be the trailing one. For example,
            // ground1 at -25.0 and ground2 at -0.05 moves ground1 to 24.91.
            CheckPositionAndRecycle(ground1,ground2);
            CheckPositionAndRecycle(ground2, ground1);
        }
    }

    public void ChangePlayers(GameObject newPlayers)//swap ground and both players
    {
        // Only the next ResetScene instantiates the new prefab; the players already in the scene
        // stay.
        PlayersPrefab = newPlayers;
        UpdateSpeedModifier();
    }

    private void UpdateSpeedModifier()
    {
            // Requires CharSelection to have a selected character.
            speedModifier = CharSelection.instance.selected.speedModifier;
    }

    private void MoveGround(GameObject ground)
    {
        Vector2 pos = ground.transform.position;
        pos.x -= 1f;
        ground.transform.position = Vector2.Lerp(ground.transform.position, pos, speedModifier * groundSpeed * Time.deltaTime);
    }

    private void CheckPositionAndRecycle(GameObject groundObj1, GameObject groundObj2)
    {
        if (groundObj1.transform.position.x < -24.96f)
        {
            float newPosX = groundObj2.transform.position.x + 24.96f;
            groundObj1.transform.position = new Vector2(newPosX, groundObj1.transform.position.y);
        }
    }

    public void JumpUpperPlayer()
    {
        // Every mover not flagged as the lower player jumps.
        foreach (PlayerMover p in AllPlayerMovers)//assuming one player each
        {
            if(!p.isLowerPlayer)
            {
                p.Jump();
            }
        }
    }

    public void JumpLowerPlayer()
    {
        foreach (PlayerMover p in AllPlayerMovers)//assuming one player each
        {
            if (p.isLowerPlayer)
            {
                p.Jump();
            }
        }
    }

    public void PausePlayersAndGround(bool p)
    {
        // Also stops or resumes the ground scrolling in Update.
        groundMovementDisabled = p;

        foreach(PlayerMover  pl in AllPlayerMovers)
        {
            pl.SetPaused(p);
        }
    }

    public void KillPlayers()
    {
        foreach (PlayerMover p in AllPlayerMovers)
        {
            // Die disables the mover and plays its death animation; the ground keeps scrolling
            // unless it is paused separately.
            p.Die();
        }
    }

    public void ResetScene()
    {

        //Reset Ground
        if (groundObject != null)
        {
            Destroy(groundObject);
        }
        // The ground prefab needs at least two children; the first two become the scrolling
        // segments.
        groundObject = Instantiate(groundPrefab, SceneObject.transform);
        ground1 = groundObject.transform.GetChild(0).gameObject;
        ground2 = groundObject.transform.GetChild(1).gameObject;

        groundMovementDisabled = false;

        //Reset Players
        if (playersObject != null)
        {
            Destroy(playersObject);
        }
        playersObject = Instantiate(PlayersPrefab, SceneObject.transform);
        // Destroy is deferred to the end of the frame, but the list is built only from the new
        // object's children, so old movers are never included.
        AllPlayerMovers = new List<PlayerMover>(playersObject.transform.GetComponentsInChildren<PlayerMover>());
    }

}
