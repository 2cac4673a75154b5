/*
 * Offers an in-game ad that doubles the match reward. The button is shown only online and when an
 * ad is ready. A finished video calls coins.toCoinDouble and clears the "ingame" flag.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class unityadGame : MonoBehaviour
{
    public GameObject btns;
    public coinTo coins;
    // Start is called before the first frame update
    void Start()
    {
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
    }

    void OnEnable()
    {
        if (PlayerPrefs.GetInt("offline") == 1)
        {
            // Offline games never show the button. Nothing here hides it once it is shown.
            return;
        }
        if (Advertisement.IsReady())
        {
            btns.SetActive(true);
        }
    }

    void Update()
    {
    }

    public void showAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = callBk;
        Advertisement.Show("rewardedVideo", options);
    }

    void callBk(ShowResult res)
    {
        if (res == ShowResult.Finished)
        {
            coins.toCoinDouble();
            // Clearing the flag here means the menu's unityad will not play another video on its
            // next Start.
            PlayerPrefs.SetInt("ingame", 0);
        }
    }
}
