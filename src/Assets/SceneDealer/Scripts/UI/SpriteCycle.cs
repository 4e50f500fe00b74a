using UnityEngine;
using System.Collections.Generic;

public class SpriteCycle : MonoBehaviour {
    public List<GameObject> sprites;
    public float interval;
    private int index;
    private float timer;

    void Start() {
        index = Random.Range(0, sprites.Count);
        sprites[index].SetActive(true);
	}
	    
    void Update() {
        timer += Time.deltaTime;
        if (timer > interval) {
            timer = 0;
            sprites[index].SetActive(false);
            index++;
            if (index >= sprites.Count) {
                index = 0;
            }
            sprites[index].SetActive(true);
        }
	}
}
