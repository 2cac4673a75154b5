/*
 * Picks a Realtime Database shard for a match mode and measures round-trip latency to it. A public
 * check method resets the search state and calls nextDataBase. nextDataBase advances databaseId,
 * points the default database at that shard and invokes the checkOnlineDB method of the same
 * number. That method schedules the next nextDataBase call and reads "players". If the shard has
 * room, it stores a free player key and calls dbFounded, which sets dbFoundedbool to end the
 * cycle, reselects the shard, notifies menuManager and starts checkPing. checkPing repeats every
 * 10 seconds and drives the ping bars and warnings.
 */
using UnityEngine;
using Firebase.Database;
using Firebase.Extensions;
using Firebase.Unity.Editor;
using UnityEngine.UI;

public class bandwidthTest : MonoBehaviour {
    /// <summary>
    /// nextDataBase invokes "checkOnlineDB" plus an index by name, so every index in these lists
    /// needs a method of that number; the methods run from 0 to 3.
    /// </summary>
    private string[] databaseOnline = new string[]
   {
        "matchdb-on01",
        "matchdb-on02",
        "matchdb-on03",
        "matchdb-on04"
   };
    private string[] databaseBattle = new string[]
  {
        "matchdb-ba01",
        "matchdb-ba02",
        "matchdb-ba03"
  };
    private string[] databaseTeam = new string[]
   {
     "matchdb-az01",
     "matchdb-b301",
        "matchdb-bt01"
   };
    private string[] databaseRoom = new string[]
    {
            "matchdb-1d01",
        "matchdb-8c01"
    };
    /// <summary>
    /// The shard names above are used as database host names; nextDataBase wraps at the end of each
    /// mode's list.
    /// </summary>
    DatabaseReference reference;
    /// <summary>
    /// Time.time when checkPing sent its latest probe; the read callback subtracts it from the
    /// current time to get the latency.
    /// </summary>
    float lastTime;
    public Text ping;
    /// <summary>
    /// checkPing indexes entries 0 to 2 of these bars.
    /// </summary>
    public GameObject[] pingStatusImage;
    public GameObject gameOver;
    public GameObject pingOver;
    public GameObject inMenuPingHigh;
    public bool InGamePlay;
    public bool dbFoundedbool;
    /// <summary>
    /// Counts probes of 100 ms or more. Only a probe under 50 ms resets it, so probes from 50 to 99
    /// ms leave it unchanged; at 3, checkPing calls highPing.
    /// </summary>
    int pingWarnings = 0;
    /// <summary>
    /// Index into the current mode's list. The check methods set it to -1 so the first increment in
    /// nextDataBase lands on 0.
    /// </summary>
    int databaseId = 0;
    /// <summary>
    /// Selects the list: 0 online, 1 battle, 2 team, 3 room; nextDataBase, dbChange and dbFounded
    /// all switch on it.
    /// </summary>
    int checkDBType = 0;
    /// <summary>
    /// A shard is taken when its "players" child count is below this value; the check methods set
    /// 99, 99, 90 or 80.
    /// </summary>
    int checkLimitSimul;
    public menuManager _menuManager;
    public GameObject noInternet;
    public GameObject canvas;
    public GameObject searchR;
    // Use this for initialization
    void Start () {
        // Only gameplay instances take the current root reference and start the ping loop after 1
        // second; menu instances start it from dbFounded.
        if (InGamePlay)
        {
            reference = FirebaseDatabase.DefaultInstance.RootReference;
            Invoke("checkPing", 1);
        }
    }
	
	// Update is called once per frame
	void Update () {

	}
    /// <summary>
    /// Without internet this only shows the prompt from checkInternet; otherwise it searches the
    /// online list with a limit of 99.
    /// </summary>
    public void checkOnline()
    {
        if (!checkInternet())
        {
            return;
        }
        checkDBType = 0;
        databaseId = -1;
        checkLimitSimul = 99;
        // Cleared so that nextDataBase and the checkOnlineDB callbacks run again after an earlier
        // search ended.
        dbFoundedbool = false;
        nextDataBase();
    }
    public void checkBattle()
    {
        if (!checkInternet())
        {
            return;
        }
        checkDBType = 1;
        databaseId = -1;
        checkLimitSimul = 99;
        dbFoundedbool = false;
        nextDataBase();
    }
    public void checkTeam()
    {
        if (!checkInternet())
        {
            return;
        }
        checkDBType = 2;
        databaseId = -1;
        // Team shards accept fewer players than online or battle shards.
        checkLimitSimul = 90;
        dbFoundedbool = false;
        nextDataBase();
    }
    public void checkRoom()
    {
        if (!checkInternet())
        {
            return;
        }
        checkDBType = 3;
        // The room list has two shards, so only checkOnlineDB0 and checkOnlineDB1 run in this
        // mode.
        checkLimitSimul = 80;
        databaseId = -1;
        dbFoundedbool = false;
        nextDataBase();
    }

