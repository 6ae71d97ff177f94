/*
 * After the tutorial, shows the first child with a stored link, requesting that link from a web
 * form until a non-empty reply arrives and is cached.
 */
using System.Collections;
using UnityEngine;

public class NewGameLink : MonoBehaviour {

	private string device = "Android"; 

	// Use this for initialization
	void Start () {
		if (PlayerPrefs.GetString ("TutorialEnd") != "yes") {
			return;
		} 
		if (PlayerPrefs.GetInt ("GameDone") == 1) {
			transform.GetChild (0).gameObject.SetActive (true);
		} else {
			StartCoroutine ("ToServer");
		}
	}

	IEnumerator ToServer(){

		WWWForm form = new WWWForm();
		form.AddField(device,"link");
		using WWW www = new WWW("https://games.example/newgames/tactics/game.php",form);
		yield return www;
		if (www.error != null)
			yield break;
		// Any non-empty reply is stored as the link and sets GameDone, so later starts skip the
		// request.
		if(www.text != string.Empty){
			print ("Get link to server!");
			transform.GetChild (0).gameObject.SetActive (true);
			PlayerPrefs.SetInt ("GameDone", 1);
			PlayerPrefs.SetString ("LinkToStore", www.text);
		}
	}
	public void BtnToNewGame(){
		Application.OpenURL (PlayerPrefs.GetString ("LinkToStore"));
	}
}
