/*
 * Stores a team name and switches the whole game object on or off.
 */
using UnityEngine;

public class TeamInfoComponent : MonoBehaviour
{

    public string TeamName { get; protected set; }


    public void SetName(string name)
    {
        TeamName = name;
    }

    public void SetEnable(bool isEnable)
    {
        gameObject.SetActive(isEnable);
    }
}