    /// <summary>
    /// Builds the host URL from the shard name, sets it on the default app, brings the connection
    /// online and refreshes reference so later writes go to that shard.
    /// </summary>
    void changeDB(string dbname)
    {
        Debug.Log(dbname);
        FirebaseEditorExtensions.SetEditorDatabaseUrl(Firebase.FirebaseApp.DefaultInstance, "https://" + dbname + ".firebaseio.com/");
        FirebaseDatabase.DefaultInstance.GoOnline();
        reference = FirebaseDatabase.DefaultInstance.RootReference;
    }

    /// <summary>
    /// The next shard is scheduled 1 second ahead before the read starts, so the search moves on
    /// unless this read finds room first. The callback stops once any shard has been chosen.
    /// </summary>
    public void checkOnlineDB0()
    {
        Invoke("nextDataBase", 1);
        FirebaseDatabase.DefaultInstance.GetReference("players").GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (dbFoundedbool)
            {
                return;
            }
            if (task.IsFaulted)
            {
                // Handle the error...
                Debug.Log(task.Exception);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                // With a limit of 99 and 42 players the shard is taken; with 99 players it is
                // skipped.
                if (snapshot.ChildrenCount < checkLimitSimul)
                {
                    // Draws keys from 0 to 9999 until one is not already a child of "players",
                    // then saves it as "player".
                    bool searching = true;
                    while (searching) {
                        int rand = Random.Range(0, 10000);
                        if (!snapshot.HasChild(rand + "")) {
                            Debug.Log(rand + "");
                            PlayerPrefs.SetString("player", rand + "");
                            searching = false;
                        }
                    }
                    Debug.Log("DBfounded");
                    // Passes this method's own index rather than databaseId: by the time the read
                    // returns, nextDataBase may already have moved the default database to another
                    // shard.
                    dbFounded(0);
                }
                Debug.Log("players:" + snapshot.ChildrenCount);
            }
        });
    }
    public void checkOnlineDB1()
    {
        // Returns before scheduling anything once a shard is chosen, so the chain of Invoke calls
        // ends here.
        if (dbFoundedbool)
        {
            return;
        }
        Invoke("nextDataBase", 1);

        FirebaseDatabase.DefaultInstance.GetReference("players").GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (dbFoundedbool)
            {
                return;
            }
            if (task.IsFaulted)
            {
                // Handle the error...
                Debug.Log(task.Exception);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                if (snapshot.ChildrenCount < checkLimitSimul)
                {
                    bool searching = true;
                    while (searching)
                    {
                        int rand = Random.Range(0, 10000);
                        if (!snapshot.HasChild(rand + ""))
                        {
                            Debug.Log(rand + "");
                            PlayerPrefs.SetString("player", rand + "");
                            searching = false;
                        }
                    }
                    Debug.Log("DBfounded");
                    dbFounded(1);
                }
                Debug.Log("players:" + snapshot.ChildrenCount);
            }
        });
    }
    public void checkOnlineDB2()
    {
        if (dbFoundedbool)
        {
            return;
        }
        // The third and fourth shards get 3 seconds to answer instead of 1.
        Invoke("nextDataBase", 3);

        FirebaseDatabase.DefaultInstance.GetReference("players").GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (dbFoundedbool)
            {
                return;
            }
            if (task.IsFaulted)
            {
                // Handle the error...
                Debug.Log(task.Exception);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                if (snapshot.ChildrenCount < checkLimitSimul)
                {
                    bool searching = true;
                    while (searching)
                    {
                        int rand = Random.Range(0, 10000);
                        if (!snapshot.HasChild(rand + ""))
                        {
                            Debug.Log(rand + "");
                            PlayerPrefs.SetString("player", rand + "");
                            searching = false;
                        }
                    }
                    Debug.Log("DBfounded");
                    dbFounded(2);
                }
                Debug.Log("players:" + snapshot.ChildrenCount);
            }
        });
    }
    public void checkOnlineDB3()
    {
        if (dbFoundedbool)
        {
            return;
        }
        Invoke("nextDataBase", 3);

        FirebaseDatabase.DefaultInstance.GetReference("players").GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (dbFoundedbool)
            {
                return;
            }
            if (task.IsFaulted)
            {
                // Handle the error...
                Debug.Log(task.Exception);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                if (snapshot.ChildrenCount < checkLimitSimul)
                {
                    bool searching = true;
                    while (searching)
                    {
                        int rand = Random.Range(0, 10000);
                        if (!snapshot.HasChild(rand + ""))
                        {
                            Debug.Log(rand + "");
                            PlayerPrefs.SetString("player", rand + "");
                            searching = false;
                        }
                    }
                    Debug.Log("DBfounded");
                    dbFounded(3);
                }
                Debug.Log("players:" + snapshot.ChildrenCount);
            }
        });
    }

    /// <summary>
    /// Sets the flag first, so pending nextDataBase calls and later read callbacks stop. It then
    /// switches back to the chosen shard, tells the menu, and starts the ping loop that reschedules
    /// itself every 10 seconds.
    /// </summary>
    void dbFounded(int index)
    {
        dbFoundedbool = true;
        Debug.Log("Database selected:" + index);
        switch (checkDBType) {
            case 0:
                changeDB(databaseOnline[index]);
                break;
            case 1:
                changeDB(databaseBattle[index]);
                break;
            case 2:
                changeDB(databaseTeam[index]);
                break;
            case 3:
                changeDB(databaseRoom[index]);
                break;
        }
       _menuManager.databaseSelected();
       checkPing();
    }

    /// <summary>
    /// For battle, with three shards, databaseId runs 0, 1, 2, then wraps to 0; the cycle repeats
    /// until dbFoundedbool is set.
    /// </summary>
    void nextDataBase()
    {
        if (dbFoundedbool)
        {
            return;
        }
        databaseId++;
        switch (checkDBType)
        {
            case 0:
                if (databaseId >= databaseOnline.Length)
                {
                    databaseId = 0;
                }
                break;
            case 1:
                if (databaseId >= databaseBattle.Length)
                {
                    databaseId = 0;
                }
                break;
            case 2:
                if (databaseId >= databaseTeam.Length)
                {
                    databaseId = 0;
                }
                break;
            case 3:
                if (databaseId >= databaseRoom.Length)
                {
                    databaseId = 0;
                }
                break;
        }
        dbChange();
        // For example, databaseId 2 invokes checkOnlineDB2.
        Invoke("checkOnlineDB" + (databaseId), 0);
    }
    /// <summary>
    /// Points the default database at entry databaseId of the current mode's list.
    /// </summary>
    void dbChange()
    {
        switch (checkDBType)
        {
            case 0:
                changeDB(databaseOnline[databaseId]);
                break;
            case 1:
                changeDB(databaseBattle[databaseId]);
                break;
            case 2:
                changeDB(databaseTeam[databaseId]);
                break;
            case 3:
                changeDB(databaseRoom[databaseId]);
                break;
        }
    }

	/// <summary>
	/// Shows the game-over and ping panels unless gameOver is unassigned or the "offline"
	/// preference is 1.
	/// </summary>
	void highPing()
    {
        if (gameOver != null && PlayerPrefs.GetInt("offline") != 1)
        {
            gameOver.SetActive(true);
            pingOver.SetActive(true);
        }
    }
    void showPingBars()
    {
        foreach(GameObject g in pingStatusImage)
        {
            g.SetActive(true);
        }
    }
    /// <summary>
    /// Rescheduling comes first, so the 10-second loop continues even when the probe faults. The
    /// probe writes 1 under a random root key, reads that key back, and times the round trip from
    /// lastTime.
    /// </summary>
    public void checkPing()
    {
        Invoke("checkPing", 10);
        lastTime = Time.time;
        // Random key from 123 to 999999 for this probe.
        int rand = Random.Range(123, 1000000);
        reference.Child(rand + "").SetValueAsync(1);
        FirebaseDatabase.DefaultInstance.GetReference(rand + "").GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
                Debug.Log("faulted");
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                // The probe key is deleted once it has been read.
                reference.Child(rand+"").RemoveValueAsync();
                // For example, 0.12 s gives 120 ms, which falls in the 100–149 band: bars 1 and 2
                // are hidden and a warning is added.
                int pingMs = (int)((Time.time - lastTime) * 1000);
                showPingBars();
                if (pingMs < 50)
                {
                    pingWarnings = 0;
                }
                else if (pingMs < 100)
                {
                    // pingStatusImage needs at least three bars; showPingBars shows them all again
                    // before the bars are hidden.
                    pingStatusImage[2].SetActive(false);
                }
                else if (pingMs < 150)
                {
                    pingStatusImage[1].SetActive(false);
                    pingStatusImage[2].SetActive(false);
                    if (!InGamePlay)
                    {
                        inMenuPingHigh.SetActive(true);
                    }
                    pingWarnings += 1;
                }
                else
                {
                    pingStatusImage[0].SetActive(false);
                    pingStatusImage[1].SetActive(false);
                    pingStatusImage[2].SetActive(false);
                    if (!InGamePlay)
                    {
                        inMenuPingHigh.SetActive(true);
                    }
                    pingWarnings += 1;
                }
                // Three warnings trigger highPing on this probe and on every later one until a
                // probe under 50 ms resets the count.
                if (pingWarnings >= 3)
                {
                    highPing();
                }
                // The last latency is stored in the "ping" preference.
                PlayerPrefs.SetFloat("ping", pingMs);
                ping.text = "Ping: " + pingMs + "ms";
            }
        });
        
    }
    /// <summary>
    /// Returns true unless the network is NotReachable. In that case it hides searchR, creates the
    /// noInternet prompt under canvas and returns false.
    /// </summary>
    bool checkInternet()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            searchR.SetActive(false);
            GameObject prompt = Instantiate(noInternet);
            prompt.transform.parent = canvas.transform;
        }
        else
        {
            return true;
        }
        return false;
    }
}
