/*
 * A MonoBehaviour whose Start and Update hooks both have empty bodies.
 */
using UnityEngine;

public class BuffComp_InnerFire : MonoBehaviour
{

	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}
}
