/*
 * MonoBehaviour with empty Start and Update; attaching it changes nothing.
 */
using UnityEngine;

public class EnumHasFlagCheck : MonoBehaviour {

	void Start () 
    {
	    
	}
	
	void Update () 
    {
	    
	}
}
