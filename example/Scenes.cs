/*
 * Builds the menu and match scenes in code. Register stores Menu and Match under build indexes 0
 * and 1, and the engine runs a builder through Engine.Build when that scene loads, so every field
 * is wired before any Awake. Small helpers make objects, place them, add and set components, and
 * make triggers, buttons and slot rows. Fill uses reflection to give a component's null public
 * fields placeholder objects. Templates such as arrows, pickups and the remote player go through
 * Engine.Prefab so that they leave the scene and serve only as clones. Each builder clears
 * alsoOnClick and fills it with the extra button actions that Commands' click runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Firebase.Database;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the game's two scenes in code, as the Unity editor's scenes would hold them: only the objects the
/// scripts use, every public field they read wired. Art is blank: sprites are empty placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>What a button does besides its method, as a scene's button wires it.</summary>
    public static readonly Dictionary<string, Action> alsoOnClick = new Dictionary<string, Action>();

    /// <summary>
    /// This must run before a scene loads, because loading only looks the index up in
    /// SceneManager.scenes; Program and Fresh both call it first.
    /// </summary>
    public static void Register()
    {
        SceneManager.scenes[0] = Menu;
        SceneManager.scenes[1] = Match;
    }

    /// <summary>For a test: a fresh process state (no prefs, an empty database, no ads, the same dice), then the scene.</summary>
    public static void Fresh(int scene)
    {
        Register();
        // A fixed seed makes every random roll in a test repeat from run to run.
        UnityEngine.Random.generator = new System.Random(7);
        Debug.writer = System.IO.TextWriter.Null;
        // Reset comes before LoadScene because it clears any pending scene load and records the
        // current thread as the main one, which LoadScene checks.
        Engine.Reset();
        FirebaseDatabase.Reset();
        Advertisement.ready = false;
        Advertisement.result = ShowResult.Failed;
        Advertisement.shown = 0;
        // LoadScene only records the index. In the first frame the scene is built at the end of
        // the frame, with Awake and OnEnable; the second frame runs Start and Update.
        SceneManager.LoadScene(scene);
        Engine.Run(2 * Engine.step);
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true, string tag = null)
    {
        GameObject g = new GameObject(name);
        // The position is set after parenting, so a child starts at its parent's origin.
        if (parent != null) { g.transform.parent = parent.transform; g.transform.localPosition = Vector3.zero; }
        if (tag != null) g.tag = tag;
        // Activation comes last, so an object asked to be inactive is built inactive.
        g.SetActive(active);
        return g;
    }

    static GameObject At(GameObject g, float x, float z, float y = 0)
    {
        // The second argument is z and y comes last: At(g, 7, -7) places g at (7, 0, -7), on the
        // ground plane.
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static T With<T>(GameObject g, Action<T> set = null) where T : Component, new()
    {
        // During building, the engine holds back Awake, so set wires the fields before any script
        // runs.
        T c = g.AddComponent<T>();
        if (set != null) set(c);
        return c;
    }

    static Collider Trigger(GameObject g, float radius)
    {
        // The radius is all the engine's overlap test uses.
        return With<Collider>(g, c => c.radius = radius);
    }

    /// <summary>Gives each unset public field of a UI or panel type (or only those named) a fresh object under parent, named by the field.</summary>
    static void Fill(Component c, GameObject parent, params string[] only)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields that are already set are skipped, so a later Fill never replaces what an
            // earlier one or a setter wired. With names given, only those fields are filled.
            if (f.GetValue(c) != null || (only.Length > 0 && !only.Contains(f.Name))) continue;
            Type t = f.FieldType;
            // GameObject fields get inactive objects, so panels start hidden. The UI components
            // below go on active objects.
            if (t == typeof(GameObject)) f.SetValue(c, Obj(f.Name, parent, false));
            else if (t == typeof(Sprite)) f.SetValue(c, new Sprite { name = f.Name });
            else if (t == typeof(Button)) f.SetValue(c, Btn(f.Name, parent));
            else if ((t.Namespace == "UnityEngine.UI" && !t.IsArray) || t == typeof(ParticleSystem) || t == typeof(AudioSource))
                f.SetValue(c, typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(Obj(f.Name, parent), null));
        }
    }

    static Button Btn(string name, GameObject parent)
    {
        // The button's image field gets an Image on the same object.
        return With<Button>(Obj(name, parent), b => b.image = b.gameObject.AddComponent<Image>());
    }

    static GameObject[] Objs(string name, GameObject parent, int n, bool active = false)
    {
        // Names run name0 to name(n-1), and the objects start inactive unless active is given.
        return Enumerable.Range(0, n).Select(i => Obj(name + i, parent, active)).ToArray();
    }

    /// <summary>A row of slots: each slot an object with an Image, its text under it, and an icon beside it.</summary>
    static Text[] Slots(string name, GameObject parent, out Image[] icons)
    {
        GameObject row = Obj(name, parent);
        // The ten icons are made first, as direct children of the row.
        icons = Enumerable.Range(0, 10).Select(i => With<Image>(Obj(name + " icon" + i, row))).ToArray();
        // Each slot has an Image and a Text child; only the texts are returned, and the icons come
        // out through icons.
        return Enumerable.Range(0, 10).Select(i => With<Text>(Obj(name + " text" + i, With<Image>(Obj(name + " slot" + i, row)).gameObject))).ToArray();
    }

    static Animator Model(string name, GameObject parent, bool attack)
    {
        // Models start inactive. With attack set, the isAttacking state carries an attackEvent.
        Animator a = With<Animator>(Obj(name, parent, false));
        if (attack) a.AddState("isAttacking", new attackEvent());
        return a;
    }

    static void Menu()
    {
        // Clearing first keeps any action from the match out of the menu.
        alsoOnClick.Clear();
        GameObject canvas = Obj("Canvas");
        GameObject noInternet = Engine.Prefab(Obj("noInternet"));

        menuManager mm = With<menuManager>(Obj("menu", canvas), m =>
        {
            m.canvas = canvas;
            m.noInternet = noInternet;
            // Only the first arena starts active.
            m.rooms = new[] { Obj("Begginer Arena", canvas), Obj("Master Arena", canvas, false), Obj("God Arena", canvas, false) };
            m.limitMaster = 1000;
            m.limitGod = 3000;
            m.heroIcons = Enumerable.Range(0, 4).Select(i => new Sprite { name = "hero" + i }).ToArray();
        });
        // Each search panel holds its slot row and its countdown or code text.
        Fill(mm, canvas, "team5vs5Ga", "battleRoom", "room5ga", "team5ga");
        // The panels come from the Fill above, so that Fill has to run first to give Slots a
        // parent for each row.
        mm.team5vs5 = Slots("team5vs5", mm.team5vs5Ga, out mm.team5vs5OnlineImage);
        mm.battle = Slots("battle", mm.battleRoom, out mm.battleRoyaleImage);
        mm.team5 = Slots("team5", mm.team5ga, out mm.createTeamImage);
        mm.room5 = Slots("room5", mm.room5ga, out mm.CreateRoomImage);
        // Each of these four Fill calls puts one text under its own panel. Run after them,
        // Fill(mm, canvas) fills only what is still null, under the canvas. The other order would
        // put these texts under the canvas.
        Fill(mm, mm.team5vs5Ga, "teamTimeCounterTxts");
        Fill(mm, mm.battleRoom, "battleTimeCounterTxts");
        Fill(mm, mm.room5ga, "name5");
        Fill(mm, mm.team5ga, "teamName");
        Fill(mm, canvas);
        // The menu's handler becomes the field's end-edit action, which the type command calls.
        mm.nameInp.onEndEdit = mm.inpValChanged;

        mm._bandwidth = With<bandwidthTest>(Obj("bandwidth", canvas), b =>
        {
            b.InGamePlay = false;
            b.pingStatusImage = Objs("pingBar", canvas, 3, true);
            b._menuManager = mm;
            b.noInternet = noInternet;
            b.canvas = canvas;
            // searchR is copied from the menu after its Fill, so both scripts share one object.
            b.searchR = mm.searchR;
            Fill(b, canvas);
            // Fill has just given gameOver a placeholder; the menu sets it back to null.
            b.gameOver = null;
        });

        coinCalc coins = With<coinCalc>(Obj("coins", canvas));
        // The coin text must exist before the shop below shares it as cointTxt.
        Fill(coins, canvas);
        GameObject shop = Obj("shop", canvas);
        custom cu = With<custom>(shop, c =>
        {
            c.cointTxt = coins.cointx;
            c.cost = new[] { 0, 500, 1000, 2000 };
            // Four hero buttons, each with a child Text reading "Select".
            c.btns = Enumerable.Range(0, 4).Select(i =>
            {
                Button b = Btn("hero" + i, shop);
                With<Text>(Obj("hero" + i + " label", b.gameObject), t => t.text = "Select");
                return b;
            }).ToArray();
        });
        Fill(cu, shop);
        Fill(With<unityad>(Obj("ads", canvas)), canvas);
        // inmenu marks this key handler as the menu's.
        Fill(With<playManager>(Obj("keys", canvas), p => p.inmenu = true), canvas);
    }

    static void Match()
    {
        alsoOnClick.Clear();
        GameObject ui = Obj("Canvas");
        // The four arrow prefabs are shared by the player, the bots and the sync script.
        GameObject[] arrows = Enumerable.Range(0, 4).Select(i => Arrow("arrow" + i)).ToArray();

        // The local player: the hero models turn, the body moves.
        GameObject player = Obj("Player", null, true, "Player");
        // With drag 5, the engine keeps 1 - 5 × 0.02 = 0.9 of the velocity each frame.
        With<Rigidbody>(player, r => r.drag = 5);
        CapsuleCollider body = With<CapsuleCollider>(player, c => c.radius = 0.5f);
        GameObject model = Obj("model", player);
        // All four hero models start inactive, each with the attack state.
        Animator[] heroes = Enumerable.Range(0, 4).Select(i => Model("hero" + i, model, true)).ToArray();
        // One arrow leaves straight ahead; more spread out to the sides.
        float[] side = { 0, 0.3f, -0.3f, 0.6f, -0.6f };
        // z is 1.2 - |x| / 3, so the side points sit a little back: x 0.3 gives z 1.1 and x 0.6
        // gives z 1.0, all at height 1.
        Transform[] firePos = side.Select((x, i) => At(Obj("firePos" + i, player), x, 1.2f - Math.Abs(x) / 3, 1).transform).ToArray();
        GameObject guide = Obj("arrowGuide", player, false);
        playerFirebase pf = With<playerFirebase>(player, p => p.saveRate = 5);
        With<Attacking>(player, a => { a.arrows = arrows; a.firePos = firePos; a._playerFire = pf; });
        DualJoystickPlayerController control = With<DualJoystickPlayerController>(player, c =>
        {
            c.leftJoystick = With<Joystick>(Obj("leftJoystick", ui));
            c.rightJoystick = With<Joystick>(Obj("rightJoystick", ui));
            c.arrowGuide = guide;
        });
        // The camera is a child of the player at local (0, 10, -6): above and behind.
        GameObject cam = At(Obj("Main Camera", player, true, "MainCamera"), 0, -6, 10);
        cam.AddComponent<Camera>();
        cam.AddComponent<ShakeCamera>();

        Transform[] spawns = Enumerable.Range(0, 3).Select(g =>
        {
            GameObject group = Obj("spawnGroup" + g);
            // x runs -6, -2, 2, 6. Groups 0 and 1 both sit at z -14 and group 2 at z 14.
            for (int i = 0; i < 4; i++) At(Obj("spawn" + g + "." + i, group), -6 + 4 * i, g == 2 ? 14 : -14, 0);
            return group.transform;
        }).ToArray();

        health h = With<health>(player, x =>
        {
            x.shake = true;
            x.healthMax = x.healthCurrent = 100;
            x.playerModels = heroes.Select(a => a.gameObject).ToArray();
            x.spawnPoint = spawns[0]; x.spawnPoint1 = spawns[1]; x.spawnPoint2 = spawns[2];
            GameObject stack = Obj("skillStack", ui);
            // Forty hidden images wait under the skill stack.
            for (int i = 0; i < 40; i++) With<Image>(Obj("stacked" + i, stack, false));
            x.skillStack = stack.transform;
            x.hearts = Objs("heart", ui, 4);
            x.healthBarLines = Objs("healthLine", ui, 7);
            x._playerFirebase = pf;
            x.particle = Obj("particle", player);
            x.model = model;
            x.collider = body;
            x._controller = control;
            x._skillIcons = Enumerable.Range(0, 30).Select(i => new Sprite { name = "skill" + i }).ToArray();
            // Both the icon array and the name array hold 30 entries.
            x.skillNames = new[] { "-", "Damage +10", "Smaller", "Steady", "Bigger", "-", "Regeneration", "Arrow 0", "Armor +3", "Fire armor",
                "Arrow speed", "Armor", "Arrow 1", "Arrow 2", "Double heal", "Damage +5", "Health +50", "Wide view", "Extra arrow", "All round",
                "Push +4", "Heart", "-", "Range", "Damage +5", "Damage +10", "Speed", "-", "-", "-" };
            x.GameOver = Obj("GameOver", ui, false);
            x.GameOverBattle = Obj("GameOverBattle", ui, false);
            x.resurrect = Obj("resurrect", ui, false);
            x.resurrect5 = Obj("resurrect5", ui, false);
            x.closeOver = Obj("closeOver", ui, false);
            x.closeOverRestart = Obj("closeOverRestart", x.closeOver);
        });
        // The first hero model's animator is used at the start, and the model, not the body, is
        // what turns.
        control.animator = heroes[0];
        control.rotationTarget = model.transform;
        // The three resurrect fields are filled under the resurrect panel first; everything else
        // goes under the canvas next.
        Fill(h, h.resurrect, "resHeart", "resVideo", "resHeartAndVideo");
        Fill(h, ui);
        // xpBar exists only after the Fill above.
        h.xpBar.maxValue = 10;

        h.ioCoins = With<coinTo>(h.GameOver);
        h.battleCoins = With<coinTo>(h.GameOverBattle);
        // The ad script on the game-over panel shares the panel's coinTo.
        Fill(With<unityadGame>(h.GameOver, u => u.coins = h.ioCoins), h.GameOver);
        Fill(h.ioCoins, h.GameOver);
        Fill(h.battleCoins, h.GameOverBattle);
        Fill(With<ressurect>(h.resurrect, r => { r._health = h; r.GameOver = h.GameOver; }), h.resurrect);
        // This second resurrect panel gets only its health and a timer text; nothing else is
        // filled for it.
        With<ressurect>(h.resurrect5, r => { r._health = h; r.timer = With<Text>(Obj("timer5", h.resurrect5)); });
        // Both keys share one action, so after either resurrect method the click command also
        // hides the panel.
        alsoOnClick["health.heartResurrect"] = alsoOnClick["health.coinResurrect"] = () => h.resurrect.SetActive(false);

        scoreBoard sb = With<scoreBoard>(Obj("scoreBoard", ui), s =>
        {
            s._health = h;
            s.gameOver = h.GameOver;
            s.gameOverTeam = Obj("gameOverTeam", ui, false);
            // gameOOO and gameOverTeam are the same object.
            s.gameOOO = s.gameOverTeam;
            s.YouWinBAttle = Obj("YouWinBAttle", ui, false);
            s.team5coin = With<coinTo>(s.gameOverTeam);
            s.battleWIn = With<coinTo>(s.YouWinBAttle);
            Fill(s.team5coin, s.gameOverTeam);
            Fill(s.battleWIn, s.YouWinBAttle);
            s.teamVictory5 = With<Text>(Obj("teamVictory5", With<Image>(Obj("teamVictory5 back", s.gameOverTeam)).gameObject));
            s.TeamVIctoryROom = With<Text>(Obj("TeamVIctoryROom", With<Image>(Obj("TeamVIctoryROom back", s.gameOverTeam)).gameObject));
            s.textsName = Enumerable.Range(0, 6).Select(i => With<Text>(Obj("rowName" + i, ui))).ToArray();
            s.textsscores = Enumerable.Range(0, 6).Select(i => With<Text>(Obj("rowScore" + i, ui))).ToArray();
            // The row index texts read 1 to 6.
            s.indexs = Enumerable.Range(0, 6).Select(i => With<Text>(Obj("rowIndex" + i, ui), t => t.text = (i + 1) + "")).ToArray();
        });
        Fill(sb, ui);
        // Both score texts exist only after Fill, and both start at "0".
        sb.selfScore.text = sb.selfScore1.text = "0";
        // The health script writes the score to the same text the board shows.
        h.scoreTxt = sb.selfScore;

        GameObject items = Obj("items");
        GameObject expSpawns = Obj("expSpawns");
        // The angle is i × 0.9 radians and the radius cycles 3, 5.5, 8, 10.5. For i = 1 that gives
        // radius 5.5 at about (4.31, 0, 3.42).
        for (int i = 0; i < 24; i++) At(Obj("expSpawn" + i, expSpawns), (float)Math.Sin(i * 0.9) * (3 + i % 4 * 2.5f), (float)Math.Cos(i * 0.9) * (3 + i % 4 * 2.5f));
        firebaseSyncPlayers sync = With<firebaseSyncPlayers>(Obj("sync"), s =>
        {
            s.arrows = arrows.ToList();
            // The players list holds one remote-player prefab.
            s.players = new List<GameObject> { RemotePlayer() };
            s.exp = expSpawns;
            s.expParent = items.transform;
            s.instExp = Pickup("expItem", false);
            s.instHealth = Pickup("healthItem", true);
            s._scoreBoard = sb;
            // The win screen keeps a battle from being won twice.
            s.gaOverBattle = sb.YouWinBAttle;
            s._playerFire = pf;
            s.paused = Obj("paused", ui, false);
            s.stopped = Obj("stopped", ui, false);
        });
        // playerFirebase and the sync script point at each other, so this link is set once both
        // exist.
        pf._sync = sync;

        With<bandwidthTest>(Obj("bandwidth", ui), b =>
        {
            b.InGamePlay = true;
            b.pingStatusImage = Objs("pingBar", ui, 3, true);
            // In a match the bandwidth script gets the real game-over panel.
            b.gameOver = h.GameOver;
            Fill(b, ui);
        });
        Fill(With<playManager>(Obj("keys", ui)), ui);

        // Offline: bots walk a ring of flags; a fire zone and a wall stand in the arena.
        flag[] flags = Enumerable.Range(0, 8).Select(i => With<flag>(At(Obj("flag" + i), 12 * (float)Math.Sin(i * Math.PI / 4), 12 * (float)Math.Cos(i * Math.PI / 4)))).ToArray();
        // The flags stand every 45° on a ring of radius 12. next and prev wrap around, so flag 0's
        // prev is flag 7.
        for (int i = 0; i < 8; i++) { Trigger(flags[i].gameObject, 1); flags[i].next = flags[(i + 1) % 8].transform; flags[i].prev = flags[(i + 7) % 8].transform; }
        // The fire zone, tagged Fire, has a trigger of radius 2 at (7, 0, -7).
        With<fire>(At(Obj("fire", null, true, "Fire"), 7, -7)).gameObject.AddComponent<Collider>().radius = 2;
        Trigger(At(Obj("wall", null, true, "wall"), -9, 3), 1.5f);
        // The three bots start at x -10, 0 and 10, z 10, heading for flags 0, 3 and 6, and all
        // respawn at the first spawn group.
        for (int i = 0; i < 3; i++) Bot("bot" + i, arrows, spawns[0], flags[i * 3].gameObject, new Vector3(-10 + 10 * i, 0, 10));
    }

    static void Bot(string name, GameObject[] arrows, Transform spawn, GameObject firstFlag, Vector3 at)
    {
        GameObject bot = Obj(name, null, true, "ai");
        bot.transform.position = at;
        With<Rigidbody>(bot, r => r.drag = 5);
        // The body trigger has radius 0.5, like the pickups.
        Trigger(bot, 0.5f);
        Animator anim = Model("botModel", bot, true);
        // Unlike the player's heroes, the bot's model is switched on at once.
        anim.gameObject.SetActive(true);
        playerWrite pw = With<playerWrite>(bot, p => { p._anom = anim; p.playerModels = new[] { anim.gameObject }; p.healthBarLines = Objs("line", bot, 7); p.lookRot = anim.transform; });
        // Fill creates the health bar parts that the health script is given next, so it must come
        // first.
        Fill(pw, bot);
        With<health>(bot, x => { x.healthMax = x.healthCurrent = 100; x.spawnPoint = spawn; x.playerAnimator = anim; x.healthBar = pw.healthBar; x.healthBarFill = pw.healthBarFill; x.healthBarLines = pw.healthBarLines; x.playerName = pw.playerName; });
        // The single fire point is at local (0, 1, 1.2) under the model, so it turns with the
        // model.
        With<Attacking>(bot, a => { a.arrows = arrows; a.firePos = new[] { At(Obj("firePos", anim.gameObject), 0, 1.2f, 1).transform }; a.animator = anim; });
        ai brain = With<ai>(bot, a => { a._control = pw; a.player = anim.gameObject; a.goTrans = firstFlag; });
        GameObject sensor = Obj("sensor", bot);
        // The sensor is a child with a radius-6 trigger; its aiFire reports to the bot's ai.
        Trigger(sensor, 6);
        With<aiFire>(sensor, f => { f._controlAi = brain; f.myObject = bot; });
    }

    static GameObject Arrow(string name)
    {
        GameObject end = Obj(name + " end");
        // The end effect removes itself after 0.5 s and is kept as its own prefab.
        With<destroyTimer>(end, d => d.time = 0.5f);
        GameObject g = Obj(name);
        With<arrow>(g, a => a.end = Engine.Prefab(end));
        With<Rigidbody>(g);
        Trigger(g, 0.1f);
        // The arrow gets a rigidbody for motion and a 0.1 trigger for hits, and leaves the scene
        // as a prefab.
        return Engine.Prefab(g);
    }

    static GameObject Pickup(string name, bool isHealth)
    {
        // Both pickups are tagged exp; only isHealth tells them apart.
        GameObject g = Obj(name, null, true, "exp");
        With<expPickup>(g, p => p.isHealth = isHealth);
        Trigger(g, 0.5f);
        return Engine.Prefab(g);
    }

    static GameObject RemotePlayer()
    {
        GameObject g = Obj("otherPlayer", null, true, "conPlayer");
        Trigger(g, 0.5f);
        // The remote player's four models have no attack state, unlike the local player's and the
        // bots'.
        Animator[] models = Enumerable.Range(0, 4).Select(i => Model("hero" + i, g, false)).ToArray();
        playerWrite pw = With<playerWrite>(g, p =>
        {
            p.playerModels = models.Select(a => a.gameObject).ToArray();
            p._anom = models[0];
            p.lookRot = models[0].transform;
            p.healthBarLines = Objs("line", g, 7);
        });
        Fill(pw, g);
        return Engine.Prefab(g);
    }
}
