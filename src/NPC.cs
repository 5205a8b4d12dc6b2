/*
 * Each NPC spawns at a random NavMesh point away from the player, then roams toward nearby random
 * points at random intervals. Attract and Repel override roaming by setting isBusy until
 * StopAttract is called or the NPC arrives back at the center. Highlight timers switch the two
 * particle objects every frame.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

/*
 * Class that controls NPC.
 * Holds its CharacterConfiguration and adds its own NavMeshAgent at Start().
 * This class defines the setup, target-selection and movement of each NPC.
 */
public class NPC : MonoBehaviour
{    
    // roaming properties
    public CharacterConfiguration configuration;
    public ParticleSystem highlight, highlight2;

    public float maxTargetUpdateInterval = 5.0f;
    public float roamingRadius = 5.0f;
    public float anxietyMultiplier = 10f;
    public bool isAttracted;
    private NavMeshAgent agent;

    private float targetUpdateTimer;
    private float targetUpdateInterval = 1f;
    private float baseWalkingSpeed;

    private bool isBusy;
    private bool isRepelled;

    private float spawnDistanceFromPlayer = 12;

    private float highlightTimer = 0;
    public bool canFreelyMove = true;

    void Start()
    {
        InitNavMeshAgent();
        SetNewTarget();
    }

    private void Update()
    {
        if (highlightTimer > 0)
        {
            highlightTimer -= Time.deltaTime;
        }

        // The highlight lasts 0.5 s after the last Highlight call, so callers must repeat it to
        // keep it on; while attracted, only the second effect shows.
        highlight.gameObject.SetActive(highlightTimer > 0 && !isAttracted);
        highlight2.gameObject.SetActive(isAttracted);

        // A repel ends within 5 units of the center point, after which roaming may resume.
        if (isRepelled && isBusy && agent.remainingDistance <= 5)
        {
            isRepelled = false;
            isBusy = false;
        }
        
        if (isBusy) return;
        
        if (canFreelyMove)
        {
            UpdateTargetTimer();
        }
    }

    public void Highlight()
    {
        highlightTimer = 0.5f;
    }
    
    public void Attract(Vector3 position, float handDelta)
    {
        if (!gameObject.activeSelf) return;
        
        isBusy = true;
        isRepelled = false;
        
        // With handDelta 0 or below, the NPC stays busy but keeps its current destination and
        // speed.
        if (handDelta <= 0) return;
        
        targetUpdateTimer = 0;
        agent.SetDestination(position);
        // Speed scales with handDelta; for example, base 4 and handDelta 0.5 give 2. SetNewTarget
        // restores the base speed later.
        agent.speed = baseWalkingSpeed * handDelta;
    }

    public void StopAttract()
    {
        isBusy = false;
        agent.speed = baseWalkingSpeed;
    }
    
    public void Repel()
    {
        // Repeated calls while repelled are ignored, but Attract clears the flag and takes over.
        if (isRepelled) return;

        isBusy = true;
        isRepelled = true;
        
        agent.speed = baseWalkingSpeed;
        agent.SetDestination(Gameplay.Instance.centerPoint.transform.position);
    }
    
    private void InitNavMeshAgent() {
        NavMeshHit hit = new NavMeshHit();

        while (true) {
            // Candidates lie in an 80 by 80 square around the world origin. SamplePosition snaps
            // each one to the nearest NavMesh point within 1000 units, and points closer than
            // spawnDistanceFromPlayer to the player are retried.
            var pos = new Vector3(Random.Range(-40f, 40f), 0, Random.Range(-40f, 40f));

            if (NavMesh.SamplePosition(pos, out hit, 1000.0f, NavMesh.AllAreas)) {
                //snap the agent at the closest point on the navMesh (this avoids errors in navmesh)

                if ((hit.position - Gameplay.Instance.thePlayer.transform.position).magnitude <
                    spawnDistanceFromPlayer) {
                    continue;
                }

                // Tutorial NPCs keep the fixed position CharacterGenerator gave them.
                if (!Gameplay.Instance.isTutorial) {
                    transform.position = hit.position;
                }

                // The agent is added after placement, and its default speed becomes the base that
                // every speed change returns to.
                agent = gameObject.AddComponent<NavMeshAgent>();
                baseWalkingSpeed = agent.speed;

                agent.stoppingDistance = 0.5f;

                agent.baseOffset = 4.25f;

                //disable if no navMesh is found
            } else {
                Debug.Log("Could not find NavMesh", this);
                // With no NavMesh the agent stays null, and Start's SetNewTarget skips it.
                gameObject.SetActive(false);
            }

            break;
        }
    }

    private void UpdateTargetTimer()
    {
        if (roamingRadius <= 0 || maxTargetUpdateInterval <= 0) return;
        
        targetUpdateTimer += Time.deltaTime;
        
        if (targetUpdateTimer >= targetUpdateInterval)
        {
            targetUpdateTimer = 0;
            SetNewTarget();
        }
    }

    private void SetNewTarget()
    {
        var newDestination = transform.position;
        
        // Offsets x and z by up to roamingRadius each way, e.g. radius 5 from x = 10 gives 5 to
        // 15.
        newDestination.x += Random.Range(-roamingRadius, roamingRadius);
        newDestination.z += Random.Range(-roamingRadius, roamingRadius);
        
        // setting new destination
        SetNewTarget(newDestination);
    }

    private void SetNewTarget(Vector3 newDestination)
    {
        if (agent == null || !gameObject.activeSelf) return;

        agent.speed = baseWalkingSpeed;
        agent.SetDestination(newDestination);
        // The next retarget waits a random 1 to maxTargetUpdateInterval seconds, which is 1 to 5
        // by default.
        targetUpdateInterval = Random.Range(1f, maxTargetUpdateInterval);
    }
}
