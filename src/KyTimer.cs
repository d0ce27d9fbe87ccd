/*
 * Logs the frame time in both Update and FixedUpdate on every call, so the two timings can be
 * compared.
 */
using UnityEngine;

public class KyTimer : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log("Update : " + Time.deltaTime);
	}
	
	void FixedUpdate () {
		Debug.Log("FixedUpdate : " + Time.deltaTime);
	}
}
