/*
 * Runs the match scene as a player would. Each test starts from Play.Fresh, directly or through
 * Start or one of Play's other match helpers. It then sends script commands through Play.Do
 * (clicks, sticks, keys, waits, database removals) and writes other devices' records straight into
 * the database with Db.Set. Finally it checks the scene objects, PlayerPrefs and the database text
 * read back by Db.Get. Room builds every path from the roomtype and room prefs, so it only points
 * at the match once a room has been joined. Waits advance simulated time, so every timed
 * expectation below counts waited seconds.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The match's jobs (scene 1), one test each, as a player runs them from the start.</summary>
public class MatchTests
{
    /// <summary>An offline match with bots, or an online quick match alone in a new room.</summary>
    static health Start(bool offline)
    {
        Play.Fresh();
        // The one-second wait lets the match start before the player is looked up.
        Play.Do(offline ? "click menuManager offline" : "click menuManager searchRoom", "wait 1");
        return Play.Player();
    }

    /// <summary>
    /// Room paths are built with no separator before part. For example, with roomtype "q" and room
    /// "r5", "_arrow" gives "q/r5_arrow", a sibling node, while "/77" gives "q/r5/77", a child.
    /// </summary>
    static string Room(string part = "") { return PlayerPrefs.GetString("roomtype") + "/" + PlayerPrefs.GetString("room") + part; }

    /// <summary>
    /// The invariant culture keeps a dot as the decimal mark, so 1.5 is always written as "1.5" and
    /// never as "1,5".
    /// </summary>
    static string Num(float f) { return f.ToString(System.Globalization.CultureInfo.InvariantCulture); }

    /// <summary>Another device's arrow, written where this client reads shots.</summary>
    static void Shoot(string owner, float x, float z, int rotation, int damage = 30, int team = 0)
    {
        // The random child key keeps repeated shots apart: the int Range leaves out 99999, so keys
        // run from arrow0 to arrow99998. x, z and py are written as JSON strings, and the other
        // fields as numbers.
        Db.Set(Room("_arrow/arrow" + Random.Range(0, 99999)), "{\"o\":\"" + owner + "\",\"x\":\"" + Num(x) + "\",\"z\":\"" + Num(z) + "\",\"py\":\"1\",\"y\":" + rotation
            + ",\"r\":1,\"d\":" + damage + ",\"s\":\"8\",\"p\":6,\"i\":1,\"t\":" + team + "}");
    }

    [Fact]
    public void TheSavedHeroSpawnsWithItsSkills()
    {
        Play.Fresh();
        // The prefs are set before the click so that the match reads them when it spawns the
        // player.
        PlayerPrefs.SetInt("hero", 2);
        PlayerPrefs.SetInt("heart", 2);
        Play.Do("click menuManager offline", "wait 1");
        health h = Play.Player();
        Assert.True(h.playerModels[2].activeSelf);
        Assert.Equal(2, h.GetComponent<Attacking>().selectedArrowIndex);
        // Of the skill stack's first four children, the test takes only the active ones and
        // compares their sprite names; hero 2 is expected to show three skills.
        Assert.Equal(new[] { "skill9", "skill14", "skill19" }, Enumerable.Range(0, 4).Select(i => h.skillStack.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<UnityEngine.UI.Image>().sprite.name));
        Assert.Equal(new[] { true, true, false, false }, h.hearts.Select(g => g.activeSelf));
        // The spawn position must equal one of spawnPoint's children.
        Assert.Contains(h.transform.position, Enumerable.Range(0, h.spawnPoint.childCount).Select(i => h.spawnPoint.GetChild(i).position));
        Assert.False(h.skillAdd.activeSelf);
        // The skill choice appears only after about a second more has passed.
        Play.Do("wait 1.1");
        Assert.True(h.skillAdd.activeSelf);
    }

    [Fact]
    public void SticksMoveAimAndShoot()
    {
        health h = Start(true);
        var shots = new List<DataSnapshot>();
        FirebaseDatabase.DefaultInstance.GetReference(Room("_arrow")).ChildAdded += (s, e) => shots.Add(e.Snapshot);
        Vector3 from = h.transform.position;
        // About a second of full stick along +x (0.5 s, then another 0.5 s) should move the player
        // 2.7 to 3.3 units. Meanwhile the dynamic record carries r 1 while moving and r 0 after
        // stopping.
        Play.Do("stick left 1 0", "wait 0.5");
        Assert.Contains("\"r\":1", Db.Get(Room("_dyna/local")));
        Play.Do("wait 0.5", "stick left 0 0", "wait 0.1");
        Assert.InRange(h.transform.position.x - from.x, 2.7f, 3.3f);
        Assert.Contains("\"r\":0", Db.Get(Room("_dyna/local")));
        // A right stick of (0, -1) aims along -z, so the rotation target's y angle is 180;
        // releasing the stick hides the guide and fires.
        Play.Do("stick right 0 -1", "wait 0.1");
        Assert.True(h._controller.arrowGuide.activeSelf);
        Assert.Equal(180, h._controller.rotationTarget.eulerAngles.y, 1);
        Play.Do("stick right 0 0", "wait 0.3");
        Assert.False(h._controller.arrowGuide.activeSelf);
        GameObject shot = Play.Shown("arrow0(Clone)");
        Assert.True(shot.transform.position.z < h.transform.position.z - 1);
        // Exactly one shot record arrives, with the same eleven keys that Shoot writes.
        Assert.All(new[] { "o", "x", "z", "py", "y", "r", "d", "s", "p", "i", "t" }, key => Assert.True(Assert.Single(shots).HasChild(key)));
        // The _arrow node reads back as null, so the shot record was removed again after it was
        // written.
        Assert.Equal("null", Db.Get(Room("_arrow")));
    }

    [Fact]
    public void ArrowsHurtPushAndShakeThenEnd()
    {
        health h = Start(false);
        Vector3 at = h.transform.position;
        // This arrow starts 3 units behind the player at rotation 0 and 30 damage, so it flies
        // along +z into them. Health is expected to go from 100 to 70, with a +z push, a camera
        // shake and an end effect.
        Shoot("77", at.x, at.z - 3, 0);
        Play.Do("wait 0.4");
        Assert.Equal(70, h.healthCurrent);
        Assert.Equal("77", h.lastAttackId);
        Assert.True(h.GetComponent<Rigidbody>().velocity.z > 0);
        Assert.True(Camera().IsInvoking("stopShake"));
        Assert.NotNull(Play.Shown("arrow1 end(Clone)"));
        Play.Do("wait 0.6");
        // After the push the player has moved more than 0.3 units along +z, and the end effect is
        // gone.
        Assert.True(h.transform.position.z > at.z + 0.3f);
        Assert.Null(Play.Shown("arrow1 end(Clone)"));

        // A wall stops an arrow before its range ends.
        Shoot("77", -9, 0, 0);
        // The arrow is launched at x -9 and ends between z 0.5 and 2.
        Play.Do("wait 0.45");
        Assert.Null(Play.Shown("arrow1(Clone)"));
        Assert.InRange(Play.Shown("arrow1 end(Clone)").transform.position.z, 0.5f, 2f);
    }

    static ShakeCamera Camera() { return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<ShakeCamera>(); }

    [Fact]
    public void PickupsGiveExperienceOrHealthAndGoForEverybody()
    {
        health h = Play.OfflineAlone();
        // The loop waits up to 30 simulated seconds until at least one pickup of each kind is on
        // the ground.
        for (int i = 0; i < 30 && !(Items().Any(p => p.isHealth) && Items().Any(p => !p.isHealth)); i++) Play.Do("wait 1");
        expPickup exp = Items().First(p => !p.isHealth), heal = Items().First(p => p.isHealth);
        string key = exp.name;
        // Moving onto an experience pickup gives 1 on the xp bar. It also removes both the object
        // and its key from the room's _exp record.
        h.transform.position = exp.transform.position;
        Play.Do("wait 0.1");
        Assert.Equal(1, h.xpBar.value);
        Assert.Null(GameObject.Find(key));
        Assert.DoesNotContain("\"" + key + "\"", Db.Get(Room("_exp")));

        // Starting from 50, the health pickup is expected to raise health to 70.
        h.healthCurrent = 50;
        h.transform.position = heal.transform.position;
        Play.Do("wait 0.1");
        Assert.Equal(70, h.healthCurrent);

        Play.Do("wait 2.5");
        Play.Do("click health skillAddDone 2");
        Assert.False(h.skillAdd.activeSelf);
        // The pickup already gave 1 experience, so nine more make 10, which the test expects to
        // reach level 2 and reopen the skill choice.
        Engine.Do(() => { for (int i = 0; i < 9; i++) h.addExp(1); });
        Assert.Equal("LV 2", h.LevelTxt.text);
        Assert.True(h.skillAdd.activeSelf);
        Assert.True(h.skillStack.GetChild(0).gameObject.activeSelf);
    }

    /// <summary>The items on the ground, but for a spawn index that stands twice (a pickup racing a spawn).</summary>
    static IEnumerable<expPickup> Items()
    {
        var items = Engine.Objects().Select(g => g.GetComponent<expPickup>()).Where(p => p != null).ToList();
        // Names are counted across all items, so only names that occur once are kept. For example,
        // names e1, e2, e2 keep only e1.
        return items.Where(p => items.Count(q => q.name == p.name) == 1);
    }

    [Fact]
    public void FireBurnsEachSecondInside()
    {
        health h = Start(false);
        Vector3 outside = h.transform.position;
        h.transform.position = GameObject.FindGameObjectWithTag("Fire").transform.position;
        // Entering the fire costs 10 health at once and 10 more after a second; after leaving,
        // health stays at 80.
        Play.Do("wait 0.1");
        Assert.Equal(90, h.healthCurrent);
        Play.Do("wait 1");
        Assert.Equal(80, h.healthCurrent);
        h.transform.position = outside;
        Play.Do("wait 2");
        Assert.Equal(80, h.healthCurrent);
    }

    [Fact]
    public void BotsWalkFightDieAndComeBackStronger()
    {
        health player = Start(true);
        GameObject bot = Play.Shown("bot1");
        Vector3 from = bot.transform.position;
        Play.Do("wait 1");
        Assert.NotEqual(from, bot.transform.position);

        // Placing the bot 3 units from the player should make the player its attack target within
        // 0.1 s.
        bot.transform.position = player.transform.position + new Vector3(3, 0, 0);
        Play.Do("wait 0.1");
        Assert.Same(player.gameObject, bot.GetComponent<ai>().Attack);

        health b = bot.GetComponent<health>();
        for (int death = 0; death < 2; death++)
        {
            // Each 1000-damage hit credited to "local" kills the bot, and the 2.1 s wait lets it
            // come back before the next hit.
            Engine.Do(() => b.enterArrow(1000, 0, 0, 0, "local"));
            Play.Do("wait 2.1");
        }
        Assert.Equal("LV 2", player.LevelTxt.text);
        Assert.Equal(10, player.xpBar.value);
        // After two deaths the bot is back at full health with healthMax at least 100, one arrow
        // and an active object. The player has gained level 2 with 10 on the xp bar.
        Assert.True(b.healthMax >= 100);
        Assert.Equal(b.healthMax, b.healthCurrent);
        Assert.Equal(1, bot.GetComponent<Attacking>().arrowCount);
        Assert.True(bot.activeSelf);
    }

    [Fact]
    public void OtherPlayersAppearMoveDieAndLeave()
    {
        health h = Start(false);
        // An other player is described by three records: the base record with name, hero and team;
        // _real with position and rotation; and _dyna with maximum and current health and the
        // running flag. Here team 2 shows a blue bar and hero 2 the third model.
        Db.Set(Room("/77"), "{\"n\":\"Bob\",\"h\":2,\"t\":2}");
        Db.Set(Room("_real/77"), "{\"x\":\"1.5\",\"z\":\"2\",\"y\":90}");
        Db.Set(Room("_dyna/77"), "{\"m\":150,\"c\":120,\"r\":1}");
        Play.Do("wait 0.1");
        playerWrite other = Play.Shown("otherPlayer(Clone)").GetComponent<playerWrite>();
        Assert.Equal("Bob", other.playerName.text);
        Assert.True(other.playerModels[2].activeSelf);
        Assert.Equal(Color.blue, other.healthBarFill.color);
        Assert.Equal(1.5f, other.transform.position.x);
        Assert.Equal(2f, other.transform.position.z);
        Assert.Equal(90, other.lookRot.eulerAngles.y, 1);
        Assert.Equal(120, other.healthBar.value);
        Assert.True(other._anom.GetBool("isRunning"));

        // The own record is there for the others, with every key.
        Assert.Matches("\"h\":0,\"n\":\".+\",\"t\":0", Db.Get(Room("/" + PlayerPrefs.GetString("player"))));
        Assert.Matches("\"x\":\".+\",\"y\":0,\"z\":\".+\"", Db.Get(Room("_real/" + PlayerPrefs.GetString("player"))));

        // With current health at 0 the other player is hidden after 1.6 s, and a new x in _real
        // shows it again.
        Db.Set(Room("_dyna/77/c"), "0");
        Play.Do("wait 1.6");
        Assert.False(other.gameObject.activeSelf);
        Db.Set(Room("_real/77/x"), "\"3\"");
        Play.Do("wait 0.1");
        Assert.True(other.gameObject.activeSelf);

        string item = Items().First().name;
        Play.Do("db rm " + Room("_exp/" + item), "wait 0.1");
        Assert.Null(GameObject.Find(item));

        Play.Do("db rm " + Room("/77"), "wait 1.6");
        // The other player's object is destroyed, so it compares equal to null through Object's
        // overloaded ==.
        Assert.True(other == null);

        Db.Set(Room("/78"), "{\"n\":\"Cy\",\"h\":1,\"t\":0}");
        // After 30 waited seconds no other player is shown, and both notMoved and GameOver are
        // active.
        Play.Do("wait 30");
        Assert.Null(Play.Shown("otherPlayer(Clone)"));
        Assert.True(h.notMoved.activeSelf);
        Assert.True(h.GameOver.activeSelf);
    }

    [Fact]
    public void ScoreboardSortsScoresAndCreditsKills()
    {
        health h = Start(false);
        scoreBoard board = Play.The<scoreBoard>();
        string me = PlayerPrefs.GetString("player");
        Db.Set(Room("/77"), "{\"n\":\"Bob\",\"h\":2,\"t\":0}");
        Db.Set(Room("_scores/77"), "{\"s\":2,\"x\":3}");
        Play.Do("wait 0.1");
        Assert.Equal(new[] { "Bob", PlayerPrefs.GetString("playerName") }, board.textsName.Take(2).Select(t => t.text));
        // The expected scores fit 100 per s plus 10 per x: 2·100 + 3·10 = 230, and s 3 alone gives
        // 300.
        Assert.Equal(new[] { "230", "0" }, board.textsscores.Take(2).Select(t => t.text));
        // The own row is ranked second and coloured yellow until its score of 300 moves it to the
        // top and is saved as "last".
        Assert.Equal("2", board.selfIndex.text);
        Assert.Equal(Color.yellow, board.textsName[1].color);

        Db.Set(Room("_scores/" + me + "/s"), "3");
        Play.Do("wait 0.1");
        Assert.Equal(PlayerPrefs.GetString("playerName"), board.textsName[0].text);
        Assert.Equal("300", board.selfScore.text);
        Assert.Equal("300", PlayerPrefs.GetString("last"));

        // A 200-damage shot from 77 kills the player, so 77's s goes from 2 to 3.
        Shoot("77", h.transform.position.x, h.transform.position.z - 3, 0, 200);
        Play.Do("wait 0.5");
        Assert.Contains("\"s\":3", Db.Get(Room("_scores/77")));
        // Two kills by 77 reported at once, as by two clients: both count.
        Engine.Do(() => { h._playerFirebase.deadS(1, "77"); h._playerFirebase.deadS(1, "77"); });
        Play.Do("wait 0.1");
        Assert.Contains("\"s\":5", Db.Get(Room("_scores/77")));
    }

    [Fact]
    public void TeamMatchEndsAtThirtyWithCoinsBySide()
    {
        Play.Team5v5();
        Assert.Equal(1, SceneManager.current);
        Assert.Equal(1, PlayerPrefs.GetInt("team"));
        scoreBoard board = Play.The<scoreBoard>();
        Db.Set(Room("/5"), "{\"n\":\"P5\",\"h\":0,\"t\":2}");
        Db.Set(Room("_scores/5"), "{\"s\":12}");
        // The own team's total reaches 30 against 12, which is expected to end the match as a red
        // victory with 300 to 599 coins.
        Db.Set(Room("_scores/" + PlayerPrefs.GetString("player")), "{\"s\":30}");
        Play.Do("wait 0.1");
        Assert.Equal("30", board.red.text);
        Assert.Equal("12", board.blue.text);
        Assert.True(board.gameOverTeam.activeSelf);
        Assert.Equal("Red victory", board.teamVictory5.text);
        Assert.InRange(PlayerPrefs.GetInt("coin"), 300, 599);
        Assert.Equal("30", PlayerPrefs.GetString("last"));
    }

    [Fact]
    public void LastOneLeftWinsTheBattle()
    {
        Play.Fresh();
        Db.Use("matchdb-ba01");
        // Ann's lobby entry (no side) is what this match sees of her; Bob's client has started
        // and written its record, with a side.
        Db.Set("battlebeginner/room3", "{\"search\":1,\"11\":{\"n\":\"Ann\",\"h\":3},\"12\":{\"n\":\"Bob\",\"h\":0,\"t\":0}}");
        // The log is captured so that the test can check that no exception text was written during
        // the match.
        System.IO.StringWriter log = new System.IO.StringWriter();
        Debug.writer = log;
        // The eleven-second wait lets the battle room search finish and load the match scene.
        Play.Do("click menuManager searchBattleRoom", "wait 11");
        Assert.Equal(1, SceneManager.current);
        // Removing both other records leaves the local player alone, which is expected to show the
        // win with 300 to 499 coins.
        Play.Do("db rm " + Room("/11"), "db rm " + Room("/12"), "wait 0.1");
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.True(Play.The<scoreBoard>().YouWinBAttle.activeSelf);
        Assert.InRange(PlayerPrefs.GetInt("coin"), 300, 499);
    }

    [Fact]
    public void DeathOffersRevivesThenGameOver()
    {
        Play.Fresh();
        PlayerPrefs.SetInt("heart", 1);
        Play.Do("click menuManager searchRoom", "wait 1");
        health h = Play.Player();
        // The first death, with one heart saved, offers a heart revive that spends the heart and
        // restores 100 health.
        Play.Kill(h);
        Assert.True(h.resurrect.activeSelf && h.resHeart.activeSelf);
        Play.Do("click health heartResurrect");
        Assert.Equal(0, PlayerPrefs.GetInt("heart"));
        Assert.Equal(100, h.healthCurrent);
        Assert.False(h.resurrect.activeSelf || h.resHeart.activeInHierarchy);

        PlayerPrefs.SetInt("coin", 150);
        Play.Kill(h);
        Assert.True(h.resVideo.activeSelf);
        // With 150 coins the coin revive leaves 50, so it costs 100.
        Play.Do("click health coinResurrect");
        Assert.Equal(50, PlayerPrefs.GetInt("coin"));
        Assert.Equal(100, h.healthCurrent);

        PlayerPrefs.SetInt("heart", 1);
        PlayerPrefs.SetString("best", "20");
        Db.Set(Room("_scores/" + PlayerPrefs.GetString("player") + "/s"), "1");
        Play.Kill(h);
        // The revive timer starts at 9, and after 11 waited seconds the game-over screen replaces
        // it.
        Assert.Equal("9", h.resurrect.GetComponent<ressurect>().timer.text);
        Play.Do("wait 11");
        Assert.True(h.GameOver.activeSelf);
        Assert.False(h.resurrect.activeSelf);

        PlayerPrefs.SetInt("coin", 0);
        PlayerPrefs.SetInt("heart", 0);
        // With no coins or hearts after reset, the death goes straight to game over. The score s 1
        // shows as Last:100 and replaces the saved best of 20.
        Engine.Do(() => h.reset());
        Play.Kill(h);
        Assert.True(h.GameOver.activeSelf);
        Assert.Equal("Best:20", h.bestTxt.text);
        Assert.Equal("Last:100", h.LastTxt.text);
        Assert.Equal("100", PlayerPrefs.GetString("best"));
        int coins = PlayerPrefs.GetInt("coin");
        Assert.InRange(coins, 1, 100);
        Play.Do("wait 2");
        Assert.Equal(coins.ToString(), h.ioCoins.coinTx.text);

        Play.Do("click health goToHome");
        Assert.Equal(0, SceneManager.current);
        Play.Do("click menuManager offline", "wait 0.1");
        h = Play.Player();
        Play.Do("click health restart");
        Assert.Equal(1, SceneManager.current);
        // Restart reloads scene 1, so the previous player object is destroyed and compares equal
        // to null.
        Assert.True(h == null);
    }

    [Fact]
    public void TeamPlayersReviveAfterFiveSecondsAndBattleEndsAtDeath()
    {
        health h = Play.Team5v5();
        Play.Kill(h);
        // In a team match a death shows resurrect5 instead of the revive offer, and the player is
        // back at 100 health within 6 seconds.
        Assert.True(h.resurrect5.activeSelf);
        Assert.False(h.resurrect.activeSelf);
        Play.Do("wait 6");
        Assert.False(h.resurrect5.activeSelf);
        Assert.Equal(100, h.healthCurrent);

        Play.Fresh();
        Db.Use("matchdb-ba01");
        Db.Set("battlebeginner/room3", "{\"search\":1,\"11\":{\"n\":\"Ann\",\"h\":3}}");
        Play.Do("click menuManager searchBattleRoom", "wait 11");
        h = Play.Player();
        Play.Kill(h);
        Assert.True(h.GameOverBattle.activeSelf);
        Assert.False(h.resurrect.activeSelf);
        // A battle death shows GameOverBattle and removes the own record from the room.
        Assert.Equal("null", Db.Get(Room("/" + PlayerPrefs.GetString("player"))));
    }

    [Fact]
    public void HomeInAMatchClosesIt()
    {
        health h = Start(false);
        string me = PlayerPrefs.GetString("player");
        Play.Do("key Home");
        // The Home key closes the match with a restart button and removes the own records from the
        // room and from players; a team match closes without the restart.
        Assert.True(h.closeOver.activeSelf && h.closeOverRestart.activeInHierarchy);
        Assert.Equal("null", Db.Get(Room("/" + me)));
        Assert.Equal("null", Db.Get("players/" + me));

        // A team match closes with no restart.
        h = Play.Team5v5();
        Play.Do("key Home");
        Assert.True(h.closeOver.activeSelf);
        Assert.False(h.closeOverRestart.activeSelf);
    }
}
