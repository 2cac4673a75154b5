using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Revive countdown: ten seconds, or five after setTime5, then either game over or a reset through
/// _health.
/// </summary>
public class ressurect : MonoBehaviour {

    public Text timer;
    bool autoRevive;

    public GameObject GameOver;
    public GameObject heart;
    public GameObject ress;
    public GameObject ress1;
    public health _health;
    int tim = 10;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}
    /// <summary>
    /// Restarts from 10 every time the panel is shown; the heart count in PlayerPrefs decides which
    /// revive option is visible.
    /// </summary>
    void OnEnable()
    {
        if (heart == null)
        {
            return;
        }
        tim = 10;
        int hearts = PlayerPrefs.GetInt("heart");
        timer.text = "10";
        if (hearts > 0)
        {
            heart.SetActive(true);
            ress.SetActive(true);
            ress1.SetActive(false);
        }
        else
        {
            heart.SetActive(false);
            ress.SetActive(false);
            ress1.SetActive(true);
        }
        repeat();
    }
    /// <summary>
    /// autoRevive stays true from here on, so a later countdown that runs out calls reset instead of
    /// showing game over.
    /// </summary>
    public void setTime5()
    {
        tim = 5;
        autoRevive = true;
        timer.text = "5";
        // A pending invoke from OnEnable is cancelled first, so only one chain ticks.
        CancelInvoke("repeat");
        repeat();
    }
    void repeat()
    {
        // Stops the chain once the panel is hidden, since Invoke still fires on an inactive
        // object.
        if (!gameObject.activeSelf)
        {
            return;
        }
        tim--;
        // The displayed number reaches 0 one second before this branch runs, so a start of 10
        // gives about 11 ticks.
        if (tim < 0)
        {
            timer.text = "0";
            if (autoRevive)
            {
                _health.reset();
            }
            else { 
                GameOver.SetActive(true);
            }
            gameObject.SetActive(false);
            CancelInvoke("repeat");
        }
        else
        {
            timer.text = "" + tim;
            Invoke("repeat", 1);
        }
    }
}
