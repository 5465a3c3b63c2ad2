/*
 * Spawns a timed series of pooled projectiles along one edge of an area. Each projectile goes
 * either at a random position between minValue and maxValue or lined up with the player's current
 * position. A spawn may first pull a warning marker from the pool, link it to the projectile or
 * falling debris, and drop an extra object or particle at the marker. It then activates everything
 * and waits the given delay. Starting a new series stops any running one, and a finished series
 * invokes EvEndMakeRain on the EnemyBase passed to SetEnemyBase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileSpawner : MonoBehaviour
{
    public string projectileSpawnerID; // custom projectileSpawner ID (so in code editing, we don't need to use Serialized Fields)

    /// <summary>
    /// When false, only the first entry of projectileNames is ever spawned.
    /// </summary>
    public bool randomizeFromList;
    public string[] projectileNames;

    // projectile screen spawn area
    public Vector2 minValue;
    /// <summary>
    /// Random spawn bounds: the x range is used by horizontal series and the y range by vertical
    /// series.
    /// </summary>
    public Vector2 maxValue;

    // flag to determine if the projectile has a warning marker that should be spawned that is activated before the projectile happens
    [Space(10)]
    public bool hasProjectileMarker;
    /// <summary>
    /// Flips the marker's Y scale to -1 while keeping its current X and Z scale.
    /// </summary>
    public bool isMarkerInvertedY;
    public Vector2 markerOffset;

    /// <summary>
    /// When set, the marker is linked to a FallingDebris component instead of an EnemyProjectile.
    /// </summary>
    public bool isFallingDebris;

    public string projectileMarkerName;

    // flag to determine if there is an extra object that needs to be spawned at the marker position (e.g. EGGPLANT_SPAWN_PARTICLE)
    [Space(10)]
    public bool spawnExtraObjectOnMarkerPos;
    public bool isSpawnedExtraObjectIsParticle;
    public string spawnedExtraObjectName;
    public Vector2 spawnedExtraObjectOffsetToMarker;

    /// <summary>
    /// One-shot flag: the next loop iteration of either series waits one extra second and then
    /// clears it.
    /// </summary>
    private bool delayMakeRain;
    private bool stopMakeRain;
    /// <summary>
    /// Applied at each spawn to the EnemyProjectile linked to a marker.
    /// </summary>
    private bool isGoldifyEffect;

    private Transform myTransform;
    private Transform playerTransform; // for blue troop's laser beam and rain projectile

    private ObjectPooler objectPooler;
    private EnemyBase enemyBase;

    #region MonoBehaviours
    // Start is called before the first frame update
    void Start()
    {
        myTransform = GetComponent<Transform>();
        // Looked up once and shared by every spawn in both coroutines.
        objectPooler = FindObjectOfType<ObjectPooler>();
    }
    #endregion

    #region Actor Pattern Callable Methods
    // simple spawn projectile at random distance
    public void SpawnProjectilesRandomly(float delay, int numberToSpawn, bool isHorizontal)
    {
        // StopAllCoroutines cancels any series already running on this component, player-tracking
        // ones included, so only one series runs at a time. A cancelled series never raises
        // EvEndMakeRain.
        StopAllCoroutines();
        StartCoroutine(SpawnProjectileAtRandom(delay, numberToSpawn, isHorizontal));
    }

    // special timing spawn projectile using player position (to create the "tracking" effect)
    public void SpawnProjectilesUsingPlayerPosition(float delay, int numberToSpawn, bool isHorizontal)
    {
        // The player's transform is cached after the first lookup and reused by later calls.
        if (!playerTransform)
        {
            playerTransform = FindObjectOfType<PlayerControl>().transform;
        }

        StopAllCoroutines();
        StartCoroutine(SpawnProjectileAtPlayer(delay, numberToSpawn, isHorizontal));
    }
    #endregion

    #region Methods
    private IEnumerator SpawnProjectileAtRandom(float delay, int numberToSpawn, bool isHorizontal)
    {
        // A zero or negative count skips the loop and goes straight to the end event.
        for (int i = 0; i < numberToSpawn; i++)
        {
            if (delayMakeRain)
            {
                yield return new WaitForSeconds(1f);
                delayMakeRain = false;
            }

            // decide which projectile to spawn here
            string projectileName = projectileNames[0];

            if (randomizeFromList)
            {
                // With int arguments, Random.Range excludes the upper bound, so every index in the
                // array can be chosen.
                projectileName = projectileNames[Random.Range(0, projectileNames.Length)];
            }

            // get actual projectile and spawn it from pool
            GameObject projectile = objectPooler.GetObject(projectileName);

            // spawn marker if the actual projectile has projectile marker that needs to be spawned
            GameObject projectileMarkerObject = null;
            ProjectileMarker projectileMarker = null;

            if (hasProjectileMarker)
            {
                projectileMarkerObject = objectPooler.GetObject(projectileMarkerName);
                projectileMarker = projectileMarkerObject.GetComponent<ProjectileMarker>();
                // Only the y of markerOffset is used in this class.
                projectileMarker.initialVerticalYPosition = markerOffset.y;

                // face the marker toward the side the spawner is on
                if (!isHorizontal)
                {
                    // Vertical series only: a spawner at positive x gets a mirrored marker with
                    // sideOffset 12; otherwise the marker is unmirrored with sideOffset -12.
                    if (transform.position.x > 0f)
                    {
                        projectileMarker.transform.localScale = new Vector3(-1f, 1f, 1f);
                        projectileMarker.sideOffset = 12;
                    }
                    else
                    {
                        projectileMarker.transform.localScale = new Vector3(1f, 1f, 1f);
                        projectileMarker.sideOffset = -12;
                    }
                }

                // check for falling debris projectile marker vs "normal" projectile 
                if (!isFallingDebris)
                {
                    EnemyProjectile ep = projectile.GetComponent<EnemyProjectile>();

                    // Without an EnemyProjectile, the marker stays unlinked and the gold setup is
                    // skipped.
                    if (ep)
                    {
                        projectileMarker.enemyProjectile = ep;

                        if (isGoldifyEffect)
                        {
                            ep.goldifyEnabled = true;
                            ep.goldEffects.SetActive(true);
                        }
                        else
                        {
                            ep.goldifyEnabled = false;
                            if (ep.goldEffects)
                            {
                                ep.goldEffects.SetActive(false);
                            }
                        }
                    }
                }
                else
                {
                    FallingDebris fd = projectile.GetComponent<FallingDebris>();
                    projectileMarker.fallingDebris = fd;
                    projectileMarker.fromFallingDebris = true;
                }

                if (isMarkerInvertedY)
                {
                    projectileMarkerObject.transform.localScale = new Vector3(projectileMarkerObject.transform.localScale.x, -1f, projectileMarkerObject.transform.localScale.z);
                }
            }

            // A horizontal series uses a random x inside the area at the spawner's y. A vertical
            // series uses the spawner's x with a random y. The marker's isVertical is true exactly
            // when the series is horizontal.
            if (isHorizontal)
            {
                projectile.transform.position = new Vector3(Random.Range(minValue.x, maxValue.x), myTransform.position.y, projectile.transform.position.z);

                if (hasProjectileMarker)
                {
                    projectileMarker.isVertical = true;
                }
            }
            else
            {
                projectile.transform.position = new Vector3(myTransform.position.x, Random.Range(minValue.y, maxValue.y), projectile.transform.position.z);

                if (hasProjectileMarker)
                {
                    projectileMarker.isVertical = false;
                }
            }

            if (hasProjectileMarker)
            {
                // The marker gets the projectile's transform and is activated only after the
                // projectile has been positioned.
                projectileMarker.altTransform = projectile.transform;
                projectileMarker.isCustomSpawnedMarker = false;
                projectileMarker.gameObject.SetActive(true);

                // check if there is extra object based on the marker
                if (spawnExtraObjectOnMarkerPos)
                {
                    GameObject newExtraObject = objectPooler.GetObject(spawnedExtraObjectName);

                    if (isSpawnedExtraObjectIsParticle)
                    {
                        ProjectileParticle pp = newExtraObject.GetComponent<ProjectileParticle>();
                        pp.particleObjectPooler = objectPooler;
                    }

                    // The extra object is placed at the marker's position plus the offset, keeps
                    // the marker's z, and is activated after the marker.
                    newExtraObject.transform.localPosition = new Vector3(projectileMarker.transform.position.x + spawnedExtraObjectOffsetToMarker.x,
                                                                        projectileMarker.transform.position.y + spawnedExtraObjectOffsetToMarker.y,
                                                                        projectileMarker.transform.position.z);

                    newExtraObject.SetActive(true);
                }
            }

            // The projectile is activated last. The loop then waits delay seconds even after the
            // final spawn, so the end event fires one delay after the last projectile.
            projectile.SetActive(true);

            yield return new WaitForSeconds(delay);
        }

        // Reached only when the series completes; a series stopped by StopAllCoroutines never gets
        // here.
        if (enemyBase && enemyBase.EvEndMakeRain != null)
        {
            enemyBase.EvEndMakeRain.Invoke();
        }
    }

    private IEnumerator SpawnProjectileAtPlayer(float delay, int numberToSpawn, bool isHorizontal)
    {
        // After a 0.1 s wait, the player position is read again at each spawn, so each projectile
        // lines up with where the player is at that moment.
        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < numberToSpawn; i++)
        {
            if (delayMakeRain)
            {
                yield return new WaitForSeconds(1f);
                delayMakeRain = false;
            }

            // decide which projectile to spawn here
            string projectileName = projectileNames[0];

            if (randomizeFromList)
            {
                projectileName = projectileNames[Random.Range(0, projectileNames.Length)];
            }

            // get actual projectile and spawn it from pool
            GameObject projectile = objectPooler.GetObject(projectileName);

            // spawn marker if the actual projectile has projectile marker that needs to be spawned
            GameObject projectileMarkerObject = null;
            ProjectileMarker projectileMarker = null;

            if (hasProjectileMarker)
            {
                projectileMarkerObject = objectPooler.GetObject(projectileMarkerName);
                projectileMarker = projectileMarkerObject.GetComponent<ProjectileMarker>();
                projectileMarker.initialVerticalYPosition = markerOffset.y;

                // check for falling debris projectile marker vs "normal" projectile 
                if (!isFallingDebris)
                {
                    EnemyProjectile ep = projectile.GetComponent<EnemyProjectile>();
                    projectileMarker.enemyProjectile = ep;

                    if (isGoldifyEffect)
                    {
                        ep.goldifyEnabled = true;
                        ep.goldEffects.SetActive(true);
                    }
                    else
                    {
                        ep.goldifyEnabled = false;
                        if (ep.goldEffects)
                        {
                            ep.goldEffects.SetActive(false);
                        }
                    }
                }
                else
                {
                    FallingDebris fd = projectile.GetComponent<FallingDebris>();
                    projectileMarker.fallingDebris = fd;
                    projectileMarker.fromFallingDebris = true;
                }

                if (isMarkerInvertedY)
                {
                    projectileMarkerObject.transform.localScale = new Vector3(projectileMarkerObject.transform.localScale.x, -1f, projectileMarkerObject.transform.localScale.z);
                }
            }

            if (isHorizontal)
            {
                if (hasProjectileMarker)
                {
                    projectileMarker.isVertical = true;
                }

                // A horizontal series uses the player's x at the spawner's y; a vertical series
                // uses the spawner's x at the player's y.
                projectile.transform.position = new Vector3(playerTransform.position.x, myTransform.position.y, projectile.transform.position.z);
            }
            else
            {
                if (hasProjectileMarker)
                {
                    projectileMarker.isVertical = false;
                }

                projectile.transform.position = new Vector3(myTransform.position.x, playerTransform.position.y, projectile.transform.position.z);
            }
            
            if (hasProjectileMarker)
            {
                projectileMarker.isCustomSpawnedMarker = false;
                projectileMarker.gameObject.SetActive(true);

                // check if there is extra object based on the marker
                if (spawnExtraObjectOnMarkerPos)
                {
                    GameObject newExtraObject = objectPooler.GetObject(spawnedExtraObjectName);

                    if (isSpawnedExtraObjectIsParticle)
                    {
                        ProjectileParticle pp = newExtraObject.GetComponent<ProjectileParticle>();
                        pp.particleObjectPooler = objectPooler;
                    }

                    newExtraObject.transform.localPosition = new Vector3(projectileMarker.transform.position.x + spawnedExtraObjectOffsetToMarker.x,
                                                                        projectileMarker.transform.position.y + spawnedExtraObjectOffsetToMarker.y,
                                                                        projectileMarker.transform.position.z);

                    newExtraObject.SetActive(true);
                }
            }

            projectile.SetActive(true);

            yield return new WaitForSeconds(delay);
        }

        if (enemyBase && enemyBase.EvEndMakeRain != null)
        {
            enemyBase.EvEndMakeRain.Invoke();
        }
    }

    /// <summary>
    /// Until this is called, enemyBase stays null and no end event is raised.
    /// </summary>
    public void SetEnemyBase(EnemyBase enemyBaseScropt)
    {
        enemyBase = enemyBaseScropt;
    }

    /// <summary>
    /// Checked at the top of each loop iteration, so it takes effect at the next spawn, not in the
    /// middle of the current delay.
    /// </summary>
    public void SetDelayMakeRain(bool value)
    {
        delayMakeRain = value;
    }

    /// <summary>
    /// Stops every coroutine on this component, so the current series ends without raising
    /// EvEndMakeRain.
    /// </summary>
    public void StopMakeRain()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Read at each spawn, so changing it mid-series affects only the projectiles still to come.
    /// </summary>
    public void SetGoldifyEffect(bool value)
    {
        isGoldifyEffect = value;
    }
    #endregion
}
