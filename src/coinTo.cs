/*
 * Animates a coin reward counting up on a Text and adds the reward to the saved coin total. toCoin
 * stores the target, saves the coins and starts counting 0.5 s later. toCoinDouble saves the same
 * amount again and doubles the target, and counting carries on from the current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class coinTo : MonoBehaviour
{
    public Text coinTx;
    int to;
    int toval;
    public bool begin;
    void Start()
    {

    }

    void Update()
    {
        if (!begin)
        {
            return;
        }
        // The count rises by 5 per frame, and the else branch clamps any overshoot. For a target
        // of 42 the display reads 40, then 45, then 42.
        if (toval > to)
        {
            to += 5;
            coinTx.text = to.ToString();
        }
        else
        {
            to = toval;
            coinTx.text = to.ToString();
        }
    }

    public void toCoin(int value)
    {
        toval = value;
        Invoke("beginTrue", 0.5f);
        PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + value);
    }

    public void toCoinDouble()
    {
        PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + toval);
        toval += toval;
        Invoke("beginTrue", 0.5f);
    }

    public void beginTrue()
	{
        begin = true;
	}
}
