/*
 * Keeps a static list of the enabled way points and picks one of them at random.
 */
using System.Collections.Generic;
using UnityEngine;

//! 巡逻点 (scene object): explore destinations of the robots
public class WayPoint : MonoBehaviour
{
    protected static List<WayPoint> AllWayPoints = new List<WayPoint>();

    void OnEnable()
    {
        if (!AllWayPoints.Contains(this))
        {
            AllWayPoints.Add(this);
        }
    }

    void OnDisable()
    {
        AllWayPoints.Remove(this);
    }

    public static WayPoint FindRandomWayPoint(WayPoint exclude)
    {
        // Drops entries whose objects were destroyed without being disabled first.
        AllWayPoints.RemoveAll(w => null == w);
        int nums = AllWayPoints.Count;
        if (0 == nums)
        {
            return null;
        }

        int index = Random.Range(0, nums);
        // Shifting by 1 to nums - 1, modulo nums, always lands on another entry. With a single way
        // point, exclude itself is returned.
        if (AllWayPoints[index] == exclude && 1 < nums)
        {
            index = (index + Random.Range(1, nums)) % nums;
        }
        return AllWayPoints[index];
    }
}
