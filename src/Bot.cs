/*
 * Drives a navmesh creature around the player with a three-state machine. Init places it on ground
 * and wires its reactions: damage makes it coward or agressive, and destruction unregisters it and
 * awards experience. isActive, rechecked every ten seconds from player distance, starts the
 * wandering and target-search coroutines. Update chases, attacks and flees each frame, while the
 * timed coroutines switch states and use timeRun to give up a chase.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System;
using UnityEngine.Serialization;
using UniRx;

public class Bot : MonoBehaviour
{
    private MainController main;
    [Header("Info")]
    public SceneObject so;
    public Attackable attacable;
    public SpawnZone spawnZone;
    [Header("Control")]
    public NavMeshAgent agent;
    public Transform mouthTrans;
    [Header("Settings")]
    public float atackDamage;
    public float atackRange;
    public float atackFrequencyTime;
    public float speedMove;
    public float speedMoveRun;
    public float targetFindDistance;
    public float missingTargetTime;
    public float stepDistance;
    public float activeDistance;
    [Range(0f, 1f)]
    public float kMobility;
    public bool notLeaveSelfZone;
    public bool isCoward = false;
    public bool isAgressive = false;
    public BoolReactiveProperty isActive;
    public enum BotState { normal, agressive, coward }
    public BotState state = BotState.normal;
    private float maxHP;
    public float XP;
    [Header("Anima")]
    public Animator anim;
    public float timeAnimAtack;
    private bool coolDownActive = false;
    /// <summary>
    /// Seconds an agressive bot has spent still out of close range; once it reaches
    /// missingTargetTime the timed checks return the bot to normal, and it is reset on entering
    /// agressive or reaching the player.
    /// </summary>
    private float timeRun;
    [Header("Sound")]
    public AudioSource audioSorce;

    /// <summary>
    /// Loops until a ray from above lands on the ground layer, retrying from random positions.
    /// </summary>
    public Vector3 LaunchRayGround()
    {
        RaycastHit hit;
        Vector3 start = transform.position;
        while (true) {
            if (Physics.Raycast(start, Vector3.down, out hit, 1000))
            {
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("ground"))
                {
                    return hit.point;
                }
                else
                {
                    start = main.randPos();
                }
            }
            else
            {
                start = main.randPos();
            }
        }
    }
    /// <summary>
    /// Needs attacable, spawnZone and isActive assigned first; maxHP is sampled before the HP
    /// subscription, so the current value that subscription receives at once is filtered out.
    /// </summary>
    public void Init()
    {
        main = MainController.Instance;
        maxHP = attacable.HP.Value;
        transform.position = LaunchRayGround();
        agent.enabled = true;
        agent.speed = speedMove;
        // Death handling: the bot leaves its zone and the controller list, which destroys it after
        // a delay, then stops its coroutines and agent and grants XP.
        attacable.isDestroy.Where(b => b == true).Subscribe(_ => {
            spawnZone.spawnList.Remove(this);
            main.botController.DestroyBot(this);
            isActive.Value = false;
            anim.SetTrigger("isDeath");
            StopAllCoroutines();
            agent.SetDestination(transform.position);
            agent.enabled = false;
            main.xp.Value += XP;
            MessageQueue.Add(new Message("Add " + XP + " exp"));
        }).AddTo(this);
        // Every HP change after damage, not only the first, re-enters the state; bots without
        // isAgressive also start crtTargetAtack so their chase can time out.
        attacable.HP.Where(value => value != maxHP && !attacable.isDestroy.Value).Subscribe(_ => {
            if (isCoward)
            {
                changeState(BotState.coward);
            }
            else
            {
                changeState(BotState.agressive);
                if (!isAgressive)
                {
                    StartCoroutine(crtTargetAtack());
                }
            }
        }).AddTo(this);
        isActive.Subscribe(b =>
        {
            if (b)
            {
                anim.enabled = true;
                startCrt();
            }
            else
            {
                if (attacable.HP.Value > 0) anim.enabled = false;
            }
        }).AddTo(this);
        StartCoroutine(crtCheckActive());
    }

    void startCrt()
    {
        StartCoroutine(crtRandomMove());
        if (isAgressive)
        {
            StartCoroutine(crtFindTargetAtack());
        }
    }

    /// <summary>
    /// Only speed and timeRun change here; behaviour per state lives in Update.
    /// </summary>
    public void changeState(BotState st)
    {
        state = st;
        switch (st)
        {
            case BotState.normal:
                agent.speed = speedMove;
                break;
            case BotState.agressive:
                agent.speed = speedMoveRun;
                timeRun = 0;
                break;
            case BotState.coward:
                agent.speed = speedMoveRun;
                break;
        }
    }

    /// <summary>
    /// Every five seconds while active, a player within targetFindDistance makes the bot agressive,
    /// resetting timeRun; otherwise a chase that has run missingTargetTime ends. The loop stops
    /// when isActive goes false and is restarted by startCrt.
    /// </summary>
    IEnumerator crtFindTargetAtack()
    {
        while (isActive.Value)
        {
            if (DistanceToPlayer() <= targetFindDistance)
            {
                changeState(BotState.agressive);
            }
            else
            {
                if (timeRun >= missingTargetTime)
                {
                    changeState(BotState.normal);
                }
            }
            yield return new WaitForSeconds(5);
        }
    }

    IEnumerator crtTargetAtack()
    {
        while (state == BotState.agressive)
        {
            if (timeRun >= missingTargetTime)
            {
                changeState(BotState.normal);
            }
            yield return new WaitForSeconds(2.5f);
        }
    }

    IEnumerator crtRandomMove()
    {
        while (isActive.Value)
        {
            anim.SetFloat("IdleType", UnityEngine.Random.value);
            if (UnityEngine.Random.value <= kMobility && state == BotState.normal) agent.SetDestination( MoveRandomPosition(stepDistance) );
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Never exits; a bot beyond activeDistance becomes inactive at the next ten-second check,
    /// which ends the other loops.
    /// </summary>
    IEnumerator crtCheckActive()
    {
        while (true)
        {
            if (DistanceToPlayer() <= activeDistance)
            {
                isActive.Value = true;
            }
            else
            {
                isActive.Value = false;
            }
            yield return new WaitForSeconds(10);
        }
    }

    /// <summary>
    /// Offsets X and Z independently by up to range, from the bot itself or, with notLeaveSelfZone,
    /// from a random point in its spawn zone; range 3 gives a 6 by 6 square, with Y kept at the
    /// base point's height.
    /// </summary>
    public Vector3 MoveRandomPosition(float range)
    {
        if (!notLeaveSelfZone)
        {
            return transform.position + new Vector3(UnityEngine.Random.Range(-range, range), 0, UnityEngine.Random.Range(-range, range));
        }
        else
        {
            return spawnZone.GetRndPointInZone() + new Vector3(UnityEngine.Random.Range(-range, range), 0, UnityEngine.Random.Range(-range, range));
        }
    }

    public float DistanceToPlayer()
    {
        return Vector3.Distance(transform.position, main.player.transform.position);
    }

    public float DistanceMouthToPlayer()
    {
        return Vector3.Distance(mouthTrans.position, main.player.transform.position);
    }

    /// <summary>
    /// Damage lands timeAnimAtack seconds after the start and the cooldown clears
    /// atackFrequencyTime after it; with 0.5 and 1.5, the hit comes at 0.5 s and the next attack is
    /// allowed at 1.5 s. isDestroy is rechecked before damage so a bot that dies mid-swing deals
    /// none.
    /// </summary>
    IEnumerator crtAtack()
    {
        coolDownActive = true;
        anim.SetFloat("AtackType", UnityEngine.Random.value);
        if (!attacable.isDestroy.Value)
        {
            anim.SetTrigger("isAtack");
            if (audioSorce != null) audioSorce.Play();
        }
        yield return new WaitForSeconds(timeAnimAtack);
        if (!attacable.isDestroy.Value) 
            main.hp.Value -= atackDamage;
        yield return new WaitForSeconds(atackFrequencyTime - timeAnimAtack);
        coolDownActive = false;
    }

    void Update()
    {
        if (isActive.Value)
        {
            if (state == BotState.agressive)
            {
                // The bot closes in until its mouth is within 70% of atackRange, so it stops
                // inside reach; with atackRange 2 it halts at 1.4 and can strike anywhere up to 2.
                if (DistanceMouthToPlayer() >= atackRange * 0.7f)
                {
                    timeRun += Time.deltaTime;
                    agent.SetDestination(main.player.transform.position);
                }
                else
                {
                    timeRun = 0;
                    agent.SetDestination(transform.position);
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(main.player.transform.position - transform.position), 0.1f);
                }
                if (!coolDownActive && DistanceMouthToPlayer() <= atackRange)
                {
                    StartCoroutine(crtAtack());
                }
            }
            else if (state == BotState.coward)
            {
                // Heads for the point one player-to-bot offset further away, and calms down once
                // at least 30% of activeDistance from the player.
                agent.SetDestination(transform.position + (transform.position - main.player.transform.position));
                if (DistanceToPlayer() >= activeDistance * 0.3f) changeState(BotState.normal);
            }
            anim.SetFloat("Speed", GetSpeed());
        }
    }

    /// <summary>
    /// Squared ratio of current to top speed for the animator: velocity 2 at speed 4 gives 0.25.
    /// </summary>
    float GetSpeed()
    {
        return (agent.velocity.magnitude / agent.speed) * (agent.velocity.magnitude / agent.speed);
    }


}
