/*
 * Drives the menu scene through Play's typed commands the way a player would. Each test starts
 * from Play.Fresh, so no saved prefs, scene or database data carry over from an earlier case.
 * Database records are seeded with Db.Use and Db.Set before the menu acts. Results are read back
 * from both PlayerPrefs and Db.Get, so the local save and the shared record are checked together.
 * Waits advance the game clock so countdowns and delayed database answers run before the asserts.
 * Several tests point Debug.writer at a StringWriter to show that a later database change raises
 * no exception in a handler that should be gone.
 */
using System.Linq;
using System.IO;
using Firebase.Database;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The menu's jobs (scene 0), one test each, as a player runs them from the start.</summary>
public class MenuTests
{
    /// <summary>
    /// An empty saved name is replaced on load by a generated one, which is also shown in the name
    /// field. Typing Robin saves that name. Typing nothing afterwards still leaves a non-empty
    /// saved name rather than an empty one.
    /// </summary>
    [Fact]
    public void EmptyNameBecomesRandomAndTypedNameIsKept()
    {
        Play.Fresh();
        string random = PlayerPrefs.GetString("playerName");
        Assert.NotEqual(string.Empty, random);
        Assert.Equal(random, Play.The<menuManager>().nameInp.text);
        Play.Do("type menuManager.nameInp Robin");
        Assert.Equal("Robin", PlayerPrefs.GetString("playerName"));
        Play.Do("type menuManager.nameInp");
        Assert.NotEqual(string.Empty, PlayerPrefs.GetString("playerName"));
    }

    /// <summary>
    /// With no best score, stepping forward shows lock1 and keeps beginner saved. A best of 1500 is
    /// enough for master but not for god, and 3001 is enough for god. After changing best, the test
    /// steps away and back so the arena is checked again on arrival. Two steps back return to
    /// beginner, so prev walks the same order as next.
    /// </summary>
    [Fact]
    public void ArenasUnlockAboveTheirLimits()
    {
        Play.Fresh();
        menuManager menu = Play.The<menuManager>();
        Play.Do("click menuManager next");
        Assert.True(menu.lock1.activeSelf);
        Assert.Equal("beginner", PlayerPrefs.GetString("arena"));
        PlayerPrefs.SetString("best", "1500");
        Play.Do("click menuManager prev", "click menuManager next");
        Assert.False(menu.lock1.activeSelf);
        Assert.Equal("master", PlayerPrefs.GetString("arena"));
        Play.Do("click menuManager next");
        Assert.True(menu.lock2.activeSelf);
        Assert.Equal("master", PlayerPrefs.GetString("arena"));
        Play.Do("click menuManager prev");
        Assert.False(menu.lock2.activeSelf);
        PlayerPrefs.SetString("best", "3001");
        Play.Do("click menuManager next");
        Assert.Equal("god", PlayerPrefs.GetString("arena"));
        Play.Do("click menuManager prev", "click menuManager prev");
        Assert.Equal("beginner", PlayerPrefs.GetString("arena"));
    }

    /// <summary>
    /// 500 coins buy hero 1 outright, leaving 0, and make it selected. Hero 2 then reports Not
    /// enough and the selection stays at 1. Hero 0 needs no coins. Reselecting hero 1 costs
    /// nothing, so ownership is kept apart from the current selection.
    /// </summary>
    [Fact]
    public void ShopBuysWithCoinsAndSelectsOwnedHeroes()
    {
        Play.Fresh();
        Play.Do("click coinCalc addCoin 500");
        Assert.Contains("cointx: 500", Play.Do("show cointx"));
        Play.Do("click custom SelectHero 1");
        Assert.Equal(0, PlayerPrefs.GetInt("coin"));
        Assert.Equal(1, PlayerPrefs.GetInt("hero"));
        Assert.Contains("cointx: 0", Play.Do("show cointx"));
        Assert.Contains("hero1 label: Selected", Play.Do("show hero1"));
        Play.Do("click custom SelectHero 2");
        Assert.Contains("hero2 label: Not enough", Play.Do("show hero2"));
        Assert.Equal(1, PlayerPrefs.GetInt("hero"));
        Play.Do("click custom SelectHero 0");
        Assert.Equal(0, PlayerPrefs.GetInt("hero"));
        Play.Do("click custom SelectHero 1");
        Assert.Equal(0, PlayerPrefs.GetInt("coin"));
        Assert.Equal(1, PlayerPrefs.GetInt("hero"));
    }

