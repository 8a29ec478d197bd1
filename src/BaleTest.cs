/*
 * Holds a SpringJoint reference; its Unity callbacks have empty bodies.
 */
using UnityEngine;

public class BaleTest : MonoBehaviour {
	public SpringJoint SJ;
	void Start () {
	}

	void Update () {
    }
	void OnTriggerEnter(Collider other){
	}
	void OnTriggerExit(Collider other){
	}
}
