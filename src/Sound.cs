/*
 * Inspector-editable clip settings, with volume and pitch sliders limited to 0–1.
 */
using UnityEngine;

[System.Serializable]
public class Sound {
	public string name;
	public AudioClip clip;

	[Range(0f,1f)]
	public float volume;
	[Range(0f,1f)]
	public float pitch;

	public bool loop;

	[HideInInspector]
	public AudioSource source;
}