    /// <summary>
    /// A beginner room holding two players has space. The search joins room5, loads scene 1,
    /// records the player's id with value 1 under players, and writes the saved name into the room.
    /// </summary>
    [Fact]
    public void QuickMatchJoinsARoomWithSpaceOrMakesOne()
    {
        Play.Fresh();
        Db.Use("matchdb-on01");
        Db.Set("iobeginner/room5", "{\"1\":{\"n\":\"Ann\"},\"2\":{\"n\":\"Bo\"}}");
        // The one-second wait lets the database reads and the scene load finish before anything is
        // asserted.
        Play.Do("click menuManager searchRoom", "wait 1");
        Assert.Equal(1, SceneManager.current);
        Assert.Equal("room5", PlayerPrefs.GetString("room"));
        string id = PlayerPrefs.GetString("player");
        Assert.Contains("\"" + id + "\":1", Db.Get("players"));
        Assert.Contains("\"n\":\"" + PlayerPrefs.GetString("playerName") + "\"", Db.Get("iobeginner/room5/" + id));

        // With ten entries, room5 counts as full. A new room is made instead: its name still
        // starts with room but is not room5.
        Play.Fresh();
        Db.Use("matchdb-on01");
        Db.Set("iobeginner/room5", "{" + string.Join(",", System.Linq.Enumerable.Range(1, 10).Select(i => "\"" + i + "\":{\"n\":\"P\"}")) + "}");
        Play.Do("click menuManager searchRoom", "wait 1");
        Assert.Equal(1, SceneManager.current);
        Assert.StartsWith("room", PlayerPrefs.GetString("room"));
        Assert.NotEqual("room5", PlayerPrefs.GetString("room"));
    }

    /// <summary>
    /// One player waiting on side 1 puts this player on side 2, so myTeam is 2. Ann fills row 0
    /// with the icon at heroIcons[1] from her h of 1. The own name lands in row 5, side 2's first
    /// row, on the highlight colour (0, 1, 0.9). After the ten-second countdown, scene 1 loads with
    /// team5Bool and team 2 saved, and the search flag is removed from the room.
    /// </summary>
    [Fact]
    public void Public5v5BalancesListsAndStartsAfterTheCountdown()
    {
        Play.Fresh();
        Db.Use("matchdb-az01");
        Db.Set("o55/room7", "{\"search\":1,\"11\":{\"n\":\"Ann\",\"h\":1,\"t\":1}}");
        Play.Do("click menuManager searchRoom5vs5", "wait 1");
        menuManager menu = Play.The<menuManager>();
        Assert.Equal(2, menu.myTeam);
        Assert.Equal("Ann", menu.team5vs5[0].text);
        Assert.Same(menu.heroIcons[1], menu.team5vs5OnlineImage[0].sprite);
        Assert.Equal(PlayerPrefs.GetString("playerName"), menu.team5vs5[5].text);
        Assert.Equal(new Color(0, 1, 0.9f), menu.team5vs5[5].transform.parent.GetComponent<UnityEngine.UI.Image>().color);
        Assert.StartsWith("Starting in:", menu.teamTimeCounterTxts.text);
        // Capturing the log across the countdown shows that starting the match throws in no
        // listener.
        StringWriter log = new StringWriter();
        Debug.writer = log;
        Play.Do("wait 10");
        Assert.Equal(1, SceneManager.current);
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.Equal(1, PlayerPrefs.GetInt("team5Bool"));
        Assert.Equal(2, PlayerPrefs.GetInt("team"));
        Assert.DoesNotContain("search", Db.Get("o55/room7"));
    }

    /// <summary>
    /// Ann, waiting under the search flag, makes two players. The list shows her first and this
    /// player second. The countdown then starts the match in room3 with battleBool saved.
    /// </summary>
    [Fact]
    public void BattleRoyaleStartsWithTwoPlayersAfterTheCountdown()
    {
        Play.Fresh();
        Db.Use("matchdb-ba01");
        Db.Set("battlebeginner/room3", "{\"search\":1,\"11\":{\"n\":\"Ann\",\"h\":3}}");
        Play.Do("click menuManager searchBattleRoom", "wait 1");
        menuManager menu = Play.The<menuManager>();
        Assert.Equal("Ann", menu.battle[0].text);
        Assert.Equal(PlayerPrefs.GetString("playerName"), menu.battle[1].text);
        Play.Do("wait 10");
        Assert.Equal(1, SceneManager.current);
        Assert.Equal(1, PlayerPrefs.GetInt("battleBool"));
        Assert.Equal("room3", PlayerPrefs.GetString("room"));
    }

