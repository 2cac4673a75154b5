/*
 * Pins down the rules behind the menu jobs: ranking and team wins, levels, hero armor and healing,
 * the skill chooser, revive offers, coin counting and ad rewards, database shard choice, ping
 * warnings, side filling and arrow sides. Many cases start from Play.OfflineAlone, which removes
 * the bots so only the player changes state, and then call component methods directly through
 * Engine.Do. The rest seed database records and drive the menu first, as a player would.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The rules and branches the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Scores 3, 8 and 5 sort to a, b, me. The own row is third, so selfIndex and selfScore both
    /// read 3. That row's score turns yellow while the top row stays white, and row 3 is hidden
    /// because only three players exist.
    /// </summary>
    [Fact]
    public void ScoreboardSortsAndFollowsTheOwnRow()
    {
        health h = Play.OfflineAlone();
        scoreBoard board = Play.The<scoreBoard>();
        Engine.Do(() => board.updateScoreBoard(new[] { "me", "a", "b" }, new[] { 3, 8, 5 }));
        Assert.Equal(new[] { "a", "b", "me" }, board.textsName.Take(3).Select(t => t.text));
        Assert.Equal("3", board.selfIndex.text);
        Assert.Equal("3", board.selfScore.text);
        Assert.Equal(Color.yellow, board.textsscores[2].color);
        Assert.Equal(Color.white, board.textsscores[0].color);
        Assert.False(board.indexs[3].gameObject.activeSelf);

        // Ranked eighth: no row is coloured, and the own rank and score still follow.
        Engine.Do(() => board.updateScoreBoard(new[] { "me", "a", "b", "c", "d", "e", "f", "g" }, new[] { 1, 9, 9, 9, 9, 9, 9, 9 }));
        // A score of 1 behind seven 9s ranks eighth. last saves the own score, 1, not the rank.
        Assert.Equal("8", board.selfIndex.text);
        Assert.Equal("1", PlayerPrefs.GetString("last"));
        Assert.DoesNotContain(Color.yellow, board.textsName.Select(t => t.color));
    }

    /// <summary>
    /// With team 2 saved, 29 stays below the winning mark. The equal-count call ends nothing until
    /// startRoomWin is sent, after which the same values end the match as Blue victory with
    /// attackRoom showing 5. The award lands between 50 and 99. The later winning call keeps coins
    /// in that range, so no second award of at least 50 is added.
    /// </summary>
    [Fact]
    public void TeamsWinAtThirtyOrWhenTheOtherSideIsGoneAfterTenSeconds()
    {
        Play.OfflineAlone();
        scoreBoard board = Play.The<scoreBoard>();
        PlayerPrefs.SetInt("team", 2);
        Engine.Do(() => board.updateScoreBoardTeam(new[] { 5, 29 }, new[] { 2, 1 }));
        Assert.False(board.gameOverTeam.activeSelf);
        Engine.Do(() => board.updateScoreBoardTeam(new[] { 5, 8 }, new[] { 2, 2 }));
        Assert.False(board.gameOverTeam.activeSelf);
        Engine.Do(() => board.gameObject.SendMessage("startRoomWin"));
        Engine.Do(() => board.updateScoreBoardTeam(new[] { 5, 8 }, new[] { 2, 2 }));
        Assert.True(board.gameOverTeam.activeSelf);
        Assert.Equal("Blue victory", board.TeamVIctoryROom.text);
        Assert.Equal("5", board.attackRoom.text);
        Assert.InRange(PlayerPrefs.GetInt("coin"), 50, 99);
        Engine.Do(() => board.updateScoreBoardTeam(new[] { 40, 8 }, new[] { 1, 2 }));
        Assert.InRange(PlayerPrefs.GetInt("coin"), 50, 99);
    }

    /// <summary>
    /// Thirty-six single points trace the thresholds. Nine adds show no label, the tenth reaches LV
    /// 2, the next thirteen show LV 2, and the 23rd reaches LV 3. The last thirteen points leave
    /// the bar at 13 of 16, so each level needs 10, 13, 16 and so on. 2000 more points end at Max.
    /// </summary>
    [Fact]
    public void LevelsNeedThreeMoreEachAndStopAfterTwentyFive()
    {
        health h = Play.OfflineAlone();
        var levels = new List<string>();
        Engine.Do(() => { for (int i = 0; i < 36; i++) { h.addExp(1); levels.Add(h.LevelTxt.text); } });
        Assert.Equal(9, levels.Count(l => l == string.Empty));
        Assert.Equal(13, levels.Count(l => l == "LV 2"));
        Assert.Equal("LV 3", levels[35]);
        Assert.Equal(13, h.xpBar.value);
        Assert.Equal(16, h.xpBar.maxValue);
        Engine.Do(() => { for (int i = 0; i < 2000; i++) h.addExp(1); });
        Assert.Equal("Max", h.LevelTxt.text);
    }

    /// <summary>
    /// Hero 1 drops to 83 after a 20-point hit and is pushed away from the shooter at x minus 2,
    /// with velocity 9 along x. Entering and leaving fire costs it 9 more. Hero 2 drops to 94 on
    /// entering fire and to 78 a second later, and healing 5 lifts it by 10, to 88.
    /// </summary>
    [Fact]
    public void ArmorPushArmorFireArmorAndDoubleHealing()
    {
        health h = Play.OfflineAlone(1);
        Engine.Do(() => h.enterArrow(20, 10, h.transform.position.x - 2, h.transform.position.z, "x"));
        Assert.Equal(83, h.healthCurrent);
        Assert.Equal(9, h.GetComponent<Rigidbody>().velocity.x, 3);
        Engine.Do(() => { h.EnterFire(); h.ExitFire(); });
        Assert.Equal(74, h.healthCurrent);

        h = Play.OfflineAlone(2);
        Engine.Do(() => h.EnterFire());
        Assert.Equal(94, h.healthCurrent);
        Play.Do("wait 1.1");
        Assert.Equal(78, h.healthCurrent);
        Engine.Do(() => { h.ExitFire(); h.addHealth(5); });
        Assert.Equal(88, h.healthCurrent);
    }

    /// <summary>
    /// Three hundred draws must cover every name in each band. The first slot uses entries 1 to 7,
    /// the second 9 to 15 and the third 17 onward. Dash entries and indexes 0, 8 and 16 are left
    /// out of every expected set.
    /// </summary>
    [Fact]
    public void TheSkillChooserOffersOneOfEachBandAndNoEmptySkill()
    {
        health h = Play.OfflineAlone();
        var offered = new HashSet<string>[] { new HashSet<string>(), new HashSet<string>(), new HashSet<string>() };
        for (int i = 0; i < 300; i++)
        {
            Engine.Do(() => h.gameObject.SendMessage("skillAddF"));
            offered[0].Add(h.tex1.text); offered[1].Add(h.tex2.text); offered[2].Add(h.tex3.text);
        }
        Assert.Equal(h.skillNames.Skip(1).Take(7).Where(n => n != "-").ToHashSet(), offered[0]);
        Assert.Equal(h.skillNames.Skip(9).Take(7).Where(n => n != "-").ToHashSet(), offered[1]);
        Assert.Equal(h.skillNames.Skip(17).Where(n => n != "-").ToHashSet(), offered[2]);
    }

    /// <summary>
    /// Dying with one heart and 100 coins shows the combined heart-and-video offer instead of
    /// either single one, and the countdown shows both its heart and ress parts.
    /// </summary>
    [Fact]
    public void ReviveChoicesFollowHeartsAndCoins()
    {
        Play.Fresh();
        PlayerPrefs.SetInt("heart", 1);
        PlayerPrefs.SetInt("coin", 100);
        Play.Do("click menuManager searchRoom", "wait 1");
        health h = Play.Player();
        Play.Kill(h);
        Assert.True(h.resHeartAndVideo.activeSelf);
        Assert.False(h.resHeart.activeSelf || h.resVideo.activeSelf);
        ressurect countdown = h.resurrect.GetComponent<ressurect>();
        Assert.True(countdown.heart.activeSelf && countdown.ress.activeSelf);
    }

    /// <summary>
    /// toCoin saves 12 at once. After half a second, frames show 5, 10 and 15, then settle at the
    /// award of 12.
    /// </summary>
    [Fact]
    public void CoinsCountUpInStepsOfFiveToTheAward()
    {
        health h = Play.OfflineAlone();
        coinTo coins = h.ioCoins;
        h.GameOver.SetActive(true);
        Engine.Do(() => coins.toCoin(12));
        Assert.Equal(12, PlayerPrefs.GetInt("coin"));
        Play.Do("wait 0.5");
        var shown = new List<string>();
        for (int i = 0; i < 5; i++) { Engine.Frame(); shown.Add(coins.coinTx.text); }
        Assert.Equal(new[] { "5", "10", "15", "12", "12" }, shown);
    }

    /// <summary>
    /// A score of 100 is written into the room's scores record before death, so the award falls
    /// between 100 and 199. A finished ad doubles both the saved and the shown coins.
    /// </summary>
    [Fact]
    public void AFinishedAdDoublesTheMatchCoinsOnce()
    {
        Play.Fresh();
        Advertisement.ready = true;
        Advertisement.result = ShowResult.Finished;
        Play.Do("click menuManager searchRoom", "wait 1");
        health h = Play.Player();
        Db.Set(PlayerPrefs.GetString("roomtype") + "/" + PlayerPrefs.GetString("room") + "_scores/" + PlayerPrefs.GetString("player") + "/s", "100");
        Play.Kill(h);
        int award = PlayerPrefs.GetInt("coin");
        Assert.InRange(award, 100, 199);
        Assert.True(h.GameOver.GetComponent<unityadGame>().btns.activeSelf);
        Play.Do("click unityadGame showAd", "wait 3");
        Assert.Equal(2 * award, PlayerPrefs.GetInt("coin"));
        Assert.Equal((2 * award).ToString(), h.ioCoins.coinTx.text);

        // The menu shows no other ad right after it, but does after a match without one.
        Play.Do("click health goToHome", "wait 0.1");
        // Returning home after the in-match ad leaves Advertisement.shown at 1. A match without an
        // ad makes the next return show one, for 2.
        Assert.Equal(1, Advertisement.shown);
        Play.Do("click menuManager offline", "wait 0.1", "click health goToHome", "wait 0.1");
        Assert.Equal(2, Advertisement.shown);
    }

    /// <summary>
    /// Ninety-nine players make on01 full, so the quick search moves on to on02 and still loads the
    /// match.
    /// </summary>
    [Fact]
    public void TheFirstShardWithRoomIsTakenAndTheSearchWraps()
    {
        Play.Fresh();
        Db.Use("matchdb-on01");
        Db.Set("players", "{" + string.Join(",", Enumerable.Range(0, 99).Select(i => "\"" + i + "\":1")) + "}");
        Play.Do("click menuManager searchRoom", "wait 1.5");
        Assert.Equal("https://matchdb-on02.firebaseio.com/", Firebase.Unity.Editor.FirebaseEditorExtensions.GetEditorDatabaseUrl(Firebase.FirebaseApp.DefaultInstance));
        Assert.Equal(1, SceneManager.current);

        // Eighty players fill both private-room databases, so creation keeps searching between
        // them. Freeing one place in 1d01 lets it succeed there, and the room code ends in 1d.
        Play.Fresh();
        string full = "{" + string.Join(",", Enumerable.Range(0, 80).Select(i => "\"" + i + "\":1")) + "}";
        Db.Use("matchdb-1d01");
        Db.Set("players", full);
        Db.Use("matchdb-8c01");
        Db.Set("players", full);
        Play.Do("click menuManager createRoom5vs5", "wait 5");
        Assert.False(Play.The<menuManager>().room5ga.activeSelf);
        Db.Use("matchdb-1d01");
        Play.Do("db rm players/5");
        Play.Do("wait 2");
        Assert.True(Play.The<menuManager>().room5ga.activeSelf);
        Assert.EndsWith("1d", PlayerPrefs.GetString("room"));
    }

    /// <summary>
    /// A 0.06 second delay over 15 seconds leaves two of the three bars lit. A 0.3 second delay
    /// hides all three, but the match only ends after ten more seconds of it.
    /// </summary>
    [Fact]
    public void SlowAnswersHidePingBarsAndThreeWarningsEndTheMatch()
    {
        Play.Fresh();
        Play.Do("click menuManager searchRoom", "wait 1");
        health h = Play.Player();
        bandwidthTest ping = Play.The<bandwidthTest>();
        FirebaseDatabase.answerDelay = 0.06f;
        Play.Do("wait 15");
        Assert.Equal(new[] { true, true, false }, ping.pingStatusImage.Select(g => g.activeSelf));
        FirebaseDatabase.answerDelay = 0.3f;
        Play.Do("wait 20");
        Assert.Equal(new[] { false, false, false }, ping.pingStatusImage.Select(g => g.activeSelf));
        Assert.False(ping.pingOver.activeSelf);
        Play.Do("wait 10");
        Assert.True(ping.pingOver.activeSelf);
    }

    /// <summary>
    /// Five players on side 1 put the joiner on side 2 in row 5, and changing side is refused
    /// because side 1 is full. Ten players make the join fail with the alert.
    /// </summary>
    [Fact]
    public void JoinersFillSideOneFirstAndAFullRoomRefuses()
    {
        Play.Fresh();
        Db.Use("matchdb-1d01");
        Db.Set("room5vs5/abc1d", "{" + Play.Players(5, 5) + "}");
        Play.Do("type menuManager.roomInput abc1d", "click menuManager JoinRoom", "wait 0.1");
        menuManager menu = Play.The<menuManager>();
        Assert.Equal(2, menu.myTeam);
        Assert.Equal(PlayerPrefs.GetString("playerName"), menu.room5[5].text);
        Play.Do("click menuManager ChangeTeaminRoom");
        Assert.Equal(2, menu.myTeam);

        Play.Fresh();
        Db.Use("matchdb-1d01");
        Db.Set("room5vs5/abc1d", "{" + Play.Players(10, 5) + "}");
        Play.Do("type menuManager.roomInput abc1d", "click menuManager JoinRoom", "wait 0.1");
        Assert.True(Play.The<menuManager>().joinRoomAlert.activeSelf);
    }

    /// <summary>
    /// Alone after 12 seconds, the battle search stays in scene 0, still shows the countdown, and
    /// has startBattleInTimer invoked again.
    /// </summary>
    [Fact]
    public void CountdownsRestartWhileAlone()
    {
        Play.Fresh();
        Play.Do("click menuManager searchBattleRoom", "wait 12");
        menuManager menu = Play.The<menuManager>();
        Assert.Equal(0, SceneManager.current);
        Assert.StartsWith("Starting in:", menu.battleTimeCounterTxts.text);
        Assert.True(menu.IsInvoking("startBattleInTimer"));
    }

    /// <summary>
    /// This player joins room3's nine to make ten, so the battle starts within a second with
    /// battleBool saved, without waiting for the countdown.
    /// </summary>
    [Fact]
    public void TenPlayersStartTheBattleAtOnce()
    {
        Play.Fresh();
        Db.Use("matchdb-ba01");
        // A started battle (no search flag) takes no one.
        Db.Set("battlebeginner/room2", "{" + Play.Players(10) + "}");
        Db.Set("battlebeginner/room3", "{\"search\":1," + Play.Players(9) + "}");
        Play.Do("click menuManager searchBattleRoom", "wait 1");
        Assert.Equal(1, SceneManager.current);
        Assert.Equal(1, PlayerPrefs.GetInt("battleBool"));
        Assert.Equal("room3", PlayerPrefs.GetString("room"));
    }

    /// <summary>
    /// The player starts on side 1. A 30-damage arrow marked t 1 does no harm, while the same arrow
    /// marked t 2 takes health from 100 to 70. Pushing and releasing the right stick fires an arrow
    /// that carries teamint 1.
    /// </summary>
    [Fact]
    public void ArrowsSpareTheirOwnTeam()
    {
        health h = Play.Team5v5();
        string room = "o55/" + PlayerPrefs.GetString("room") + "_arrow/";
        Vector3 at = h.transform.position;
        string shot = "{\"o\":\"7\",\"x\":\"" + at.x + "\",\"z\":\"" + (at.z - 3) + "\",\"py\":\"1\",\"y\":0,\"r\":1,\"d\":30,\"s\":\"8\",\"p\":6,\"i\":1,\"t\":";
        Db.Set(room + "arrow1", shot + "1}");
        Play.Do("wait 0.6");
        Assert.Equal(100, h.healthCurrent);
        Db.Set(room + "arrow2", shot + "2}");
        Play.Do("wait 0.6");
        Assert.Equal(70, h.healthCurrent);
        // The player's own arrow carries its side.
        Play.Do("stick right 0 1", "wait 0.1", "stick right 0 0", "wait 0.3");
        Assert.Equal(1, Play.The<arrow>().teamint);
    }
}
