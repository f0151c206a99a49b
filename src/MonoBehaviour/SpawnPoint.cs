/*
 * Marks a spawn area on the ground plane. GetSpawnPos picks a random point within Radius of the
 * object at its own height, and InRange tests a point against that radius ignoring height.
 */
using UnityEngine;

//! 出生点 (scene object): players spawn inside Radius, drops keep out of it
public class SpawnPoint : MonoBehaviour
{
    [SerializeField]
    protected bool isPrimary = true;
    [SerializeField]
    protected int teamID = 0;
    [SerializeField]
    protected float Radius = 1.0f;

    public bool IsPrimary { get { return isPrimary; } }
    public int TeamID { get { return teamID; } }
    public Vector3 Location { get { return transform.position; } }

    public Vector3 GetSpawnPos()
    {
        Vector2 circle = Random.insideUnitCircle * Radius;
        return Location + new Vector3(circle.x, 0.0f, circle.y);
    }

    public bool InRange(Vector3 pos)
    {
        return (pos - Location).Size2D() <= Radius;
    }
}