    /// <summary>
    /// The created code is three lowercase letters followed by 1d, shown as id: code, with the host
    /// in row 0. A guest with key 500 is written straight into the room. The host's side change is
    /// then stored as t 2 under the host's id. Starting loads scene 1 within 0.1 seconds, saving
    /// team 2 and roomBool.
    /// </summary>
    [Fact]
    public void PrivateRoomIsJoinedByItsCodeAndStartedByItsHost()
    {
        Play.Fresh();
        Play.Do("click menuManager createRoom5vs5", "wait 1");
        menuManager menu = Play.The<menuManager>();
        string code = PlayerPrefs.GetString("room");
        Assert.Matches("^[a-z]{3}1d$", code);
        Assert.Equal("id: " + code, menu.name5.text);
        Assert.Equal(PlayerPrefs.GetString("playerName"), menu.room5[0].text);
        Db.Set("room5vs5/" + code + "/500", "{\"n\":\"Guest\",\"h\":0,\"t\":1}");
        Play.Do("click menuManager ChangeTeaminRoom");
        Assert.Contains("\"t\":2", Db.Get("room5vs5/" + code + "/" + PlayerPrefs.GetString("player")));
        Play.Do("click menuManager startRoom", "wait 0.1");
        Assert.Equal(1, SceneManager.current);
        Assert.Equal(2, PlayerPrefs.GetInt("team"));
        Assert.Equal(1, PlayerPrefs.GetInt("roomBool"));

        // Another device's code, joined from this one.
        Play.Fresh();
        // The host's room exists only in the 8c01 database, and the app is then pointed back at
        // 1d01. Joining with QWE8C still finds the host, so the join is expected to pick the
        // database from the code's last two characters, in any letter case. zzz1d finds nothing
        // and raises the alert.
        Db.Use("matchdb-8c01");
        Db.Set("room5vs5/qwe8c", "{\"9\":{\"n\":\"Host\",\"h\":0,\"t\":1}}");
        Db.Use("matchdb-1d01");
        menu = Play.The<menuManager>();
        // With an empty code field, JoinRoom opens no search panel.
        Play.Do("click menuManager JoinRoom");
        Assert.False(menu.searchR.activeSelf);
        Play.Do("type menuManager.roomInput zzz1d", "click menuManager JoinRoom", "wait 0.1");
        Assert.True(menu.joinRoomAlert.activeSelf);
        Play.Do("type menuManager.roomInput QWE8C", "click menuManager JoinRoom", "wait 0.1");
        Assert.True(menu.room5ga.activeSelf);
        Assert.Equal("Host", menu.room5[0].text);
        Assert.Contains("\"t\":1", Db.Get("room5vs5/qwe8c/" + PlayerPrefs.GetString("player")));
        StringWriter log = new StringWriter();
        Debug.writer = log;
        // The host's start arrives as the value start under the fixed key in the room. The joiner
        // follows into scene 1 on side 1 and logs no exception.
        Db.Set("room5vs5/qwe8c/asdlkjert542jj", "\"start\"");
        Play.Do("wait 0.1");
        Assert.Equal(1, SceneManager.current);
        Assert.Equal(1, PlayerPrefs.GetInt("team"));
        Assert.DoesNotContain("Exception", log.ToString());

        Play.Fresh();
        Play.Do("click menuManager createRoom5vs5", "wait 1");
        code = PlayerPrefs.GetString("room");
        // The creator's cancel deletes the whole room, which Db.Get reports as null.
        Play.Do("click menuManager cancelRoom");
        Assert.Equal("null", Db.Get("room5vs5/" + code));
        // A joiner who leaves is not taken along when the room starts.
        Db.Set("room5vs5/qwe1d", "{\"9\":{\"n\":\"Host\",\"h\":0,\"t\":1}}");
        // The joiner enters and cancels before the start is written. The start that follows must
        // then log no exception on this device.
        Play.Do("type menuManager.roomInput qwe1d", "click menuManager JoinRoom", "wait 0.1", "click menuManager cancelRoom");
        Debug.writer = log = new StringWriter();
        Db.Set("room5vs5/qwe1d/asdlkjert542jj", "\"start\"");
        Play.Do("wait 0.1");
        Assert.DoesNotContain("Exception", log.ToString());
    }

