using UnityEngine;

public class LabelScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// This forces the text size on the TextMesh of this object at start.
		this.gameObject.GetComponent<TextMesh> ().fontSize = 100;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
