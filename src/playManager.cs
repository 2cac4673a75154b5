/*
 * Reads hardware keys each frame. Home or Menu calls firebaseSyncPlayers._fbsp.appClosed during
 * play, or menuManager._menuManager.deletePlayerUnique in the menu, without quitting. Two Escape
 * releases within 0.3 seconds make the same call and then quit; exitCount counts the releases, and
 * disableDoubleClick resets it and hides the prompt.
 */
using UnityEngine;
public class playManager : MonoBehaviour {

    public bool inmenu;
    public GameObject doubleClick;

    /// <summary>
    /// Escape releases inside the current 0.3-second window.
    /// </summary>
    uint exitCount;

    void Start () {
	}
	
	// Update is called once per frame
	void Update () {

        if (Input.GetKeyDown(KeyCode.Home))
        {
            if (!inmenu)
            {
                firebaseSyncPlayers._fbsp.appClosed();
            }
            else
            {
                menuManager._menuManager.deletePlayerUnique();
            }
        }
        if (Input.GetKeyDown(KeyCode.Menu))
        {
            if (!inmenu)
            {
                firebaseSyncPlayers._fbsp.appClosed();
            }
            else
            {
                menuManager._menuManager.deletePlayerUnique();
            }
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            exitCount++;
            if (doubleClick != null)
            {
                doubleClick.SetActive(true);
            }
            // Only the first release schedules the reset, so the window starts at that release; a
            // second release inside it makes exitCount 2.
            if (!IsInvoking("disableDoubleClick"))
            {
                Invoke("disableDoubleClick", 0.3f);
            }
        }
        // Checked every frame. The pending reset is cancelled before quitting.
        if (exitCount == 2)
        {
            if (!inmenu)
            {
                firebaseSyncPlayers._fbsp.appClosed();
            }
            else
            {
                menuManager._menuManager.deletePlayerUnique();
            }
            CancelInvoke("disableDoubleClick");
            Application.Quit();
        }
	}
    void hideDoubleClick()
    {
        if (doubleClick != null)
        {
            doubleClick.SetActive(false);
        }
    }
    /// <summary>
    /// Runs 0.3 s after the first release and clears the count.
    /// </summary>
    void disableDoubleClick()
    {
        exitCount = 0;
        hideDoubleClick();
    }

    // Social Media Links and Rate Me Button.
    public void fb()
    {
        // Opens an external page in the system browser; rateMe and gmai below do the same.
        Application.OpenURL("https://www.facebook.com/example-team-page/");
    }
    public void gmai()
    {
        Application.OpenURL("https://facebook.com/example.developer");
    }
    public void rateMe()
    {
        Application.OpenURL("https://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID");
    }
}