    /// <summary>
    /// A created team code ends in az and is shown as id: code. The host's side change is stored in
    /// the team record as 2. startTeam moves the team into a public o55 room, saves roomtype o55,
    /// writes the host there with t 2, and deletes the team record. Cancelling the 5v5 search then
    /// hides its panel and removes the player from players.
    /// </summary>
    [Fact]
    public void PrivateTeamMovesIntoA5v5RoomKeepingItsSides()
    {
        Play.Fresh();
        Play.Do("click menuManager createTeam5vs5", "wait 1");
        menuManager menu = Play.The<menuManager>();
        string code = PlayerPrefs.GetString("room");
        Assert.Matches("^[a-z]{3}az$", code);
        Assert.Equal("id: " + code, menu.teamName.text);
        Play.Do("click menuManager ChangeTeaminTeam5");
        Assert.Contains("\"chant123dfe456h\":2", Db.Get("created5v5/" + code));
        Play.Do("click menuManager startTeam", "wait 0.1");
        Assert.Equal("o55", PlayerPrefs.GetString("roomtype"));
        Assert.Contains("\"t\":2", Db.Get("o55/" + PlayerPrefs.GetString("room") + "/" + PlayerPrefs.GetString("player")));
        Assert.Equal("null", Db.Get("created5v5/" + code));
        Assert.True(menu.team5vs5Ga.activeSelf);
        Play.Do("click menuManager cancelTeam5vs5");
        Assert.False(menu.team5vs5Ga.activeSelf);
        Assert.Equal("null", Db.Get("players/" + PlayerPrefs.GetString("player")));

        // A member takes the host's side (side 1 while the host has not changed it), and follows
        // the host into the room.
        Play.Fresh();
        // The team exists only in the b301 database. kkkxx fails, leaving the join panel and alert
        // open and no search panel. KKKB3 is found in upper case. Writing room42 under the fixed
        // key moves the member into o55/room42 on side 1, the host's unchanged side.
        Db.Use("matchdb-b301");
        Db.Set("created5v5/kkkb3", "{\"9\":{\"n\":\"Host\",\"h\":0,\"t\":1}}");
        menu = Play.The<menuManager>();
        Play.Do("type menuManager.teamInput kkkxx", "click menuManager JoinTeam", "wait 0.1");
        Assert.True(menu.joinTeam.activeSelf && menu.joinTeamAlert.activeSelf);
        Assert.False(menu.searchR.activeSelf);
        Play.Do("type menuManager.teamInput KKKB3", "click menuManager JoinTeam", "wait 0.1");
        Assert.True(menu.team5ga.activeSelf);
        Assert.True(menu.team1_5vs.activeSelf);
        Assert.Equal("Host", menu.team5[0].text);
        Db.Set("created5v5/kkkb3/asdlkjert542jj", "\"room42\"");
        Play.Do("wait 0.1");
        Assert.Equal("room42", PlayerPrefs.GetString("room"));
        Assert.Contains("\"t\":1", Db.Get("o55/room42/" + PlayerPrefs.GetString("player")));

        Play.Fresh();
        Play.Do("click menuManager createTeam5vs5", "wait 1");
        code = PlayerPrefs.GetString("room");
        // The creator's cancelTeam deletes the team record and closes the team panel.
        Play.Do("click menuManager cancelTeam");
        Assert.Equal("null", Db.Get("created5v5/" + code));
        Assert.False(menu.team5ga.activeSelf);
    }

