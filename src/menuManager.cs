/*
 * Runs the main menu: player name, arena choice, offline play, and Firebase Realtime Database
 * matchmaking for solo, battle, public five-versus-five, private team and custom room modes. The
 * search and create methods run in two phases: the first call shows searchR, stores its own name
 * in functionName and asks _bandwidth for a check. databaseSelected, when called, connects and
 * invokes that name again, and the now-visible panel sends it to the branch that reads or writes
 * rooms. Each room is a node under a pool key holding player records plus marker keys; handlers
 * attached through listen redraw slot panels and start the match when sides fill or an Invoke
 * countdown ends. The chosen pool, room, player key, team and mode flags reach scene 1 through
 * PlayerPrefs, and deletePlayerUnique undoes listeners, timers and entries on leaving.
 */
using Firebase;
using Firebase.Database;
using Firebase.Extensions;
using Firebase.Unity.Editor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class menuManager : MonoBehaviour
{
    /// <summary>
    /// Root used for every room and players write. databaseSelected sets it, and so do JoinRoom and
    /// JoinTeam when the code suffix matches. deletePlayerUnique clears it on its non-host path, so
    /// any write path needs one of those steps first.
    /// </summary>
    DatabaseReference reference;
    /// <summary>
    /// Static handle to the running instance, set in Start.
    /// </summary>
    public static menuManager _menuManager;
    #region objs
    public GameObject noInternet;
    public GameObject canvas;
    public GameObject searchR;
    public GameObject lock1;
    public GameObject lock2;
    public GameObject room5ga;
    public GameObject team5ga;
    public GameObject joinTeam;
    public GameObject joinTeamAlert;
    public GameObject joinRoom;
    public GameObject joinRoomAlert;
    public GameObject team5vs5Ga;
    public GameObject team1_5vs;
    public GameObject team2_5vs;
    public GameObject battleRoom;

    public GameObject startingGo;
    #endregion
    #region InputField
    public InputField nameInp;
    public InputField roomInput;
    public InputField teamInput;
    string playerN;
    /// <summary>
    /// Pool that inpValChanged draws one random entry from when the name field is empty.
    /// </summary>
    string[] namelist = { "Dena", "Orja", "Hasd", "HHe", "Lemeenede", "Odaio", "JJas", "Sanke", "Mechdu", "Hasu", "Jania", "Jack", "Rolly", "Kakc", "Killer","Elijah", "Aiden", "Logan", "Matthew", "Lucas", "Jackson", "David", "Dylan", "Henry","Andrew", "Isaac", "Caleb", "Nathan", "Landon" };
   
    #endregion
    #region rooms
    /// <summary>
    /// Arena panels indexed by locat; next and prev hide the panel at the old index and show the
    /// one at the new index.
    /// </summary>
    public GameObject[] rooms;
    /// <summary>
    /// Titles written to stat for the same indices 0 to 2 as rooms.
    /// </summary>
    string[] roomList = { "Begginer Arena", "Master Arena", "God Arena" };
    /// <summary>
    /// locat is the arena index, kept within 0..2 by next and prev. limitMaster and limitGod are
    /// the values the stored best score must exceed to unlock the master and god arenas.
    /// </summary>
    public int locat; public int limitMaster; public int limitGod;
    public Text stat;
    public Text best;
    public Text last;
    #endregion
    #region team5v5Texts
    public Text teamName;
    public Text name1;
    public Text name2;
    public Text name3;
    public Text name4;
    public Text name5;

    public Text battleTimeCounterTxts;
    public Text teamTimeCounterTxts;

    /// <summary>
    /// Rows of the public five-versus-five panel: indices 0 to 4 show team 1 and 5 onward show team
    /// 2. team5vs5OnlineImage holds the hero icon for the same index, and team5, room5 and battle
    /// pair with their image arrays the same way.
    /// </summary>
    public Text[]team5vs5;
    public Text[] battle;
    public Text[] team1;
    public Text[] team2;
    public Text[] team3;
    public Text[] team5;
    public Text[] room5;
    public Image[] team5vs5OnlineImage;
    public Image[] battleRoyaleImage;
    public Image[] createTeamImage;
    public Image[] CreateRoomImage;
    public Sprite[] heroIcons;
    public Sprite nullIcon;

    /// <summary>
    /// Side sizes from the latest room5vs5 snapshot, read by ChangeTeaminRoom to refuse a move into
    /// a full side.
    /// </summary>
    public int roomT1; public int roomT2;
    #endregion
    /// <summary>
    /// 0 means no team yet: searchRoom5vs5 balances sides only in that case, and deletePlayerUnique
    /// puts it back to 0.
    /// </summary>
    public int myTeam;
    /// <summary>
    /// Seconds left on the start countdown. The timer methods decrement it once per call, and the
    /// room handlers set it back to 10.
    /// </summary>
    public int timeCounter;
    /// <summary>
    /// Player count from the latest snapshot; a countdown that reaches zero starts the game only
    /// when this is above 1.
    /// </summary>
    public int roomMateCounter;
    bool host;
    /// <summary>
    /// Gates eventAddedTeam5vs5 and changeTeam. createTeam5vs5 and JoinTeam set it, and cancelTeam
    /// and cancelTeam5vs5 clear it.
    /// </summary>
    bool inRoom;
    /// <summary>
    /// Combined removal actions queued by listen, run and dropped by stopListening.
    /// </summary>
    System.Action unlisten;
    /// <summary>
    /// Name of the search or create method that databaseSelected invokes for its second phase.
    /// </summary>
    string functionName;
    public bandwidthTest _bandwidth;
    public int startIn20 = 20;
    /// <summary>
    /// Dot phase 1 to 3, shared by all four dot animations, so each running animation advances the
    /// same counter.
    /// </summary>
    int dotCount = 1;
    void Start()
    {
        // Start runs after Awake, so deletePlayerUnique has already reset the team and timers by
        // this point.
        _menuManager = this;
        
        PlayerPrefs.SetString("database", "dotttets");
        
        // A stored name is reused. With none, inpValChanged picks a random one and stores it, so
        // playerName is never empty afterwards.
        if (PlayerPrefs.GetString("playerName") == string.Empty)
        {
            inpValChanged(string.Empty);
        }
        else
        {
            inpValChanged(PlayerPrefs.GetString("playerName"));
        }
        // A missing best or last score is shown as 0.
        best.text = "Best:"+(PlayerPrefs.GetString("best")!=string.Empty?PlayerPrefs.GetString("best"):"0");
        last.text = "Last:" + (PlayerPrefs.GetString("last") != string.Empty ? PlayerPrefs.GetString("last") : "0");
        // Resets arena to beginner and clears the team and every mode flag, so scene 1 reads only
        // what the next search or start sets.
        PlayerPrefs.SetString("arena", "beginner");
        PlayerPrefs.SetInt("team", 0);
        PlayerPrefs.SetInt("offline", 0);
        PlayerPrefs.SetInt("team5Bool", 0);
        PlayerPrefs.SetInt("battleBool", 0);
        PlayerPrefs.SetInt("roomBool", 0);
    }

    void Awake()
    {
        // With reference still null and host false, this only detaches listeners, clears reference
        // and myTeam, and cancels pending countdowns.
        deletePlayerUnique();
    }
    void OnDestroy()
    {
        // Detaches every room listener so no ValueChanged handler runs on a destroyed menu.
        stopListening();
    }
    /// <summary>
    /// Subscribes to a room node and keeps that reference, so the handler can be removed from the
    /// same one when the search is left or the menu goes.
    /// </summary>
    void listen(DatabaseReference room, System.EventHandler<ValueChangedEventArgs> handler)
    {
        room.ValueChanged += handler;
        unlisten += () => room.ValueChanged -= handler;
    }
    /// <summary>
    /// Runs every queued removal in one call, then drops the list so the next listen starts a fresh
    /// one; a second call does nothing because of the null check.
    /// </summary>
    void stopListening()
    {
        if (unlisten != null)
        {
            unlisten();
            unlisten = null;
        }
    }
    /// <summary>
    /// Leaves matchmaking: removes this player's entries, hides the search panels, drops pending
    /// writes and goes offline. A host skips the removals here, and cancelRoom and cancelTeam
    /// delete its whole room first. Room listeners and timers are always stopped and the team is
    /// reset.
    /// </summary>
    public void deletePlayerUnique()
    {
        // Listeners go first, so no room event redraws a panel or starts a game while the entries
        // below are removed.
        stopListening();
        if (host)
        {
            
        }
        else
        {
            if (reference != null)
            {
                // Removes this player from the players index and from the room under the stored
                // roomtype and room keys.
                reference.Child("players").Child(PlayerPrefs.GetString("player")).RemoveValueAsync();
                reference.Child(PlayerPrefs.GetString("roomtype")).Child(PlayerPrefs.GetString("room")).Child(PlayerPrefs.GetString("player")).RemoveValueAsync();

                searchR.SetActive(false);
                team5vs5Ga.SetActive(false);
                battleRoom.SetActive(false);
                room5ga.SetActive(false);
                team5ga.SetActive(false);
                // Unsent writes are then discarded and the client disconnects; databaseSelected,
                // JoinRoom and JoinTeam call GoOnline again.
                FirebaseDatabase.DefaultInstance.PurgeOutstandingWrites();
                FirebaseDatabase.DefaultInstance.GoOffline();
                

            }
            reference = null;
            
        }
        
        // The team goes back to unassigned, and both countdown loops are stopped if pending.
        myTeam = 0;
        if (IsInvoking("startTeamInTimer"))
        {
            CancelInvoke("startTeamInTimer");
        }
        if (IsInvoking("startBattleInTimer"))
        {
            CancelInvoke("startBattleInTimer");
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Connects and reruns the method named in functionName with a zero-delay Invoke. Because that
    /// method's first phase already showed searchR, the rerun takes its second branch, which does
    /// the room work.
    /// </summary>
    public void databaseSelected()
    {
        reference = FirebaseDatabase.DefaultInstance.RootReference;
        FirebaseDatabase.DefaultInstance.GoOnline();
        Invoke(functionName, 0);
    }

    public void next()
    {
        // Moves one arena up, from 0 to 1 or from 1 to 2; at 2 nothing changes.
        if (locat < 2)
        {
            rooms[locat++].SetActive(false);
            rooms[locat].SetActive(true);
            stat.text =roomList[locat];
            if(locat==1)
            {
                // Prefixing "0" makes a missing best parse as 0 and leaves a number's value
                // unchanged: "150" becomes "0150", which is 150. With limitMaster 100 that unlocks
                // the master arena. When locked, the arena pref keeps its previous value.
                if (limitMaster < int.Parse("0" + PlayerPrefs.GetString("best")))
                {
                    lock1.SetActive(false); PlayerPrefs.SetString("arena", "master");
                }else
                {
                    lock1.SetActive(true); lock2.SetActive(false);
                }
            }
            if (locat == 2)
            {
                // The same rule against limitGod, e.g. limitGod 500 and best 450 keeps the god
                // arena locked.
                if (limitGod < int.Parse("0" + PlayerPrefs.GetString("best")))
                {
                    lock2.SetActive(false); PlayerPrefs.SetString("arena", "god");
                }
                else
                {
                    lock1.SetActive(false); lock2.SetActive(true);
                }
            }
        }
    }

    public void prev()
    {
        // Moves one arena down; at 0 nothing changes.
        if (locat > 0)
        {
            rooms[locat--].SetActive(false);
            rooms[locat].SetActive(true);
            stat.text = roomList[locat];
            if (locat == 1)
            {
                // The master unlock rule again, so stepping back from god to master rechecks it
                // and sets the arena.
                if (limitMaster < int.Parse("0" + PlayerPrefs.GetString("best")))
                {
                    lock1.SetActive(false); lock2.SetActive(false); PlayerPrefs.SetString("arena", "master");
                }
                else
                {
                    lock1.SetActive(true); lock2.SetActive(false);
                }
            }
            // The beginner arena has no lock, so both lock overlays are hidden.
            if (locat == 0)
            {
                PlayerPrefs.SetString("arena", "beginner");
                lock1.SetActive(false);lock2.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Solo search. The first call shows the searching panel and starts the online check. The
    /// second call reads the whole pool for the arena, then loads scene 1 into the first open room
    /// or into a fresh room name.
    /// </summary>
    public void searchRoom()
    {
        if (!searchR.activeSelf)
        {
            searchR.SetActive(true);
            functionName = "searchRoom";
            _bandwidth.checkOnline();

        }
        else
        {
            searchR.SetActive(false);
            
            // roomtype is "io" plus the arena, e.g. "iobeginner". room1 only holds the place until
            // the snapshot picks a room.
            PlayerPrefs.SetString("roomtype", "io" + PlayerPrefs.GetString("arena"));
            PlayerPrefs.SetString("room", "room1");
            string rtype = "io" + PlayerPrefs.GetString("arena");
            // The callback runs on Unity's main thread, where the scene and UI calls below belong.
            FirebaseDatabase.DefaultInstance.GetReference(rtype).GetValueAsync().ContinueWithOnMainThread(task => {
               if (task.IsFaulted)
               {
               }
               else if (task.IsCompleted)
               {
                   DataSnapshot snapshot = task.Result;
                   foreach (DataSnapshot childs in snapshot.Children)
                   {
                       // Keys containing any of these four substrings are never chosen as rooms.
                       if (!childs.Key.Contains("exp") && !childs.Key.Contains("scores") && !childs.Key.Contains("dyna") && !childs.Key.Contains("real"))
                       {
                           // The first key in snapshot order with fewer than 10 child nodes is
                           // taken. Only the players index is written here; no entry is added
                           // under the room itself.
                           if (childs.ChildrenCount < 10)
                           {

                               PlayerPrefs.SetString("room", childs.Key);
                               reference.Child("players").Child(PlayerPrefs.GetString("player")).SetValueAsync(1);
                               startingGo.SetActive(true);
                               SceneManager.LoadScene(1);
                               return;
                           }
                       }
                   }
                   bool notCreated = true;
                   while (notCreated)
                   {
                       // Random.Range with ints excludes its upper bound, so gen is 0 to 999999.
                       // The loop retries until the name is absent from the snapshot, e.g.
                       // room4821 when no such key exists.
                       int gen = Random.Range(000000,1000000);
                       if (!snapshot.HasChild("room" + gen))
                       {
                           PlayerPrefs.SetString("room", "room" + gen);
                           reference.Child("players").Child(PlayerPrefs.GetString("player")).SetValueAsync(1);
                           startingGo.SetActive(true); SceneManager.LoadScene(1);
                           notCreated = false;
                       }
                   }
                   
               }
            });
        }
    }
    /// <summary>
    /// Solo play without a connection: the player key becomes "local", the database URL is set, the
    /// client goes offline, and scene 1 reads offline = 1.
    /// </summary>
    public void offline()
    {
        PlayerPrefs.SetString("player", "local");
        FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance,"https://matchdb-8c01.example/");
        FirebaseDatabase.DefaultInstance.GoOffline();

        PlayerPrefs.SetInt("offline", 1);
        SceneManager.LoadScene(1);

    }
    /// <summary>
    /// Public five-versus-five search in the o55 pool. It uses the same two phases as searchRoom,
    /// but joins through create5vs5Event and a live listener instead of loading the scene at once.
    /// </summary>
    public void searchRoom5vs5()
    {
        if (!searchR.activeSelf)
        {
            searchR.SetActive(true);
            functionName = "searchRoom5vs5";
            _bandwidth.checkTeam();

        }
        else
        {
            searchR.SetActive(false);
            team5vs5Ga.SetActive(true);
            // o55 is the public five-versus-five pool; startTeam also places rooms in it.
            PlayerPrefs.SetString("roomtype", "o55");
            PlayerPrefs.SetString("room", "room1");
            string rtype = "o55";
            FirebaseDatabase.DefaultInstance.GetReference(rtype).GetValueAsync().ContinueWithOnMainThread(task => {
                if (task.IsFaulted)
                {
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    foreach (DataSnapshot childs in snapshot.Children)
                    {
                        if (!childs.Key.Contains("exp") && !childs.Key.Contains("scores") && !childs.Key.Contains("dyna") && !childs.Key.Contains("real"))
                        {
                            // Only rooms that still carry the search flag and have at most ten
                            // child nodes (ten players, or nine players plus the flag) are
                            // joinable. startTeam5vs5 removes the flag so that a started room
                            // stops taking players.
                            if (childs.ChildrenCount < 11 && childs.HasChild("search"))
                            {
                                PlayerPrefs.SetString("room", childs.Key);
                                int team1Num = 0; int team2Num = 0;
                                // A player coming from a created team already has myTeam set and
                                // keeps it. Otherwise the sides are counted: 3 on team 1 and 4 on
                                // team 2 gives team 1, 4 and 3 gives team 2, and a tie goes to
                                // team 1.
                                if (myTeam == 0)
                                {
                                    foreach (DataSnapshot data in childs.Children)
                                    {
                                        if (data.Key == "search")
                                        {
                                            continue;
                                        }
                                        // Any t other than "1" counts as team 2.
                                        if (data.Child("t").Value.ToString() == "1")
                                        {
                                            team1Num += 1;
                                        }
                                        else
                                        {
                                            team2Num += 1;
                                        }
                                    }
                                    if (team1Num == team2Num)
                                    {
                                        myTeam = 1;
                                    }
                                    else if (team1Num < team2Num)
                                    {
                                        myTeam = 1;
                                    }
                                    else
                                    {
                                        myTeam = 2;
                                    }
                                }


                                create5vs5Event(myTeam);
                                return;
                            }
                        }
                    }
                    // With no open room, a fresh unused name is made and the creator always starts
                    // on team 1.
                    bool notCreated = true;
                    while (notCreated)
                    {
                        int gen = Random.Range(0, 1000000);
                        if (!snapshot.HasChild("room" + gen))
                        {
                            PlayerPrefs.SetString("room", "room" + gen);
                            create5vs5Event(1);
                            notCreated = false;
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Joins or creates the room under the stored roomtype and room. It resets and animates the
    /// slots, restarts the countdown and listens to the room node. It then writes this player's
    /// team record, the search flag that keeps the room joinable, and the players index entry.
    /// </summary>
    void create5vs5Event(int teami)
    {
        changeToSearching();
        create5vs5Searching();
        // Cancelling first keeps a single countdown loop when this is entered again, for example
        // from eventAddedTeam5vs5 after a team start.
        CancelInvoke("startTeamInTimer");
        startTeamInTimer();
        var room = PlayerPrefs.GetString("room");
        var roomtype = PlayerPrefs.GetString("roomtype");
        var player = PlayerPrefs.GetString("player");
        // The listener is attached before the writes, so the later changes, including this
        // player's own entry, reach eventAdded5vs5.
        listen(FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room), eventAdded5vs5);
        myTeam = teami;
        // The handlers read each player node through its t, n and h children: team, shown name and
        // hero icon index.
        team com = new team(teami, PlayerPrefs.GetString("playerName"), PlayerPrefs.GetInt("hero"));
        var data = JsonUtility.ToJson(com);
        reference.Child(roomtype).Child(room).Child(player).SetRawJsonValueAsync(data);
        // startTeam5vs5 removes this flag; while it is present, the searches above can pick this
        // room.
        reference.Child(roomtype).Child(room).Child("search").SetValueAsync(1);
        reference.Child("players").Child(PlayerPrefs.GetString("player")).SetValueAsync(1);
    }


    /// <summary>
    /// Redraws the public five-versus-five panel from the whole room snapshot on every change and
    /// decides when to start the match.
    /// </summary>
    void eventAdded5vs5(object sender, ValueChangedEventArgs arg)
    {
        if (arg.DatabaseError != null)
        {
            Debug.Log(arg.DatabaseError.Message);
            return;
        }
        int team1Num = 0; int team2Num = 0;
        // changeToSearching leaves rows that already show the animated text, so the dots keep
        // cycling while rows for present players are overwritten below.
        changeToSearching();
        foreach(DataSnapshot snap in arg.Snapshot.Children)
        {
            
            if (snap.Key == "search")
            {
                continue;
            }
            if (int.Parse(snap.Child("t").Value.ToString()) == 1)
            {
                // Team 1 fills slots 0 to 4; further team 1 players are still counted but not
                // shown.
                if (team1Num < 5 && slotFits(team5vs5, team5vs5OnlineImage, team1Num))
                {
                    team5vs5[team1Num].text = snap.Child("n").Value.ToString();
                    team5vs5[team1Num].alignment = TextAnchor.MiddleCenter;
                    team5vs5OnlineImage[team1Num].sprite = heroIcon(snap);
                    if (snap.Key == PlayerPrefs.GetString("player"))
                    {
                        // Highlights this client's own row.
                        team5vs5[team1Num].transform.parent.gameObject.GetComponent<Image>().color = new Color(0,1,0.9f);
                    }
                }
                team1Num++;

            }
            else
            {
                // Team 2 starts at slot 5, and slotFits keeps the write within both arrays however
                // many players there are.
                if (slotFits(team5vs5, team5vs5OnlineImage, 5 + team2Num))
                {
                    team5vs5[5 + team2Num].text = snap.Child("n").Value.ToString();
                    team5vs5[5 + team2Num].alignment = TextAnchor.MiddleCenter;
                    team5vs5OnlineImage[5 + team2Num].sprite = heroIcon(snap);
                    if (snap.Key == PlayerPrefs.GetString("player"))
                    {
                        team5vs5[5 + team2Num].transform.parent.gameObject.GetComponent<Image>().color = new Color(0, 1, 0.9f);
                    }
                }
                team2Num++;
            }
        }
        // Any change restarts the countdown at 10 seconds.
        timeCounter = 10;
        // A start needs someone on each side: 2 versus 0 gives 0, so the countdown keeps
        // researching, while 1 versus 1 gives 2, which is enough.
        if (team1Num > 0 && team2Num > 0)
        {
            roomMateCounter = team1Num + team2Num;
        }
        else
        {
            roomMateCounter = 0;
        }
        // Two full sides start at once, without waiting for the countdown.
        if (team1Num >= 5 && team2Num>= 5)
        {
            startTeam5vs5();
        }
    }
    /// <summary>
    /// One tick per second through Invoke. At zero it starts the match if roomMateCounter is above
    /// 1; otherwise it shows the researching text and counts down again from 10.
    /// </summary>
    void startTeamInTimer()
    {
        timeCounter--;
        if (timeCounter > 0)
        {
            teamTimeCounterTxts.text = "Starting in:"+timeCounter;
            Invoke("startTeamInTimer", 1);
        }
        else
        {
            if (roomMateCounter > 1)
            {
                CancelInvoke("startTeamInTimer");
                startTeam5vs5();
            }
            else
            {
                timeCounter = 10;
                teamTimeCounterTxts.text = "Starting in:" + "Researching";
                Invoke("startTeamInTimer", 1);
            }
        }
    }
    /// <summary>
    /// Hands the mode and team to scene 1 through PlayerPrefs and removes the search flag, so the
    /// searches no longer pick this room. Then it loads scene 1.
    /// </summary>
    void startTeam5vs5()
    {
        PlayerPrefs.SetInt("team5Bool", 1);
        PlayerPrefs.SetInt("team", myTeam);
        reference.Child(PlayerPrefs.GetString("roomtype")).Child(PlayerPrefs.GetString("room")).Child("search").RemoveValueAsync();
        startingGo.SetActive(true);
        SceneManager.LoadScene(1);

    }
    /// <summary>
    /// Free-for-all search in the "battle" plus arena pool. It follows the same two phases and room
    /// choice as searchRoom5vs5, but without teams or balancing.
    /// </summary>
    public void searchBattleRoom()
    {
        if (!searchR.activeSelf)
        {
            searchR.SetActive(true);
            functionName = "searchBattleRoom";
            _bandwidth.checkBattle();

        }
        else
        {
            searchR.SetActive(false);
            battleRoom.SetActive(true);
            PlayerPrefs.SetString("roomtype", "battle" + PlayerPrefs.GetString("arena"));
            PlayerPrefs.SetString("room", "room1");
            string rtype = "battle" + PlayerPrefs.GetString("arena");
            FirebaseDatabase.DefaultInstance.GetReference(rtype).GetValueAsync().ContinueWithOnMainThread(task => {
                if (task.IsFaulted)
                {
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    foreach (DataSnapshot childs in snapshot.Children)
                    {
                        if (!childs.Key.Contains("exp") && !childs.Key.Contains("scores") && !childs.Key.Contains("dyna") && !childs.Key.Contains("real"))
                        {
                            // Only rooms that still carry the search flag and have at most ten
                            // child nodes are joinable. startBattle removes the flag so that a
                            // started room stops taking players.
                            if (childs.ChildrenCount < 11 && childs.HasChild("search"))
                            {

                                PlayerPrefs.SetString("room", childs.Key);
                                createBattleEvent(false);
                                return;
                            }
                        }
                    }
                    bool notCreated = true;
                    while (notCreated)
                    {
                        int gen = Random.Range(000000, 1000000);
                        if (!snapshot.HasChild("room" + gen))
                        {
                            PlayerPrefs.SetString("room", "room" + gen);
                            createBattleEvent(true);
                            notCreated = false;
                        }
                    }

                }
            });
        }
    }

    /// <summary>
    /// Does the same work as create5vs5Event for the battle pool, except the countdown restarts
    /// after the writes instead of before them.
    /// </summary>
    void createBattleEvent(bool created)
    {
        changeBattleSearching();
        createBattleSearching();
        var room = PlayerPrefs.GetString("room");
        var roomtype = PlayerPrefs.GetString("roomtype");
        var player = PlayerPrefs.GetString("player");
        listen(FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room), eventAddedBattle);
        battleClass btclass = new battleClass( PlayerPrefs.GetString("playerName"), PlayerPrefs.GetInt("hero"));
        var data = JsonUtility.ToJson(btclass);
        reference.Child(roomtype).Child(room).Child(player).SetRawJsonValueAsync(data);
        reference.Child(roomtype).Child(room).Child("search").SetValueAsync(1);
        reference.Child("players").Child(PlayerPrefs.GetString("player")).SetValueAsync(1);
        
        CancelInvoke("startBattleInTimer");
        startBattleInTimer();
    }
    /// <summary>
    /// Fills one slot per player node in snapshot order, skipping the search flag, and highlights
    /// this client's row.
    /// </summary>
    void eventAddedBattle(object sender, ValueChangedEventArgs arg)
    {
        if (arg.DatabaseError != null)
        {
            Debug.Log(arg.DatabaseError.Message);
            return;
        }
        int teamNum = 0;
        changeBattleSearching();
        foreach (DataSnapshot snap in arg.Snapshot.Children)
        {
            if (snap.Key == "search")
            {
                continue;
            }
            if (slotFits(battle, battleRoyaleImage, teamNum))
            {
                battle[teamNum].text = snap.Child("n").Value.ToString();
                battle[teamNum].alignment = TextAnchor.MiddleCenter;
                battleRoyaleImage[teamNum].sprite = heroIcon(snap);
                if (snap.Key == PlayerPrefs.GetString("player"))
                {
                    battle[teamNum].transform.parent.gameObject.GetComponent<Image>().color = new Color(0, 1, 0.9f);
                }
            }
            teamNum++;
        }
        // The countdown restarts only when the count grows, e.g. from 3 to 4. A player leaving
        // lowers roomMateCounter but leaves the countdown running.
        if (roomMateCounter < teamNum)
        {
            timeCounter = 10;
        }
        roomMateCounter = teamNum; 
        // Ten players start the match without waiting for the countdown.
        if (teamNum >= 10 )
        {
            startBattle();
        }
    }
    /// <summary>
    /// Works like startTeamInTimer, but against the battle room's count and label.
    /// </summary>
    void startBattleInTimer()
    {
        timeCounter--;
        if (timeCounter > 0)
        {
            battleTimeCounterTxts.text = "Starting in:" + timeCounter;
            Invoke("startBattleInTimer", 1);
        }
        else
        {
            if (roomMateCounter > 1)
            {
                CancelInvoke("startBattleInTimer");
                startBattle();
            }
            else
            {
                timeCounter = 10;
                battleTimeCounterTxts.text = "Starting in:" + "Researching...";
                Invoke("startBattleInTimer", 1);
            }  
        }
    }
    void startBattle()
    {
        PlayerPrefs.SetInt("battleBool", 1);
        // myTeam is stored as it stands; nothing in the battle flow assigns it.
        PlayerPrefs.SetInt("team", myTeam);
        reference.Child(PlayerPrefs.GetString("roomtype")).Child(PlayerPrefs.GetString("room")).Child("search").RemoveValueAsync();
        startingGo.SetActive(true);
        SceneManager.LoadScene(1);
        
    }
    /// <summary>
    /// The host creates a private team under created5v5. Its code is three random letters plus two
    /// characters taken from the database URL, shown as the id that other players type into
    /// JoinTeam.
    /// </summary>
    public void createTeam5vs5()
    {
        if (!searchR.activeSelf)
        {
            searchR.SetActive(true);
            functionName = "createTeam5vs5";
            _bandwidth.checkTeam();

        }
        else
        {
            searchR.SetActive(false);
            team5ga.SetActive(true);

            PlayerPrefs.SetString("roomtype", "created5v5");
            // Characters 16 and 17 of the editor database URL. JoinTeam maps the same
            // two-character suffix back to a database URL, so a code also names its database.
            string urlPart = FirebaseEditorExtensions.GetEditorDatabaseUrl(FirebaseApp.DefaultInstance).Substring(16, 2);
            string code = calculateName() + urlPart;
            teamName.text ="id: "+ code;
            PlayerPrefs.SetString("room", code);
            var room = PlayerPrefs.GetString("room");
            var roomtype = PlayerPrefs.GetString("roomtype");
            var player = PlayerPrefs.GetString("player");
            listen(FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room), eventAddedTeam5vs5);
            // The host always starts on team 1, and the side panels are set to match.
            team com = new team(1, PlayerPrefs.GetString("playerName"), PlayerPrefs.GetInt("hero"));
            var data = JsonUtility.ToJson(com);
            reference.Child(roomtype).Child(room).Child(player).SetRawJsonValueAsync(data);
            reference.Child("players").Child(PlayerPrefs.GetString("player")).SetValueAsync(1);
            team1_5vs.SetActive(true);
            team2_5vs.SetActive(false);
            // host makes eventAddedTeam5vs5 ignore the team key this client writes, and inRoom
            // lets that handler run at all.
            host = true;
            inRoom = true;
            myTeam = 1;
            // Starts the dot animation, which repeats each second while team5ga is shown.
            waitingTeamPlayer();
        }
    }
    /// <summary>
    /// Redraws the created-team panel from each room snapshot. Along the way it reacts to the two
    /// marker keys and removes any other node that has no name.
    /// </summary>
    void eventAddedTeam5vs5(object sender, ValueChangedEventArgs arg)
    {
        if (!inRoom)
        {
            return;
        }
        if (arg.DatabaseError != null)
        {
            Debug.Log(arg.DatabaseError.Message);
            return;
        }
        int team1Num = 0; int team2Num = 0;
        // Unlike the public search panel, every row is reset before the redraw.
        changeToWaitingTeam();
        foreach (DataSnapshot snap in arg.Snapshot.Children)
        {
            // The host's start writes this key with the matchmaking room name. Every member then
            // moves to the public five-versus-five pool under that room, keeping its current team,
            // where no one is host, and the loop stops.
            if (snap.Key== "asdlkjert542jj")
            {
                host = false;
                PlayerPrefs.SetString("roomtype", "o55");
                PlayerPrefs.SetString("room", snap.Value.ToString());
                team5ga.SetActive(false);
                team5vs5Ga.SetActive(true);
                create5vs5Event(myTeam);
                break;
            }
            // This key holds the host's side; a non-host moves to it, so the whole party follows
            // the host. The host ignores its own write.
            if (snap.Key == "chant123dfe456h")
            {
                if (!host)
                {
                    changeTeam(int.Parse(snap.Value.ToString()));
                }
                continue;
            }
            // Any node that is not a marker and has no n child is deleted from the room and not
            // drawn.
            if (!snap.HasChild("n"))
            {
                reference.Child("created5v5").Child(PlayerPrefs.GetString("room")
                      ).Child(snap.Key).RemoveValueAsync();
                continue;
            }
            // A t of 1 is team 1, and anything else goes to team 2 from slot 5, as in
            // eventAdded5vs5.
            if (int.Parse(snap.Child("t").Value.ToString()) == 1)
            {
                if (team1Num < 5 && slotFits(team5, createTeamImage, team1Num))
                {
                    team5[team1Num].text = snap.Child("n").Value.ToString();
                    team5[team1Num].alignment = TextAnchor.MiddleCenter;
                    createTeamImage[team1Num].sprite = heroIcon(snap);
                    if (snap.Key == PlayerPrefs.GetString("player"))
                    {
                        team5[team1Num].transform.parent.gameObject.GetComponent<Image>().color = new Color(0, 1, 0.9f);
                    }
                }
                team1Num++;
            }
            else
            {
                if (slotFits(team5, createTeamImage, 5 + team2Num))
                {
                    team5[5 + team2Num].text = snap.Child("n").Value.ToString();
                    team5[5 + team2Num].alignment = TextAnchor.MiddleCenter;
                    createTeamImage[5 + team2Num].sprite = heroIcon(snap);
                    if (snap.Key == PlayerPrefs.GetString("player"))
                    {
                        team5[5 + team2Num].transform.parent.gameObject.GetComponent<Image>().color = new Color(0, 1, 0.9f);
                    }
                }
                team2Num++;
            }
        }
    }
    /// <summary>
    /// Creates a custom room under room5vs5. The code is built as in createTeam5vs5, the host
    /// starts on team 1, and the dot animation starts. Players here pick their own side with
    /// ChangeTeaminRoom, and the host starts with startRoom.
    /// </summary>
    public void createRoom5vs5()
    {
        if (!searchR.activeSelf)
        {
            searchR.SetActive(true);
            functionName = "createRoom5vs5";
            _bandwidth.checkRoom();

        }
        else
        {
            searchR.SetActive(false);
            room5ga.SetActive(true);
            PlayerPrefs.SetString("roomtype", "room5vs5");
            string urlPart = FirebaseEditorExtensions.GetEditorDatabaseUrl(FirebaseApp.DefaultInstance).Substring(16, 2);
            string code = calculateName() + urlPart;
            name5.text ="id: "+ code;
            PlayerPrefs.SetString("room", code);
            var room = PlayerPrefs.GetString("room");
            var roomtype = PlayerPrefs.GetString("roomtype");
            var player = PlayerPrefs.GetString("player");
            listen(FirebaseDatabase.DefaultInstance.GetReference(roomtype).Child(room), eventAddedRoom5vs5);
            team com = new team(1, PlayerPrefs.GetString("playerName"), PlayerPrefs.GetInt("hero"));
            myTeam = 1;
            var data = JsonUtility.ToJson(com);
            reference.Child(roomtype).Child(room).Child(player).SetRawJsonValueAsync(data);
            reference.Child("players").Child(PlayerPrefs.GetString("player")).SetValueAsync(1);
            host = true;
            // Keeps animating waiting rows each second while room5ga is shown.
            changeToWaitingDot();
        }
    }
    /// <summary>
    /// Redraws the custom room from each snapshot, then stores the side counts in roomT1 and roomT2
    /// for ChangeTeaminRoom.
    /// </summary>
    void eventAddedRoom5vs5(object sender, ValueChangedEventArgs arg)
    {
        if (arg.DatabaseError != null)
        {
            Debug.Log(arg.DatabaseError.Message);
            return;
        }
        int team1Num = 0; int team2Num = 0;
        // Every row and icon is reset before the redraw, so a departed player's row goes back to
        // waiting.
        changeToWaiting();
        Debug.Log("ssdfsfsfsd");
        foreach (DataSnapshot snap in arg.Snapshot.Children)
        {
            // Seeing the start marker sends this client into the game with its current team,
            // clears the marker and leaves the loop.
            if (snap.Key == "asdlkjert542jj")
            {
                PlayerPrefs.SetInt("team", myTeam);
                PlayerPrefs.SetInt("roomBool", 1);
                reference.Child("room5vs5").Child(PlayerPrefs.GetString("room")
                    ).Child("asdlkjert542jj").RemoveValueAsync();
                startingGo.SetActive(true);
                SceneManager.LoadScene(1);
                break;
            }
            // Every node other than the marker is read as a player: a t of 1 is team 1, and
            // anything else team 2.
            if (int.Parse(snap.Child("t").Value.ToString()) == 1)
            {
                if (team1Num < 5 && slotFits(room5, CreateRoomImage, team1Num))
                {
                    room5[team1Num].text = snap.Child("n").Value.ToString();
                    room5[team1Num].alignment = TextAnchor.MiddleCenter;
                    CreateRoomImage[team1Num].sprite = heroIcon(snap);
                    if (snap.Key == PlayerPrefs.GetString("player"))
                    {
                        room5[team1Num].transform.parent.gameObject.GetComponent<Image>().color = new Color(0, 1, 0.9f);
                    }
                }
                team1Num++;
            }
            else
            {
                if (slotFits(room5, CreateRoomImage, 5 + team2Num))
                {
                    room5[5 + team2Num].text = snap.Child("n").Value.ToString();
                    room5[5 + team2Num].alignment = TextAnchor.MiddleCenter;
                    CreateRoomImage[5 + team2Num].sprite = heroIcon(snap);
                    if (snap.Key == PlayerPrefs.GetString("player"))
                    {
                        room5[5 + team2Num].transform.parent.gameObject.GetComponent<Image>().color = new Color(0, 1, 0.9f);
                    }
                }
                team2Num++;
            }
        }
        // These counts only cover rows that are present, so ChangeTeaminRoom sees the state of the
        // last snapshot.
        roomT1 = team1Num;
        roomT2 = team2Num;
        // This start path runs on team 1's count alone, without the marker, and clears the marker
        // in the same way.
        if (team1Num >= 10)
        {
            PlayerPrefs.SetInt("roomBool",1);
            startingGo.SetActive(true);
            PlayerPrefs.SetInt("team", myTeam);
            reference.Child("room5vs5").Child(PlayerPrefs.GetString("room")
                ).Child("asdlkjert542jj").RemoveValueAsync();
            SceneManager.LoadScene(1);
        }
    }
    /// <summary>
    /// Moves this player to the other side of the custom room only when the last snapshot showed
    /// fewer than five there. With roomT2 at 4 a move from team 1 goes ahead; at 5 it is refused.
    /// myTeam changes without waiting for the write.
    /// </summary>
    public void ChangeTeaminRoom()
    {
        if (myTeam == 1)
        {
            if (roomT2 < 5)
            {
                reference.Child("room5vs5").Child(PlayerPrefs.GetString("room")).Child(PlayerPrefs.GetString("player")).Child("t").SetValueAsync(2);
                myTeam = 2;
            }
        }
        else
        {
            if (roomT1 < 5)
            {
                reference.Child("room5vs5").Child(PlayerPrefs.GetString("room")).Child(PlayerPrefs.GetString("player")).Child("t").SetValueAsync(1);
                myTeam = 1;
            }
        }
    }
    /// <summary>
    /// Applies the side chosen by the host: it updates myTeam, the side panels and this player's t
    /// in the created team. It does nothing once inRoom is cleared.
    /// </summary>
    void changeTeam(int index)
    {
        if (!inRoom)
        {
            return;
        }
        if (index == 1)
        {
            myTeam = 1;
            team1_5vs.SetActive(true);
            team2_5vs.SetActive(false);
        }
        else
        {
            myTeam = 2;
            team1_5vs.SetActive(false);
            team2_5vs.SetActive(true);
        }
        reference.Child("created5v5").Child(PlayerPrefs.GetString("room")).Child(PlayerPrefs.GetString("player")).Child("t").SetValueAsync(index);
    }
    /// <summary>
    /// Flips between team 1 and team 2. A host also writes the new side to the shared team key,
    /// which moves every member through changeTeam; a member only changes its own entry.
    /// </summary>
    public void ChangeTeaminTeam5()
    {
        if (myTeam == 1)
        {
            myTeam = 2;
            if(host)
            reference.Child("created5v5").Child(PlayerPrefs.GetString("room")).Child("chant123dfe456h").SetValueAsync(myTeam);
            reference.Child("created5v5").Child(PlayerPrefs.GetString("room")).Child(PlayerPrefs.GetString("player")).Child("t").SetValueAsync(myTeam);
            team1_5vs.SetActive(false);
            team2_5vs.SetActive(true);
        }
        else
        {
            myTeam = 1;
            if (host)
                reference.Child("created5v5").Child(PlayerPrefs.GetString("room")).Child("chant123dfe456h").SetValueAsync(myTeam);
            reference.Child("created5v5").Child(PlayerPrefs.GetString("room")).Child(PlayerPrefs.GetString("player")).Child("t").SetValueAsync(myTeam);

            team1_5vs.SetActive(true);
            team2_5vs.SetActive(false);
        }
    }
    /// <summary>
    /// Joins a custom room by code. The code is lowercased, as calculateName only makes lowercase
    /// letters, and the room is joined only if it has 1 to 9 child nodes.
    /// </summary>
    public void JoinRoom()
    {
        if (roomInput.text != string.Empty)
        {
            joinRoom.SetActive(false);
            searchR.SetActive(true);
            // The last two characters of the code, in either case, select the database the room was
            // created on. Any other suffix keeps the current reference and URL.
            if (roomInput.text.ToLower().EndsWith("1d"))
            {
                FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://matchdb-1d01.example/");
                reference = FirebaseDatabase.DefaultInstance.RootReference;
            }else if (roomInput.text.ToLower().EndsWith("8c"))
            {
                FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://matchdb-8c01.example/");
                reference = FirebaseDatabase.DefaultInstance.RootReference;
            }
            // Reconnects, since deletePlayerUnique may have left the client offline.
            FirebaseDatabase.DefaultInstance.GoOnline();
            FirebaseDatabase.DefaultInstance.GetReference("room5vs5").Child(roomInput.text.ToLower()).GetValueAsync().ContinueWithOnMainThread(task =>
            {
                if (task.IsFaulted)
                {
                    searchR.SetActive(false);
                    joinRoom.SetActive(true);
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    // Zero children means no room has this code; ten or more means it is full.
                    // Either case shows the alert.
                    if (snapshot.ChildrenCount > 0 && snapshot.ChildrenCount<10)
                    {
                        int team1 = 0;
                        foreach(DataSnapshot snap in snapshot.Children)
                        {
                            if (snap.Child("t").Value.ToString() == "1")
                            {
                                team1 += 1;
                            }
                        }
                        // A new player fills team 1 up to five, then team 2, so a room with 5 on
                        // team 1 sends it to team 2.
                        myTeam = 1;
                        if (team1 >= 5)
                        {
                            myTeam = 2;
                        }
                        name5.text ="id: "+ snapshot.Key;
                        PlayerPrefs.SetString("room", snapshot.Key);
                        // The listener goes on before this player's entry is written, so the first
                        // redraw can include it.
                        listen(FirebaseDatabase.DefaultInstance.GetReference("room5vs5").Child(PlayerPrefs.GetString("room")), eventAddedRoom5vs5);
                        team com = new team(myTeam, PlayerPrefs.GetString("playerName"), PlayerPrefs.GetInt("hero"));
                        var data = JsonUtility.ToJson(com);
                        // Joining clients use a random id from 100 to 99999 as their player key.
                        // It replaces the stored player, so later removals and team writes use
                        // this id.
                        string Id = Random.Range(100, 100000).ToString();
                        PlayerPrefs.SetString("roomtype", "room5vs5");
                        
                        PlayerPrefs.SetString("player", Id);
                        
                        reference.Child("players").Child(Id).SetValueAsync(1);
                        reference.Child("room5vs5").Child(PlayerPrefs.GetString("room")).Child(Id).SetRawJsonValueAsync(data);
                        room5ga.SetActive(true);
                        joinRoom.SetActive(false);
                        host = false;
                        changeToWaitingDot();
                        searchR.SetActive(false);
                    }
                    else
                    {
                        searchR.SetActive(false);
                        joinRoom.SetActive(true);
                        joinRoomAlert.SetActive(true);
                        
                        Debug.Log("not found");
                    }
             
                }
            });
        }
    }
    /// <summary>
    /// A host deletes the whole room first. Clearing host before deletePlayerUnique makes that call
    /// take the path that removes this player's entries, hides the panels and disconnects.
    /// </summary>
    public void cancelRoom()
    {
        if (host)
        {
            reference.Child("room5vs5").Child(PlayerPrefs.GetString("room")).RemoveValueAsync();
            host = false;
        }
        deletePlayerUnique();
    }
    /// <summary>
    /// Joins a host's created team by code. The team must exist with 1 to 4 child nodes. The
    /// starting side is the value under the host's team key, or 1 when that key is absent.
    /// </summary>
    public void JoinTeam()
    {
        if (teamInput.text != string.Empty)
        {
            joinTeam.SetActive(false);
            searchR.SetActive(true);
            // Unlike JoinRoom, an unrecognised suffix returns here, showing joinTeam again with its
            // alert.
            if (teamInput.text.ToLower().EndsWith("az"))
            {
                FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://matchdb-az01.example/");
                reference = FirebaseDatabase.DefaultInstance.RootReference;
            }
            else if (teamInput.text.ToLower().EndsWith("b3"))
            {
                FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://matchdb-b301.example/");
                reference = FirebaseDatabase.DefaultInstance.RootReference;
            }
            else if (teamInput.text.ToLower().EndsWith("bt"))
            {
                FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://matchdb-bt01.example/");
                reference = FirebaseDatabase.DefaultInstance.RootReference;
            }
            else
            {
                searchR.SetActive(false);
                joinTeam.SetActive(true);
                joinTeamAlert.SetActive(true);
                return;
            }
            FirebaseDatabase.DefaultInstance.GoOnline();
            FirebaseDatabase.DefaultInstance.GetReference("created5v5").Child(teamInput.text.ToLower()).GetValueAsync().ContinueWithOnMainThread(task =>
            {
                if (task.IsFaulted)
                {
                    searchR.SetActive(false);
                    joinTeam.SetActive(true);
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    // Marker keys count toward this limit, e.g. three members plus the host's team
                    // key make 4, which is still accepted.
                    if (snapshot.ChildrenCount > 0 && snapshot.ChildrenCount < 5)
                    {
                        teamName.text= "id: "+ snapshot.Key;
                        int team1 =1;
                        if (snapshot.HasChild("chant123dfe456h"))
                        {
                            team1 = int.Parse(snapshot.Child("chant123dfe456h").Value.ToString());
                        }
                        if (team1 == 1)
                        {
                            team1_5vs.SetActive(true);
                            team2_5vs.SetActive(false);
                        }else
                        {
                            team1_5vs.SetActive(false);
                            team2_5vs.SetActive(true);
                        }
                        PlayerPrefs.SetString("room", snapshot.Key);
                        // The listener goes on before this player's entry is written, so the first
                        // redraw can include it.
                        listen(FirebaseDatabase.DefaultInstance.GetReference("created5v5").Child(PlayerPrefs.GetString("room")), eventAddedTeam5vs5);
                        myTeam = team1;
                        team com = new team(team1, PlayerPrefs.GetString("playerName"), PlayerPrefs.GetInt("hero"));
                        var data = JsonUtility.ToJson(com);
                        // As in JoinRoom, a random id from 100 to 99999 becomes this client's
                        // player key for all later writes.
                        string Id = Random.Range(100, 100000).ToString();
                        PlayerPrefs.SetString("player", Id);
                        reference.Child("players").Child(Id).SetValueAsync(1);
                        reference.Child("created5v5").Child(PlayerPrefs.GetString("room")).Child(Id).SetRawJsonValueAsync(data);
                        team5ga.SetActive(true);
                        joinTeam.SetActive(false);
                        host = false;
                        // inRoom opens eventAddedTeam5vs5 and changeTeam for this client.
                        inRoom = true;
                        waitingTeamPlayer();
                        searchR.SetActive(false);
                    }
                    else
                    {
                        searchR.SetActive(false);
                        joinTeam.SetActive(true);
                        joinTeamAlert.SetActive(true);
                        
                        Debug.Log("not found");
                    }

                }
            });
        }
    }
    /// <summary>
    /// Battle rooms have no host role, so leaving only removes this player's entries.
    /// </summary>
    public void cancelBattle()
    {
        deletePlayerUnique();
    }
    /// <summary>
    /// Same order as cancelRoom. inRoom is cleared last, so any event still arriving is ignored by
    /// eventAddedTeam5vs5.
    /// </summary>
    public void cancelTeam()
    {
        if (host)
        {
            reference.Child("created5v5").Child(PlayerPrefs.GetString("room")).RemoveValueAsync();
            host = false;
            
        }
        deletePlayerUnique();
        inRoom = false;
    }
    /// <summary>
    /// Removes this player's entry from the o55 room, then leaves through deletePlayerUnique.
    /// </summary>
    public void cancelTeam5vs5()
    {
        reference.Child("o55").Child(PlayerPrefs.GetString("room")).Child(PlayerPrefs.GetString("player")).RemoveValueAsync();
        deletePlayerUnique();
        inRoom = false;
    }
    /// <summary>
    /// Host's start: writes the marker that each member's eventAddedRoom5vs5 reacts to by storing
    /// its team and loading scene 1, then queues the marker's removal.
    /// </summary>
    public void startRoom()
    {
        reference.Child("room5vs5").Child(PlayerPrefs.GetString("room")).Child("asdlkjert542jj").SetValueAsync("start");
        reference.Child("room5vs5").Child(PlayerPrefs.GetString("room")).Child("asdlkjert542jj").RemoveValueAsync();
      
    }
    /// <summary>
    /// Host's start for a created team. It picks an o55 room name not present in the current
    /// snapshot and publishes it under the marker key; every member, host included, then moves
    /// there through eventAddedTeam5vs5 and create5vs5Event. Afterwards it deletes the created team
    /// and stores the new name as room.
    /// </summary>
    public void startTeam()
    {
        FirebaseDatabase.DefaultInstance.GetReference("o55").GetValueAsync().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted)
            {
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                bool notCreated = true;
                string newRoom = string.Empty;
                while (notCreated)
                {
                    // The same retry over 0 to 999999 as the searches, run against the o55
                    // snapshot.
                    int gen = Random.Range(000000, 1000000);
                    if (!snapshot.HasChild("room" + gen))
                    {
                        newRoom = "room" + gen;
                        notCreated = false;
                    }
                }
                reference.Child("created5v5").Child(PlayerPrefs.GetString("room")
                        ).Child("asdlkjert542jj").SetValueAsync(newRoom);
                reference.Child("created5v5").Child(PlayerPrefs.GetString("room")).RemoveValueAsync();
                PlayerPrefs.SetString("room", newRoom);
            }

        });
        
       
    }
    /// <summary>
    /// Puts every row of the created-team panel back to waiting, with white rows and empty icons,
    /// before a redraw.
    /// </summary>
    void changeToWaitingTeam()
    {
        foreach (Text data in team5)
        {
            data.text = "   Waiting..."; data.alignment = TextAnchor.MiddleLeft;
            data.transform.parent.gameObject.GetComponent<Image>().color = Color.white;
        }
        foreach(Image i in createTeamImage)
        {
            i.sprite = nullIcon;
        }
    }
    /// <summary>
    /// Animates rows that are still waiting: dotCount 1, 2 or 3 gives one, two or three dots, then
    /// wraps to 1. It reschedules itself each second only while team5ga is active, and CancelInvoke
    /// first keeps a single pending call.
    /// </summary>
    void waitingTeamPlayer()
    {
        foreach (Text data in team5)
        {
            if (data.text.StartsWith("   Waiting"))
            {
                if (dotCount == 1)
                {
                    data.text = "   Waiting."; 
                }
                if (dotCount == 2)
                {
                    data.text = "   Waiting..";
                }
                if (dotCount == 3)
                {
                    data.text = "   Waiting...";
                }
                data.transform.parent.gameObject.GetComponent<Image>().color = Color.white;
            }
        }
        // The else chain moves dotCount one step per call; separate ifs would carry 1 through 2
        // and 3 back to 1 within a single call.
        if (dotCount == 1)
        { dotCount = 2; }else
        if (dotCount == 2)
        { dotCount = 3; }else
        if (dotCount == 3)
        { dotCount = 1; }
        CancelInvoke("waitingTeamPlayer");
        if(team5ga.activeSelf)
        Invoke("waitingTeamPlayer", 1);
    }
    /// <summary>
    /// Resets every custom room row and icon before eventAddedRoom5vs5 redraws them.
    /// </summary>
    void changeToWaiting()
    {
        foreach (Text data in room5)
        {
            data.text = "   Waiting..."; data.alignment = TextAnchor.MiddleLeft;
            data.transform.parent.gameObject.GetComponent<Image>().color = Color.white;
        }
        foreach(Image i in CreateRoomImage)
        {
            i.sprite = nullIcon;
        }
    }
    /// <summary>
    /// Works like waitingTeamPlayer on the custom room rows, and stops once room5ga is hidden.
    /// </summary>
    void changeToWaitingDot()
    {
        foreach (Text data in room5)
        {
            if (data.text.StartsWith("   Waiting"))
            {
                if (dotCount == 1)
                {
                    data.text = "   Waiting.";
                }
                if (dotCount == 2)
                {
                    data.text = "   Waiting..";
                }
                if (dotCount == 3)
                {
                    data.text = "   Waiting...";
                }
                data.transform.parent.gameObject.GetComponent<Image>().color = Color.white;
            }
        }
        if (dotCount == 1)
        { dotCount = 2; }
        else
        if (dotCount == 2)
        { dotCount = 3; }
        else
        if (dotCount == 3)
        { dotCount = 1; }
        CancelInvoke("changeToWaitingDot");
        if (room5ga.activeSelf)
            Invoke("changeToWaitingDot", 1);
    }

    /// <summary>
    /// Rows already showing "Searching" are left alone, so their dots keep cycling across redraws.
    /// Every icon is cleared.
    /// </summary>
    void changeToSearching()
    {
      foreach(Text data in team5vs5)
        {
            if (!data.text.StartsWith("   Searching"))
            {
                data.text = "   Searching" ; data.alignment = TextAnchor.MiddleLeft;
                data.transform.parent.gameObject.GetComponent<Image>().color = Color.white;
            }
            
        }
        foreach(Image i in team5vs5OnlineImage)
        {
            i.sprite = nullIcon;
        }
    }
    /// <summary>
    /// Animates the public five-versus-five rows with one to three dots. It reschedules itself
    /// every second, with CancelInvoke keeping a single pending call.
    /// </summary>
    void create5vs5Searching()
    {
        foreach (Text data in team5vs5)
        {
            if (data.text.StartsWith("   Searching"))
            {
                if (dotCount == 1)
                {
                    data.text = "   Searching.";
                }
                if (dotCount == 2)
                {
                    data.text = "   Searching..";
                }
                if (dotCount == 3)
                {
                    data.text = "   Searching...";
                }
                data.transform.parent.gameObject.GetComponent<Image>().color = Color.white;
            }

        }
        if (dotCount == 1)
        { dotCount = 2; }
        else
        if (dotCount == 2)
        { dotCount = 3; }
        else
        if (dotCount == 3)
        { dotCount = 1; }
        CancelInvoke("create5vs5Searching");
        Invoke("create5vs5Searching", 1);
    }
    /// <summary>
    /// Unlike changeToSearching, it overwrites every row, so each redraw sets the dots back to none
    /// until the next animation tick.
    /// </summary>
    void changeBattleSearching()
    {
        foreach (Text data in battle)
        {
            data.text = "   Searching"; data.alignment = TextAnchor.MiddleLeft;
            data.transform.parent.gameObject.GetComponent<Image>().color = Color.white;
        }
        foreach (Image i in battleRoyaleImage)
        {
            i.sprite = nullIcon;
        }
    }
    /// <summary>
    /// Battle panel counterpart of create5vs5Searching, on the same shared dotCount.
    /// </summary>
    void createBattleSearching()
    {
        foreach (Text data in battle)
        {
            if (data.text.StartsWith("   Searching"))
            {
                if (dotCount == 1)
                {
                    data.text = "   Searching.";
                }
                if (dotCount == 2)
                {
                    data.text = "   Searching..";
                }
                if (dotCount == 3)
                {
                    data.text = "   Searching...";
                }
                data.transform.parent.gameObject.GetComponent<Image>().color = Color.white;
            }

        }
        if (dotCount == 1)
        { dotCount = 2; }
        else
        if (dotCount == 2)
        { dotCount = 3; }
        else
        if (dotCount == 3)
        { dotCount = 1; }
        CancelInvoke("createBattleSearching");
        Invoke("createBattleSearching", 1);
    }
    /// <summary>
    /// Keeps playerN, the input field and the stored name in step. An empty value is replaced by a
    /// random namelist entry; Random.Range with ints excludes its upper bound, so the index is 0 to
    /// 28.
    /// </summary>
    public void inpValChanged(string val)
    {
        if (val == string.Empty)
        {
            playerN = namelist[Random.Range(0, namelist.Length)];
            nameInp.text = playerN;
            PlayerPrefs.SetString("playerName", playerN);
        }
        else
        {
            playerN = val;
            nameInp.text = val;
            PlayerPrefs.SetString("playerName", playerN);
        }
       
    }
    /// <summary>
    /// True only when the index falls inside both arrays, e.g. index 7 with 10 texts but 6 images
    /// gives false, and that row is skipped.
    /// </summary>
    bool slotFits(Text[] texts, Image[] images, int index)
    {
        return index >= 0 && index < texts.Length && index < images.Length;
    }
    /// <summary>
    /// Reads the h child as an index into heroIcons, e.g. "3" with 5 icons gives heroIcons[3]. A
    /// missing, non-numeric or out-of-range value, such as "7" with 5 icons, gives nullIcon.
    /// </summary>
    Sprite heroIcon(DataSnapshot snap)
    {
        int h;
        object value = snap.Child("h").Value;
        if (value != null && int.TryParse(value.ToString(), out h) && h >= 0 && h < heroIcons.Length)
        {
            return heroIcons[h];
        }
        return nullIcon;
    }
    /// <summary>
    /// Random.Range(3, 4) excludes 4, so the code always has exactly three lowercase letters, e.g.
    /// "kqz", before the URL suffix is appended.
    /// </summary>
    string calculateName()
    {
        string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        alphabet = alphabet.ToLower();
        string letters = string.Empty;
        int totalChar = Random.Range(3, 4);
        for (int i = 0; i < totalChar; i++)
        {
            letters += alphabet[Random.Range(0, alphabet.Length)];
        }
        return letters;

    }
}
