/*
 * A cooldown overlay for its parent Button. SetTimer starts a cooldown scaled by CD_multiplier.
 * Each LateUpdate then disables the button and fills this Image by the remaining fraction until
 * Time.time passes the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class btnCd : MonoBehaviour {

	public float timer;
	public float duration;
	public float startTimer;
	private Button button;
	public int water;
	public int energy;
    
    public float CD_multiplier = 1f;

	void Start()
	{
		button = transform.parent.GetComponent<Button> ();
	}

	void LateUpdate () 
	{
        if (timer > Time.time)
        {
            GetComponent<Image>().enabled = true;
            button.interactable = false;
        }
        else
        {
            button.interactable = true;
        }
		// The fill drops from 1 to 0 over the cooldown; later negative values are clamped to zero
		// by Image.
		GetComponent<Image> ().fillAmount = (timer - Time.time) / duration;
	}

	public void SetTimer(float xTime) {
		duration = xTime * CD_multiplier;
		startTimer = Time.time;
		timer = Time.time + duration;
	}
}