    /// <summary>
    /// After the battle search is cancelled, the test waits 12 seconds, longer than the countdown.
    /// The player must then be gone from the room and from players, the database offline, and the
    /// scene still 0. Filling the left room to ten with the search flag afterwards must log no
    /// exception and leave the battle panel closed.
    /// </summary>
    [Fact]
    public void LeavingASearchRemovesThePlayerAndGoesOffline()
    {
        Play.Fresh();
        Play.Do("click menuManager searchBattleRoom", "wait 1");
        menuManager menu = Play.The<menuManager>();
        string id = PlayerPrefs.GetString("player"), room = "battlebeginner/" + PlayerPrefs.GetString("room");
        Assert.Contains("\"" + id + "\"", Db.Get(room));
        Play.Do("click menuManager cancelBattle", "wait 12");
        // The left room filling up reaches no handler of this menu.
        StringWriter log = new StringWriter();
        Debug.writer = log;
        Db.Set(room, "{\"search\":1," + Play.Players(10) + "}");
        Play.Do("wait 0.1");
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.False(menu.battleRoom.activeSelf);
        Assert.Equal(string.Empty, Play.Do("show battle"));
        Assert.DoesNotContain("\"" + id + "\"", Db.Get(room));
        Assert.Equal("null", Db.Get("players/" + id));
        Assert.False(FirebaseDatabase.DefaultInstance.online);
        Assert.Equal(0, SceneManager.current);

        // The public 5v5 search is left the same way: the player's entry under the room is
        // removed, and the scene stays at 0.
        Play.Do("click menuManager searchRoom5vs5", "wait 1");
        id = PlayerPrefs.GetString("player");
        room = "o55/" + PlayerPrefs.GetString("room");
        Play.Do("click menuManager cancelTeam5vs5", "wait 12");
        Assert.False(menu.team5vs5Ga.activeSelf);
        Assert.Equal("null", Db.Get(room + "/" + id));
        Assert.Equal(0, SceneManager.current);
    }

    /// <summary>
    /// With no network, the offline button still loads scene 1, saves offline as 1 and places bots,
    /// which show bot reports by position.
    /// </summary>
    [Fact]
    public void OfflineMatchNeedsNoDatabase()
    {
        Play.Fresh();
        Application.internetReachability = NetworkReachability.NotReachable;
        Play.Do("click menuManager offline", "wait 1");
        Assert.Equal(1, SceneManager.current);
        Assert.Equal(1, PlayerPrefs.GetInt("offline"));
        Assert.Contains("bot2 at", Play.Do("show bot"));
    }

    /// <summary>
    /// Searching while unreachable opens no search panel, stays in scene 0 and adds a noInternet
    /// prompt under Canvas.
    /// </summary>
    [Fact]
    public void NoConnectionPromptsAndThePingIsShown()
    {
        Play.Fresh();
        Application.internetReachability = NetworkReachability.NotReachable;
        menuManager menu = Play.The<menuManager>();
        Play.Do("click menuManager searchRoom", "wait 1");
        Assert.False(menu.searchR.activeSelf);
        Assert.Equal(0, SceneManager.current);
        Assert.Contains("Canvas/noInternet(Clone)", Play.Do("show noInternet"));

        // With a 0.12 second answer delay, the shown ping must read between 100 and 149 ms. The
        // first ping bar is shown and the menu's high-ping marker is active.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        FirebaseDatabase.answerDelay = 0.12f;
        Play.Do("click menuManager searchBattleRoom", "wait 2");
        Assert.Matches(@"^Canvas/pingBar0\nCanvas/ping: Ping: 1[0-4]\dms$", Play.Do("show ping"));
        Assert.True(menu._bandwidth.inMenuPingHigh.activeSelf);
    }

    /// <summary>
    /// While no ad is ready, showAd hides the button and pays nothing. Once an ad is ready and
    /// finishes, the button returns and 500 coins are paid and shown.
    /// </summary>
    [Fact]
    public void FinishedAdsPayCoins()
    {
        Play.Fresh();
        unityad ad = Play.The<unityad>();
        Play.Do("click unityad showAd");
        Assert.False(ad.AdsBtn.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("coin"));
        Advertisement.ready = true;
        Advertisement.result = ShowResult.Finished;
        Play.Do("wait 0.1", "click unityad showAd");
        Assert.True(ad.AdsBtn.activeSelf);
        Assert.Equal(500, PlayerPrefs.GetInt("coin"));
        Assert.Contains("cointx: 500", Play.Do("show cointx"));
    }

    /// <summary>
    /// Each of the three link buttons logs one OpenURL call. Two Escapes half a second apart do not
    /// quit, but two with no wait between them do, so the second press must follow the first
    /// closely.
    /// </summary>
    [Fact]
    public void BackTwiceQuitsAndLinksOpen()
    {
        Play.Fresh();
        StringWriter log = new StringWriter();
        Debug.writer = log;
        Play.Do("click playManager fb", "click playManager gmai", "click playManager rateMe");
        Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(log.ToString(), "OpenURL https://").Count);
        Play.Do("key Escape", "wait 0.5", "key Escape", "wait 0.5");
        Assert.False(Application.quitRequested);
        Play.Do("key Escape", "key Escape");
        Assert.True(Application.quitRequested);
    }
}
