/*
 * Loads the map scene asynchronously on start, with a coroutine that yields each frame until the
 * load is done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour {

	void Start () {
		StartCoroutine(LoadNewScene());	
	}
	
	void Update () {
		
	}

	IEnumerator LoadNewScene() {
		AsyncOperation async = SceneManager.LoadSceneAsync("map");

		while ( !async.isDone ) {
			yield return null;
		}
	}

}
