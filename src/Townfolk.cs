/*
 * Controls one villager by its occupation. Update starts one loop for each occupation change:
 * Wander for neet, or Work for a job, with isBusy keeping it from starting twice. A Work loop
 * walks to the workplace, then to the nearest reachable source of its resource, takes 10, walks to
 * spawnPos and adds 10 to the shared stock entry. ChangeOccupation stops all coroutines and clears
 * isBusy so the next Update starts the right loop, and the workplace's OnDismiss calls
 * BackToNeetdom to revert. Die stops everything and plays the death sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class Townfolk : MonoBehaviour
{
    #region Variables

    public NavMeshAgent agent;
    public Transform target;
    public Animator anim;
    public LayerMask tileMask;
    public enum Occupation
    {
        neet, woodcutter, miner, farmer
    }
    Vector3 velocity;
    Material mat;
    /// <summary>
    /// Set once a loop has started. It is cleared only by ChangeOccupation and set by Death so that
    /// no new loop starts.
    /// </summary>
    bool isBusy;
    public Occupation occupation = Occupation.neet;
    public Building workPlace;
    Source.ResourceType resourceToFind;
    /// <summary>
    /// Refers to an entry of Game's shared stock array, so AddResources changes the stock itself.
    /// </summary>
    Resource resource;

    //DISGUISES
    public SkinnedMeshRenderer body;
    public Mesh villager, woodcutter, farmer, miner;
    public MeshFilter tool;
    public Mesh axe, hoe, pickaxe;
    public Source nextSource;

    /// <summary>
    /// Seconds of walking since the last wave that counted.
    /// </summary>
    float waveCooldown;

    public ParticleSystem puff;
    public AudioSource sfxSource;
    public AudioClip[] workSFX;
    public AudioClip bodyFall;

    #endregion

    #region methods
    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        mat = GetComponentInChildren<Renderer>().material;
    }



    void Update()
    {
        if (anim)
        {
            anim.SetFloat("Velocity", agent.velocity.magnitude);
        }

        // After game over no new loop starts, but running coroutines carry on.
        if (!Game.game.gameOver)
        {
            switch (occupation)
            {
                case Occupation.neet:
                    {
                        if (!isBusy)
                        {
                            body.sharedMesh = villager;
                            tool.mesh = null;
                            StartCoroutine(Wander());
                            isBusy = true;
                        }


                    }
                    break;
                case Occupation.woodcutter:
                    {
                        resourceToFind = Source.ResourceType.wood;
                        if (!isBusy)
                        {
                            body.sharedMesh = woodcutter;
                            tool.mesh = axe;
                            resource = Game.game.stockedResources.resources[0];
                            StartCoroutine(Work());
                            isBusy = true;
                        }

                    }
                    break;
                case Occupation.miner:
                    {
                        resourceToFind = Source.ResourceType.iron;
                        if (!isBusy)
                        {
                            body.sharedMesh = miner;
                            tool.mesh = pickaxe;
                            // Work does not use resource before its first yield, so setting it
                            // after starting the coroutine still works.
                            StartCoroutine(Work());
                            resource = Game.game.stockedResources.resources[1];
                            isBusy = true;
                        }


                    }
                    break;
                case Occupation.farmer:
                    {
                        resourceToFind = Source.ResourceType.food;
                        if (!isBusy)
                        {
                            body.sharedMesh = farmer;
                            tool.mesh = hoe;
                            resource = Game.game.stockedResources.resources[2];
                            StartCoroutine(Work());
                            isBusy = true;
                        }


                    }
                    break;
                default: break;
            }
        }


    }



    /// <summary>
    /// workSFX is indexed by the enum value, so it needs entries in the order neet, woodcutter,
    /// miner, farmer.
    /// </summary>
    public void ChangeOccupation(Occupation nextOcc)
    {
        StopAllCoroutines();
        occupation = nextOcc;
        isBusy = false;
        sfxSource.clip = workSFX[(int)nextOcc];
    }

    void BackToNeetdom()
    {
        ChangeOccupation(Occupation.neet);
        // Unsubscribes so that a later dismissal of this building no longer reaches this villager.
        workPlace.OnDismiss -= BackToNeetdom;
        workPlace = null;
    }

    IEnumerator Wander()
    {
        while (true)
        {
            yield return MoveToDest(FindRandomPosition());
            // Random.Range with ints excludes the maximum, so this always waits 2 seconds.
            yield return new WaitForSeconds(Random.Range(2, 3));
        }
    }

    Vector3 FindRandomPosition()
    {
        // Picks a point 9 units away in a random direction and snaps it to the navmesh within 10.
        // If it cannot be reached, the villager stays where it is.
        Vector3 dest = transform.position + Random.insideUnitSphere.normalized * 9;
        NavMeshHit hit;
        NavMesh.SamplePosition(dest, out hit, 10, NavMesh.AllAreas);
        NavMeshPath p = new NavMeshPath();
        agent.CalculatePath(hit.position, p);
        if (p.status == NavMeshPathStatus.PathComplete)
        {
            return hit.position;
        }
        return transform.position;
    }


    public IEnumerator MoveToDest(Vector3 dest)
    {
        anim.SetLayerWeight((int)occupation, 0);
        float prevDist = (dest - transform.position).sqrMagnitude;
        float i = 0;
        // A squared distance of 5 means stopping within about 2.24 units.
        while ((dest - transform.position).sqrMagnitude >= 5)
        {

            agent.SetDestination(dest);
            yield return null;
            // Time spent not getting closer adds up over the whole walk. After 5 s of it the walk
            // is abandoned.
            if ((dest - transform.position).sqrMagnitude >= prevDist)
            {
                i += Time.deltaTime;
                if (i >= 5)
                {
                    yield break;
                }
            }
            prevDist = (dest - transform.position).sqrMagnitude;
            if (!Game.game.gameOver)
            {
                waveCooldown += Time.deltaTime;
                // While the game runs, each pass of the loop spans two frames.
                yield return null;

                // The threshold is drawn again each frame and is 2, 3 or 4.
                if (waveCooldown >= Random.Range(2, 5))
                {
                    yield return Wave();
                }


            }

        }

    }

    /// <summary>
    /// Stops the agent and casts a ray 20 units ahead for another villager. If one is found, the
    /// wave plays for 1 second, and the cooldown resets only when the two face more than 30 degrees
    /// apart. The agent resumes in either case.
    /// </summary>
    IEnumerator Wave()
    {
        agent.isStopped = true;
        Ray ray = new Ray(transform.position + Vector3.up + transform.forward, transform.forward);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 20, Game.game.folkMask))
        {
            Debug.DrawRay(ray.origin, ray.direction * 8, Color.yellow);

            if (Vector3.Angle(transform.forward, hit.collider.transform.forward) > 30)
            {
                waveCooldown = 0;
            }

            anim.SetTrigger("Wave");
            yield return new WaitForSeconds(1);
        }
        agent.isStopped = false;

    }


    /// <summary>
    /// Lists active sources of the given type that still have quantity left.
    /// </summary>
    List<Source> FindAvailableResource(Source.ResourceType res)
    {
        List<Source> sources = new List<Source>();
        foreach (Source s in FindObjectsOfType<Source>())
        {
            if (s.resType == res && s.resourceQuantity > 0)
            {

                sources.Add(s);
            }
        }
        return sources;
    }


    /// <summary>
    /// Starts from the first entry and switches only to a source that is strictly closer to the
    /// workplace and has a complete path. The first entry is returned even if it cannot be reached;
    /// the list must not be empty.
    /// </summary>
    Source ClosestSource(List<Source> sources)
    {
        Source closestSource = sources[0];
        for (int i = 0; i < sources.Count; i++)
        {
            if ((workPlace.transform.position - sources[i].transform.position).sqrMagnitude < (workPlace.transform.position - closestSource.transform.position).sqrMagnitude)
            {
                NavMeshPath p = new NavMeshPath();
                agent.CalculatePath(sources[i].transform.position, p);
                if (p.status == NavMeshPathStatus.PathComplete)
                {
                    closestSource = sources[i];
                }
            }
        }
        return closestSource;
    }


    IEnumerator Work()
    {
        // Subscribes once for each Work run. BackToNeetdom and Death remove it again.
        workPlace.OnDismiss += BackToNeetdom;
        while (true)
        {


            print("going to work");
            NavMeshHit hit;

            // Snaps the workplace position to the navmesh within 10 units.
            NavMesh.SamplePosition(workPlace.transform.position, out hit, 10, NavMesh.AllAreas);
            Vector3 dest = hit.position;
            NavMeshPath p = new NavMeshPath();
            agent.CalculatePath(hit.position, p);
            // Retries random points around the workplace, one a frame, until one is reachable.
            while (p.status != NavMeshPathStatus.PathComplete)
            {
                NavMesh.SamplePosition(workPlace.transform.position + Random.insideUnitSphere.normalized * 9, out hit, 10, NavMesh.AllAreas);
                dest = hit.position;
                p = new NavMeshPath();
                agent.CalculatePath(hit.position, p);
                yield return null;
            }



            yield return MoveToDest(dest);
            anim.SetLayerWeight((int)occupation, 0);
            yield return new WaitForSeconds(0.2f);

            print(FindAvailableResource(resourceToFind).Count);
            // With no source available, the loop goes back to the workplace, about every 0.2 s
            // while the villager is already there.
            if (FindAvailableResource(resourceToFind).Count > 0)
            {
                nextSource = ClosestSource(FindAvailableResource(resourceToFind));

                // Stands at a random spot within 3 units of the source.
                NavMesh.SamplePosition(nextSource.transform.position + (Random.insideUnitSphere * 3), out hit, 10, NavMesh.AllAreas);
                dest = hit.position;

                yield return MoveToDest(dest);
                agent.isStopped = true;
                anim.SetLayerWeight((int)occupation, 1);
                sfxSource.pitch = Random.Range(0.9f, 1.1f);
                sfxSource.Play();
                yield return new WaitForSeconds(1);
                sfxSource.Stop();
                // This can use up a finite source, which then frees its tile and removes itself.
                nextSource.TakeResource(10);
                agent.isStopped = false;
                anim.SetLayerWeight((int)occupation, 0);

                NavMesh.SamplePosition(Game.game.spawnPos + Random.insideUnitSphere*3, out hit, 10, NavMesh.AllAreas);
                dest = hit.position;

                yield return MoveToDest(dest);
                Game.game.PlaySound(Game.game.deposit);
                // Adds a flat 10 however much the source held.
                Game.game.AddResources(ref resource, 10);
                yield return new WaitForSeconds(0.5f);
            }
        }



    }





    public void Die()
    {
        StopAllCoroutines();
        StartCoroutine(Death());
    }

    IEnumerator Death()
    {
        // Setting isBusy stops Update from starting a new loop for the dead villager.
        isBusy = true;
        anim.SetLayerWeight((int)occupation, 0);
        anim.SetTrigger("Die");
        agent.velocity = Vector3.zero;
        sfxSource.clip = bodyFall;
        sfxSource.loop = false;
        sfxSource.pitch = Random.Range(0.9f, 1.1f);
        sfxSource.Play();
        agent.angularSpeed = 0;
        agent.isStopped = true;
        agent.enabled = false;
        // Removing this villager can end the game if it was the last one.
        Game.game.RemoveFolks(this);
        if (workPlace)
        {
            // Frees the job so the next spawned villager can take it, and leaves the workplace
            // holding no callback of the dead villager.
            workPlace.worker = null;
            workPlace.OnDismiss -= BackToNeetdom;
        }
        yield return new WaitForSeconds(2);
        // Hides the first child so the body vanishes as the puff appears, and the object is
        // destroyed a second later.
        transform.GetChild(0).gameObject.SetActive(false);

        Destroy(Instantiate(puff, transform.position, Quaternion.identity), 1);
        Destroy(gameObject, 1);
    }
    #endregion
}
