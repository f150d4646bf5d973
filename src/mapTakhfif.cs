/*
 * Clickable prop that plays one of three animations and clips in turn, with a one-second lockout
 * between clicks, and pays one coin on the seventh accepted click.
 */
using UnityEngine;
using UnityEngine.UI;

public class mapTakhfif : MonoBehaviour 
{
	/// <summary>
	/// Static, so clicks on any instance count together and the count survives scene loads. The
	/// coin comes only when the count equals 7, so it is paid once per app run.
	/// </summary>
	static int clickedTimes;
	int nextAnim = 1;

	bool clicked;

	public AudioClip[] audioClips;

	public GameObject coinPrefab;

	void OnMouseDown()
	{
		if(!clicked)
		{
			GetComponent<Animator>().CrossFade("takhfif"+nextAnim,0);
			// nextAnim runs from 1 to 3, so audioClips needs at least three entries.
			GetComponent<AudioSource>().clip = audioClips[nextAnim-1];
			GetComponent<AudioSource>().Play();
			nextAnim++;

			if(nextAnim > 3)
			{
				nextAnim = 1;
			}

			clicked = true;
			Invoke("reset",1f);

			clickedTimes++;

			if(clickedTimes == 7)
			{
				GiveCoin();
			}
		}
	}

	void reset()
	{
		clicked = false;
	}

	void GiveCoin()
	{
		GameObject newCoin = Instantiate(coinPrefab, transform.position, Quaternion.identity);

		newCoin.GetComponent<Animator>().CrossFade("Get2",0);

		PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins")+1);

		// Writes the new saved balance into the label found by the name CoinText.
		GameObject.Find("CoinText").GetComponent<Text>().text = "" + PlayerPrefs.GetInt("coins");

		Destroy(newCoin.gameObject,2);
	}
}
