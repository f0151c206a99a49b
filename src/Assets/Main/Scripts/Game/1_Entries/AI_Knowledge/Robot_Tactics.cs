using UnityEngine;
using PathFinder2D;

public class Robot_Tactics
{

}
