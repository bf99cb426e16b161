/*
 * Component with no behaviour; its Start and Update bodies are empty.
 */
using UnityEngine;

public class HorizontalSpawnPoint : MonoBehaviour {
    


    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
