/*
 * Actor type that adds nothing to AActor's health and damage behaviour.
 */
using UnityEngine;

public class AObstacle : AActor
{

}
