using UnityEngine.UI;
using UnityEngine;

public class FaConvertor : MonoBehaviour
{
    public string txt;
    // Start is called before the first frame update
    void Start()
    {
        // Converts the inspector text once on start, so later edits to txt are not shown.
        gameObject.GetComponent<Text>().text = System.Collections.Fa.faConvert(txt);
    }
}
