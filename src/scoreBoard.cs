/*
 * Drives the match scoreboards and end panels. Start chooses the team or solo board unless
 * offline, and arms roomWinBool after 10 seconds. updateScoreBoard sorts solo scores and fills up
 * to six rows. updateScoreBoardTeam sums red and blue, ends the match at 30 and grants coins;
 * battleWinVoid shows the battle-win panel. updateSelf and updateSelfTeam turn score gains into
 * experience, and best and last scores are kept as strings in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holder filled once by its constructor: i goes to t, na to n, hero to h.
/// </summary>
internal class team
{
    public int t;
    public int h;
    public string n;
    public team(int i, string na, int hero)
    {
        t = i;
        n = na;
        h = hero;
    }
}
/// <summary>
/// Holder filled by its constructor: na goes to n, hero to h.
/// </summary>
internal class battleClass
{
    public int h;
    public string n;
    public battleClass(string na, int hero)
    {
        n = na;
        h = hero;
    }
}
public class scoreBoard : MonoBehaviour {

    public GameObject scoreBoardcscs;
    public GameObject scoreBoardTeam;
    public GameObject gameOverTeam;
    public GameObject gameOverRoom;
    public GameObject YouWinBAttle;
    public GameObject gameOver;
    public GameObject gameOOO;
    public Text[] textsName;
    public Text[] textsscores;
    public Text[] indexs;
    public Text selfIndex;
    public Text selfScore;
    public Text selfName;
    public Text teamVictory5;
    public Text TeamVIctoryROom;
    public Text bets5;
    public Text last5;
    public Text attackTeam;
    public Text attackRoom;
    public Text bestTxtBattleWin;
    public Text LastTxtBattleWin;
    public coinTo team5coin;
    public coinTo battleWIn;
    // level and point
    public Text selfScore1;
    public Text selfName1;
    public Text red;
    public Text blue;
    public health _health;
    string playerId;
    /// <summary>
    /// False for the first 10 seconds after Start; until then an empty side does not count as a
    /// win.
    /// </summary>
    bool roomWinBool;
    // Use this for initialization
    void Start () {
        if (PlayerPrefs.GetInt("offline") == 1)
        {
            return;
        }
        // Empties rows before the board is shown.
        clear();
        selfName.text = PlayerPrefs.GetString("playerName");
        if (PlayerPrefs.GetInt("team") != 0)
        {
            scoreBoardTeam.SetActive(true);
        }
        else
        {
            scoreBoardcscs.SetActive(true);
        }
        playerId = PlayerPrefs.GetString("playerName");
        Invoke("startRoomWin", 10);
	}
    void startRoomWin()
    {
        roomWinBool = true;
    }
	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// Sorts both arrays in place, so the caller's arrays are reordered. selfRow starts at 0, which
    /// means the caller's own entry must come first.
    /// </summary>
    public void updateScoreBoard(string[] idlist,int[] scores)
    {
        Debug.Log("upfate");
        clear();
        int selfRow = 0;
        // Exchange sort; each swap that moves the tracked index updates selfRow to its
        // new slot. With scores {3,8,5} the self entry ends at index 2.
        for (int i = 0; i < idlist.Length - 1; i++)
        {
            for (int j = i + 1; j < idlist.Length; j++)
            {
                if (scores[i] < scores[j])
                {
                    if (selfRow == i)
                    {
                        selfRow = j;
                    }
                    else if (selfRow == j)
                    {
                        selfRow = i;
                    }
                    int score = scores[i];
                    scores[i] = scores[j];
                    scores[j] = score;
                    string name = idlist[i];
                    idlist[i] = idlist[j];
                    idlist[j] = name;
                }
            }
        }
        // Shows at most six rows; the three Text arrays need at least that many entries.
        for (int i = 0; (i < idlist.Length) && (i < 6); i++)
        {
            indexs[i].color = Color.white;
            textsName[i].color = Color.white;
            textsscores[i].color = Color.white;
            indexs[i].gameObject.SetActive(true);
            textsName[i].text = idlist[i];
            textsscores[i].text = scores[i] + "";
        }
        // The own row is coloured only when it is one of the six.
        if (selfRow < 6)
        {
            indexs[selfRow].color = Color.yellow;
            textsName[selfRow].color = Color.yellow;
            textsscores[selfRow].color = Color.yellow;
        }
        // The rank is shown 1-based even when the row is outside the six. The own score is stored
        // as "last".
        selfIndex.text = (selfRow + 1) + "";
        selfScore.text = scores[selfRow] + "";
        PlayerPrefs.SetString("last", selfScore.text);
    }
    public void updateScoreBoardTeam(int[] scores, int[] teams)
    {
        // Ignored once any end panel is active, so the match end runs only once.
        if (YouWinBAttle.activeSelf || gameOver.activeSelf || gameOOO.activeSelf || gameOverTeam.activeSelf)
        {
            return;
        }
        // find red team and blue
        int redScore = 0;
        int blueScore = 0;
        bool hasBlue = false;       
        bool hasRed = false;
        // scores[0] is taken as the player's own score.
        selfScore1.text = scores[0] + "";
        PlayerPrefs.SetString("last", selfScore1.text);
        // A team value of 1 counts as red; any other value counts as blue.
        for (int i = 0; i < teams.Length; i++)
        {
            if (teams[i] == 1)
            {
                redScore += scores[i];
                hasRed = true;
            }
            else
            {
                blueScore += scores[i];
                hasBlue = true;
            }
        }
        red.text = redScore + "";
        blue.text = blueScore + "";

        //oneroom if destory the enemt
        if (!hasBlue && roomWinBool)
        {
            redScore = 30;
        }
        if (!hasRed && roomWinBool)
        {
            blueScore = 30;
        }

        // game over if equal 30
        if (redScore >= 30)
        {
            gameOverTeam.SetActive(true);
            firebaseSyncPlayers._fbsp.removeDB();
            if (PlayerPrefs.GetInt("team5Bool") == 1)
            {
                teamVictory5.text = "Red victory";
                teamVictory5.gameObject.transform.parent.GetComponent<Image>().color = Color.red;
                bets5.text = "Best:" + (PlayerPrefs.GetString("best") != string.Empty ? PlayerPrefs.GetString("best") : "0");
                last5.text = "Last:" + (PlayerPrefs.GetString("last") != string.Empty ? PlayerPrefs.GetString("last") : "0");
                // Best is replaced when last is numerically larger or when best is empty. With
                // last "12" and best "9", best becomes "12".
                if( PlayerPrefs.GetString("last") != string.Empty && PlayerPrefs.GetString("best") != string.Empty)
          {
                    if (int.Parse(PlayerPrefs.GetString("last")) > int.Parse( PlayerPrefs.GetString("best")))
                        {
                        PlayerPrefs.SetString("best", PlayerPrefs.GetString("last"));
                    }
                }else if (PlayerPrefs.GetString("last") != string.Empty && PlayerPrefs.GetString("best") == string.Empty)
                        {
                    PlayerPrefs.SetString("best", PlayerPrefs.GetString("last"));
                }
                attackTeam.text = selfScore1.text;
            }
            else
            {
                TeamVIctoryROom.text = "Red victory";
                TeamVIctoryROom.gameObject.transform.parent.GetComponent<Image>().color = Color.red;
                attackRoom.text = selfScore1.text;
            }
            // A player with team 1 gets the higher range here: own score 7 gives Random.Range(70,
            // 140), which yields 70 to 139.
            int ownScore = int.Parse(selfScore1.text);
            if (PlayerPrefs.GetInt("team")==1)
            {
                team5coin.toCoin(Random.Range(ownScore * 10, ownScore * 20));
            }
            else
            {
                team5coin.toCoin(Random.Range(ownScore * 5, ownScore * 10));
            }
        }
        if (blueScore >= 30)
        {
            gameOverTeam.SetActive(true);
            firebaseSyncPlayers._fbsp.removeDB();
            if (PlayerPrefs.GetInt("team5Bool") == 1)
            {
                teamVictory5.text = "Blue victory";
                teamVictory5.gameObject.transform.parent.GetComponent<Image>().color = Color.blue;
              
                bets5.text = "Best:" + (PlayerPrefs.GetString("best") != string.Empty?PlayerPrefs.GetString("best"):"0");
                last5.text = "Last:" + (PlayerPrefs.GetString("last") != string.Empty ? PlayerPrefs.GetString("last"):"0");



                if (PlayerPrefs.GetString("last") != string.Empty && PlayerPrefs.GetString("best") != string.Empty)
                {
                    if (int.Parse(PlayerPrefs.GetString("last")) > int.Parse(PlayerPrefs.GetString("best")))
                    {
                        PlayerPrefs.SetString("best", PlayerPrefs.GetString("last"));
                    }
                }
                else if (PlayerPrefs.GetString("last") != string.Empty && PlayerPrefs.GetString("best") == string.Empty)
                {
                    PlayerPrefs.SetString("best", PlayerPrefs.GetString("last"));
                }
                attackTeam.text = selfScore1.text;

            }
            else
            {
                TeamVIctoryROom.text = "Blue victory";
                TeamVIctoryROom.gameObject.transform.parent.GetComponent<Image>().color = Color.blue;
                attackRoom.text = selfScore1.text;
            }
            int ownScore = int.Parse(selfScore1.text);
            // In the blue win the ranges swap, so a team other than 1 gets ten to twenty times the
            // own score.
            if (PlayerPrefs.GetInt("team") != 1)
            {
                team5coin.toCoin(Random.Range(ownScore * 10, ownScore * 20));
            }
            else
            {
                team5coin.toCoin(Random.Range(ownScore * 5, ownScore * 10));
            }
        }
    }
    /// <summary>
    /// Calls removeDB, shows the win panel, and awards 300 to 499 coins; best is updated from last
    /// by the same rule as the team end.
    /// </summary>
    public void battleWinVoid()
    {
        firebaseSyncPlayers._fbsp.removeDB();
        //battle
        YouWinBAttle.SetActive(true);

        bestTxtBattleWin.text = "Best:" + (PlayerPrefs.GetString("best") != string.Empty ? PlayerPrefs.GetString("best") : "0");
        LastTxtBattleWin.text = "Last:" + (PlayerPrefs.GetString("last") != string.Empty ? PlayerPrefs.GetString("last") : "0");
        battleWIn.toCoin(Random.Range(300, 500));
        if (PlayerPrefs.GetString("last") != string.Empty && PlayerPrefs.GetString("best") != string.Empty)
        {
            if (int.Parse(PlayerPrefs.GetString("last")) > int.Parse(PlayerPrefs.GetString("best")))
            {
                PlayerPrefs.SetString("best", PlayerPrefs.GetString("last"));
            }
        }
        else if (PlayerPrefs.GetString("last") != string.Empty && PlayerPrefs.GetString("best") == string.Empty)
        {
            PlayerPrefs.SetString("best", PlayerPrefs.GetString("last"));
        }
    }
    /// <summary>
    /// A gain above 10 gives a tenth of it as experience in whole units. From 40 to 75 the gain is
    /// 35, so addExp(3); a gain of exactly 10 gives nothing.
    /// </summary>
    public void updateSelf(int score, int index)
    {
        int getExp = score - int.Parse(selfScore.text);
        if (getExp > 10)
        {
            _health.addExp(getExp / 10);
        }
        selfScore.text = score + "";
        selfIndex.text = index + "";
    }
    /// <summary>
    /// The team version passes the whole gain: from 20 to 35 the gain is 15, so addExp(15).
    /// </summary>
    public void updateSelfTeam(int score)
    {
        int getExp = score - int.Parse(selfScore1.text);
        if (getExp > 10)
        {
            _health.addExp(getExp);
        }
        selfScore1.text = score + "";
    }
    /// <summary>
    /// Blanks names and scores and hides rank labels; updateScoreBoard shows the rows it fills
    /// again.
    /// </summary>
    void clear()
    {
        foreach (Text tex in textsName)
        {
            tex.text = string.Empty;
        }
        foreach (Text tex in textsscores)
        {
            tex.text = string.Empty;
        }
        foreach (Text tex in indexs)
        {
            tex.gameObject.SetActive(false);
        }
    }
}
