using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the saved "coin" balance; _calc lets other scripts refresh the label without holding a
/// reference.
/// </summary>
public class coinCalc : MonoBehaviour
{
    public Text cointx;


    public static coinCalc _calc;
    // Start is called before the first frame update
    void Start()
    {
        _calc = this;
        updateCoin();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void addCoin(int value)
    {
        // Missing key reads as 0, so the first add starts from zero.
        PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + value);
        updateCoin();
    }

    public void updateCoin()
    {
        cointx.text = PlayerPrefs.GetInt("coin").ToString();
    }
}
