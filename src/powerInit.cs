/*
 * Shows a buyable power as bought or not, based on a PlayerPrefs flag keyed by id. OnEnable reads
 * the flag each time the object is enabled and toggles plus and tik. OnClick asks
 * mapManager.CanBuy with price and, on success, stores the flag and shows the bought state.
 */
using UnityEngine;
using UnityEngine.UI;
using Backtory.Core.Public;

public class powerInit : MonoBehaviour
{
    public int id;
    public int price;
    public GameObject plus;
    public GameObject tik;

    // Use this for initialization
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);

    }

    private void OnEnable()
    {
        if (plus == null)
        {
            // When plus and tik are not assigned, fixed child slots are used: child 1 for plus and
            // child 3 for tik; child 0 is hidden once the power is bought.
            plus = transform.GetChild(1).gameObject;
        }
        if (tik == null)
        {
            tik = transform.GetChild(3).gameObject;
        }
        // The key is "hasPower" followed by id, such as hasPower2; any value other than 1,
        // including the default 0, shows the unbought state.
        if (PlayerPrefs.GetInt("hasPower" + id) == 1)
        {
            plus.SetActive(false);
            tik.SetActive(true);
            GetComponent<Button>().enabled = false;
            transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {

            plus.SetActive(true);
            tik.SetActive(false);
        }

    }

    void OnClick()
    {
        Debug.Log("OnClick");
        if (FindObjectOfType<mapManager>().CanBuy(price))
        {
            PlayerPrefs.SetInt("hasPower" + id,1);
            plus.SetActive(false);
            tik.SetActive(true);
            GetComponent<Button>().enabled = false;
            transform.GetChild(0).gameObject.SetActive(false);
        }
    }
}
