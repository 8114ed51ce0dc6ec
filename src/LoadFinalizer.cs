/*
 * Runs one full garbage collection when this component first starts.
 */
using UnityEngine;


public class LoadFinalizer : MonoBehaviour {

	void Start() {
		System.GC.Collect();
	}

}
