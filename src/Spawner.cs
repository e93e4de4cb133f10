/*
 * Singleton that keeps a pool of enemy instances for each lane, upper and lower, created from the
 * prefab lists by ResetEnemies. While not stopped, Update counts down a separate random timer for
 * each lane. When a timer drops below zero, it spawns a random disabled enemy from that lane's
 * pool and draws a new delay. Pausing reaches every pooled EnemyMover and switches every pooled
 * Animator off or on. Start leaves the spawner stopped with empty pools, so nothing spawns until
 * ResetEnemies runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public static Spawner instance;

    public List<GameObject> UpperEnemiesPrefabs; //Array of available enemies to spawn
    public List<GameObject> LowerEnemiesPrefabs;

    private List<GameObject> upperEnemiesObjects;//Array of instantiated enemies(requested from scene)
    private List<GameObject> lowerEnemiesObjects;

    /// <summary>
    /// Caches rebuilt by FindAllMoversAndAnimators after each ResetEnemies; pausing acts only on
    /// these lists.
    /// </summary>
    private List<Animator> AllAnimators;
    private List<EnemyMover> AllEnemyMovers;

    public bool stopped;

    /// <summary>
    /// Seconds left until the next spawn attempt in each lane.
    /// </summary>
    private float UpperTimer;
    private float LowerTimer;

    public float timerMin = 0.7f;
    public float timerMax = 3f;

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

    // Use this for initialization
    void Start()
    {
        Debug.Log("Initializing Spawner");

        stopped = true;
        upperEnemiesObjects = new List<GameObject>();
        lowerEnemiesObjects = new List<GameObject>();
        // Random.Range with floats picks a delay between timerMin and timerMax; with the defaults,
        // that is 0.7 to 3 seconds.
        LowerTimer = Random.Range(timerMin, timerMax);
        UpperTimer = Random.Range(timerMin, timerMax);

        Debug.Log("Spawner Initialized");

        // The pools are still empty here, so both caches start empty until ResetEnemies refills
        // them.
        FindAllMoversAndAnimators();
    }

    // Update is called once per frame
    void Update()
    {
        if (!stopped)
        {

            UpperTimer -= Time.deltaTime;
            LowerTimer -= Time.deltaTime;

            // The timer is redrawn instead of added to, so any time it overshot below zero is
            // dropped.
            if (UpperTimer < 0)
            {
                SpawnRandomObject(upperEnemiesObjects);
                UpperTimer = Random.Range(timerMin, timerMax);
            }
            if (LowerTimer < 0)
            {
                SpawnRandomObject(lowerEnemiesObjects);
                LowerTimer = Random.Range(timerMin, timerMax);
            }
        }
    }

    private void SpawnRandomObject(List<GameObject> fromArray)
    {
        // With no disabled enemy in the lane (all out, or no prefabs) this timer spawns nothing.
        if (!fromArray.Exists(enemy => enemy.GetComponent<EnemyMover>().disabled))
            return;

        // Picks random indices until one lands on a disabled enemy; the check above makes sure
        // such an enemy exists.
        bool found = false;
        do
        {
            // The integer overload of Random.Range excludes its maximum, so the index runs from 0
            // to Count - 1.
            GameObject currentEnemy = fromArray[Random.Range(0, fromArray.Count)];

            if (currentEnemy.GetComponent<EnemyMover>().disabled)
            {
                currentEnemy.GetComponent<EnemyMover>().Spawn();
                found = true;
            }
        } while (!found);
    }

    public void PauseSpawnerAndEnemies(bool b)
    {
        stopped = b;
        // Each Animator is enabled when b is false and disabled when b is true.
        StartStopAll(b);
    }

    private void StartStopAll(bool b)
    {
        foreach (EnemyMover en in AllEnemyMovers)
        {
            en.SetPaused(b);
        }

        foreach (Animator an in AllAnimators)
        {
            an.enabled = !b;
        }
    }

    private void FindAllMoversAndAnimators()
    {
        AllAnimators = new List<Animator>();
        AllEnemyMovers = new List<EnemyMover>();

        foreach (GameObject go in upperEnemiesObjects)
        {
            // Objects without an Animator are left out of that list, but each one is still
            // expected to carry an EnemyMover.
            if (go.GetComponent<Animator>() != null)
                AllAnimators.Add(go.GetComponent<Animator>());

            AllEnemyMovers.Add(go.GetComponent<EnemyMover>());
        }

        foreach (GameObject go in lowerEnemiesObjects)
        {
            if (go.GetComponent<Animator>() != null)
                AllAnimators.Add(go.GetComponent<Animator>());

            AllEnemyMovers.Add(go.GetComponent<EnemyMover>());
        }
    }

    public void ResetEnemies()
    {
        if (upperEnemiesObjects.Count != 0)
        {
            foreach (GameObject go in upperEnemiesObjects)
            {
                // Destroy takes effect at the end of the frame, while the new instances below are
                // created at once.
                Destroy(go);
            }
            upperEnemiesObjects.Clear();
        }

        if (lowerEnemiesObjects.Count != 0)
        {
            foreach (GameObject go in lowerEnemiesObjects)
            {
                Destroy(go);
            }
            lowerEnemiesObjects.Clear();
        }

        // One instance per prefab entry, so listing a prefab twice lets two copies of it be out at
        // the same time.
        foreach (GameObject go in LowerEnemiesPrefabs)
        {
            lowerEnemiesObjects.Add(Instantiate(go));
        }

        foreach (GameObject go in UpperEnemiesPrefabs)
        {
            upperEnemiesObjects.Add(Instantiate(go));
        }

        FindAllMoversAndAnimators();

        // Unpausing here means ResetEnemies also starts the spawn timers.
        PauseSpawnerAndEnemies(false);
    }
}
