using UnityEngine;
using UnityEngine.UI;


public class faconverter : MonoBehaviour {


	public Text txt;
	// Use this for initialization
	void Start () {
		// Converts once at Start; later text changes are not reshaped.
		txt.text = Fa.faConvert(txt.text);
	}
}
