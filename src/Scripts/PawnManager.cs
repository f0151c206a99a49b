/*
 * Keeps the pawns in play, gives each one an ActorID and ticks their AI once a frame. Pawns
 * created through Spawn are also recorded as spawned, so Destroyed and DestroyAll send them back
 * to FactoryPawns. Pawns registered only through AddTo are ticked and found, but never destroyed
 * here.
 */
using System.Collections.Generic;
using UnityEngine;

//! registry and ticker of the pawns in play
public class PawnManager : Singleton<PawnManager>
{
    public List<AActor> AllLists { get; protected set; }

    protected List<AActor> spawnedLists = new List<AActor>();           // made by FactoryPawns, given back on Destroyed
    protected List<AActor> tickLists = new List<AActor>();
    /// <summary>
    /// Neither Initialize nor DestroyAll resets this counter, so IDs keep counting up across
    /// rounds.
    /// </summary>
    protected int actorGUID = 100;                                          // the tutorial hard-codes ActorID 99

    public PawnManager()
    {
        AllLists = new List<AActor>();
    }

    public void Initialize()
    {
        // Forgets the pawns without destroying any; DestroyAll is the call that returns spawned
        // pawns to the factory.
        AllLists.Clear();
        spawnedLists.Clear();
    }

    public void DestroyAll()
    {
        for (int i = spawnedLists.Count - 1; i >= 0; --i)
        {
            AActor aActor = spawnedLists[i];
            if (null != aActor)
            {
                FactoryPawns.Instance.DestroyPawn(aActor);
            }
        }
        AllLists.Clear();
        spawnedLists.Clear();
    }

    public void UpdateAll(float deltaTime)
    {
        // Drops destroyed Unity objects, which compare equal to null.
        AllLists.RemoveAll(a => null == a);

        // a tick may kill and destroy pawns: walk a copy
        tickLists.Clear();
        tickLists.AddRange(AllLists);
        for (int i = 0, nums = tickLists.Count; i < nums; ++i)
        {
            AActor aActor = tickLists[i];
            // Dead or inactive pawns stay registered; they are just skipped.
            if (null != aActor && aActor.IsAlive && aActor.gameObject.activeInHierarchy)
            {
                aActor.TickAI(deltaTime);
            }
        }
    }

    public AActor Spawn(int pawnID, int bodyID, Vector3 newPos, Quaternion newRot)
    {
        AActor aActor = FactoryPawns.Instance.CreatePawnByID(bodyID, newPos, newRot);
        if (null != aActor)
        {
            aActor.PawnID = pawnID;     // a pooled pawn keeps its ActorID (AddTo gives one to a new pawn)
            if (!spawnedLists.Contains(aActor))
            {
                spawnedLists.Add(aActor);
            }
            AddTo(aActor);
        }
        return aActor;
    }

    public void AddTo(AActor aActor)
    {
        if (null == aActor)
        {
            return;
        }
        // Only a negative ActorID is replaced, so re-adding a pooled pawn keeps its ID; for
        // example, the first two new pawns get 100 and 101.
        if (0 > aActor.ActorID)
        {
            aActor.ActorID = actorGUID++;
        }
        if (!AllLists.Contains(aActor))
        {
            AllLists.Add(aActor);
        }
    }

    public void Destroyed(AActor aActor)
    {
        AllLists.Remove(aActor);
        // Only a pawn this manager spawned goes back to the factory. A second call finds nothing
        // to remove and does nothing.
        if (spawnedLists.Remove(aActor) && null != aActor)
        {
            FactoryPawns.Instance.DestroyPawn(aActor);
        }
    }

    public AActor FindActor(int actorID)
    {
        // A negative ID is the unassigned value that AddTo replaces, so nothing can match it.
        if (0 > actorID)
        {
            return null;
        }
        for (int i = 0, nums = AllLists.Count; i < nums; ++i)
        {
            AActor aActor = AllLists[i];
            if (null != aActor && aActor.ActorID == actorID)
            {
                return aActor;
            }
        }
        return null;
    }
}
