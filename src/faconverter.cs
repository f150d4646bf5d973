using UnityEngine;
using UnityEngine.UI;


public class faconverter : MonoBehaviour {


	public Text txt;
	// Use this for initialization
	void Start () {
		// Converts once at Start; later text changes are not reshaped.
		string Text_To_Draw = Fa.faConvert(txt.text);
		txt.text = Text_To_Draw;
	}
}
