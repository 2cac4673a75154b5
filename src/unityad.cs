/*
 * Shows ads in the menu. Start initializes the ads service and, if the "ingame" flag is 1, may
 * play a rewarded video before clearing that flag. Each frame the ad button is shown or hidden by
 * ad readiness. A finished rewarded video adds 500 coins.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class unityad : MonoBehaviour
{
    public GameObject AdsBtn;
    // Start is called before the first frame update
    void Start()
    {
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
        if(PlayerPrefs.GetInt("ingame") == 1)
        {
            if (Advertisement.IsReady())
            {
                if (Random.Range(0, 1) == 0)
                {
                    Advertisement.Show("rewardedVideo");
                }
            }
            PlayerPrefs.SetInt("ingame", 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Advertisement.IsReady())
        {
            AdsBtn.SetActive(true);
        }
        else
        {
            AdsBtn.SetActive(false);
        }
    }

    public void showAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = callBk;
        Advertisement.Show("rewardedVideo", options);
    }

    void callBk(ShowResult res)
    {
        // A skipped or failed video grants nothing.
        if (res == ShowResult.Finished)
        {
            PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") + 500);
            // This uses the static coinCalc._calc, so a coinCalc must have run Start in the scene
            // before the callback fires.
            coinCalc._calc.updateCoin();
        }
    }
}
