/*
 * Singleton holding a loading object and an Image whose fill amount Fill sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class Progress : MonoBehaviour {
	public static Progress instance {get; set;}
	// Use this for initialization
	void Start () {
		instance = this;
	}

	public GameObject load;

	public Image fill;

	public void Fill(float c){
		fill.fillAmount = c;
	}
}
