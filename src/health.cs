/*
 * Tracks one combatant's health, armour, experience, level and skill picks, and drives the
 * matching UI, animation and end-of-life screens. Arrow hits, fire ticks and regeneration lower or
 * raise healthCurrent, and every change ends in updateHealthBar, which clamps it, reports it to
 * playerFirebase and runs the single death sequence. Dead then chooses a battle game-over screen,
 * a timed respawn panel, a heart or coin resurrect offer, or gover. Experience gains raise the
 * level and queue skill picks; skillCalculate offers three skills, skillAddDone applies the chosen
 * skill_N through Invoke and adds its icon with addStack. The deadOnce flag, which is true while
 * alive, gates most of these paths.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class health : MonoBehaviour
{
    public GameObject[] playerModels;

    public Transform spawnPoint;

    public Transform spawnPoint1;

    public Transform spawnPoint2;

    public Transform skillStack;

    /// <summary>
    /// When true, Start sets up the hero model and spawn point, hits shake the camera, and death
    /// shows the game-over and resurrect screens; when false, all of these are skipped.
    /// </summary>
    public bool shake = false;

    public int healthMax;

    public int healthCurrent;

    /// <summary>
    /// Subtracted from the damage of every arrow in enterArrow; skills 8, 11 and 19 raise it.
    /// </summary>
    private int armor;

    /// <summary>
    /// Subtracted from an arrow's push before the knockback speed is worked out.
    /// </summary>
    private int armorPush;

    private int lvl = 1;

    private int skillPicksOwed = 1;

    public int gold;

    public int xp;

    /// <summary>
    /// Factor applied to every addHealth amount, including negative ones; skill_14 raises it by 1.
    /// </summary>
    private int healthMultiple = 1;

    public GameObject[] hearts;

    /// <summary>
    /// One of these lines is active at a time, picked from healthMax in addMaxHealth.
    /// </summary>
    public GameObject[] healthBarLines;

    public Slider healthBar;

    public Slider xpBar;

    public Text playerName;

    public Text LevelTxt;

    public Text bestTxt;

    public Text LastTxt;

    public coinTo ioCoins;

    public playerFirebase _playerFirebase;

    public Animator playerAnimator;

    public GameObject skillAdd;

    public GameObject particle;

    public GameObject model;

    public GameObject GameOver;

    public GameObject resurrect;

    public GameObject resHeart;

    public GameObject resVideo;

    public GameObject resHeartAndVideo;

    public GameObject notMoved;

    public GameObject resurrect5;

    public GameObject closeOver;

    public CapsuleCollider collider;

    public DualJoystickPlayerController _controller;

    private bool enterFire = false;

    /// <summary>
    /// Index of the health bar line currently shown, so addMaxHealth can hide it before showing the
    /// next one.
    /// </summary>
    private int lastLine = 0;

    /// <summary>
    /// Counts addExp calls, which is the value sent to playerFirebase, not the xp total.
    /// </summary>
    private int xpcount = 0;

    /// <summary>
    /// Xp needed for the next level. Each level-up subtracts it from xp and then grows it by
    /// xpAddLvlPer, so the thresholds run 10, 13, 16 and so on.
    /// </summary>
    private int xpLvlStart = 10;

    private int xpAddLvlPer = 3;

    /// <summary>
    /// Health restored by each rege tick; skill_6 raises it by 2 when regeneration is already
    /// running.
    /// </summary>
    private int regeSize = 4;

    public Sprite[] _skillIcons;

    public string[] skillNames;

    public Image skill1;

    public Image skill2;

    public Image skill3;

    public Image healthBarFill;

    public Text tex1;

    public Text tex2;

    public Text tex3;

    public Text scoreTxt;

    public Text attackTxt;

    public ParticleSystem _particleHealth;

    public ParticleSystem _partXp;

    public ParticleSystem _partLvl;

    /// <summary>
    /// Number of icons placed in skillStack, which is also the child index addStack fills next.
    /// </summary>
    private int stackedSkills = 0;

    /// <summary>
    /// Id of whoever hit last; updateHealthBar reports it with the death, and an empty value sends
    /// no report.
    /// </summary>
    public string lastAttackId = string.Empty;

    /// <summary>
    /// True while alive. updateHealthBar sets it to false on death so the death sequence runs only
    /// once; reset and resetBot set it back to true.
    /// </summary>
    private bool deadOnce = true;

    private int i1;

    private int i2;

    private int i3;

    public bool team;

    public bool battle;

    public AudioSource _audio;

    public bool room;

    private void Start()
    {
        // Persists an in-game flag through PlayerPrefs before anything else runs.
        PlayerPrefs.SetInt("ingame", 1);

        healthBar.maxValue = healthMax;

        healthBar.value = healthMax;

        playerName.text = PlayerPrefs.GetString("playerName");

        if (shake)
        {
            // The first skill pick opens 2 seconds after start, after the hero's fixed skills have
            // been applied at 0.5 seconds.
            Invoke("skillAddF", 2f);

            heartCalculate();

            int h = PlayerPrefs.GetInt("hero");

            GetComponent<Attacking>().selectedArrowIndex = h;

            // Runs skillUpdate0 to skillUpdate3 according to the saved hero index, so each hero
            // starts with its own skills and stacked icons.
            Invoke("skillUpdate" + h, 0.5f);

            playerModels[h].SetActive(true);

            // Attacking, the joystick controller and playerFirebase all share the chosen model's
            // Animator and transform, so they animate and rotate the same object.
            GetComponent<Attacking>().animator = (playerAnimator = playerModels[h].GetComponent<Animator>());

            GetComponent<DualJoystickPlayerController>().animator = playerAnimator;

            GetComponent<DualJoystickPlayerController>().rotationTarget = (GetComponent<playerFirebase>().rotate = playerModels[h].transform);

            // The arrow guide and fire positions are reparented to the active model so they turn
            // with it.
            GetComponent<DualJoystickPlayerController>().arrowGuide.transform.parent = playerModels[h].transform;

            foreach (Transform item in GetComponent<Attacking>().firePos)
            {
                item.parent = playerModels[h].transform;
            }
        }

        PlayerPrefs.SetString("last", string.Empty);

        if (PlayerPrefs.GetInt("team5Bool") == 1)
        {
            this.team = true;
        }

        if (PlayerPrefs.GetInt("roomBool") == 1)
        {
            this.room = true;
        }

        if (PlayerPrefs.GetInt("battleBool") == 1)
        {
            this.battle = true;
        }

        // Only the mode flags above are read for instances with shake false; they keep the
        // position they were placed at.
        if (!shake)
        {
            return;
        }

        // The saved team number chooses the spawn group, and a random child of that group is the
        // start position. Any value other than 0, 1 or 2 leaves the position unchanged.
        int teamNumber = PlayerPrefs.GetInt("team");
        
        switch (teamNumber)
        {
            case 0:
                transform.position = spawnPoint.GetChild(UnityEngine.Random.Range(0, spawnPoint.childCount)).transform.position;

                break;
            case 1:

                transform.position = spawnPoint1.GetChild(UnityEngine.Random.Range(0, spawnPoint1.childCount)).transform.position;
                
                break;
            case 2:
              
                transform.position = spawnPoint2.GetChild(UnityEngine.Random.Range(0, spawnPoint2.childCount)).transform.position;
                break;
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Each skillUpdate method applies a fixed set of skills and adds one stacked icon for each, in
    /// the same order.
    /// </summary>
    private void skillUpdate1()
    {
        skill_10();
        skill_11();
        addStack(10);
        addStack(11);
    }

    private void skillUpdate2()
    {
        skill_9();
        skill_14();
        skill_19();
        addStack(9);
        addStack(14);
        addStack(19);
    }

    private void skillUpdate3()
    {
        skill_6();
        skill_11();
        skill_25();
        skill_26();
        addStack(6);
        addStack(11);
        addStack(25);
        addStack(26);
    }

    private void skillUpdate0()
    {
    }

    /// <summary>
    /// Only the value 2 changes the colour, to blue; any other value leaves the fill as it is.
    /// </summary>
    public void changeHealthBarColor(int i)
    {
        if (i == 2)
        {
            this.healthBarFill.color = Color.blue;
        }
    }

    /// <summary>
    /// Loads by build index, so this reloads scene 1 and goToHome loads scene 0.
    /// </summary>
    public void restart()
    {
        SceneManager.LoadScene(1);
    }

    public void goToHome()
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Revives at full health and places the object on a random child of spawnPoint, with no
    /// firebase or controller updates.
    /// </summary>
    public void resetBot()
    {
        deadOnce = true;

        this.healthCurrent = this.healthMax;

        this.playerAnimator.SetBool("isRunning", false);

        this.playerAnimator.SetBool("isDead", false);

        this.playerAnimator.SetBool("isAttacking", false);

        this.updateHealthBar();

        this.transform.position = this.spawnPoint.GetChild(UnityEngine.Random.Range(0, this.spawnPoint.childCount)).transform.position;
    }

    /// <summary>
    /// Revives at full health and restores the animator and controller. In team or room mode only
    /// the firebase dead flag is cleared; in other modes playerFirebase.restart is called.
    /// </summary>
    public void reset()
    {
        deadOnce = true;

        this.healthCurrent = this.healthMax;

        this.particle.SetActive(true);

        this.playerAnimator.SetBool("isRunning", false);

        this.playerAnimator.SetBool("isDead", false);

        this.playerAnimator.SetBool("isAttacking", false);

        if (this.team || this.room)
        {
            _playerFirebase.dead = false;
        }
        else
        {
            _playerFirebase.restart();
        }

        this.updateHealthBar();

        _controller.reset();

        if (!this.shake)
        {
            return;
        }

        int teamNumber = PlayerPrefs.GetInt("team");

        // Team 0 keeps its current position here, while teams 1 and 2 move to a random point in
        // their spawn group.
        switch (teamNumber)
        {
            case 0:

                break;
            case 1:

                transform.position = spawnPoint1.GetChild(UnityEngine.Random.Range(0, spawnPoint1.childCount)).transform.position;

                break;
            case 2:

                transform.position = spawnPoint2.GetChild(UnityEngine.Random.Range(0, spawnPoint2.childCount)).transform.position;


                break;
        }
    }

    public void enterArrow(int damage, int pushDamage, float x, float y, string ownid)
    {
        // Hits after death are ignored.
        if (deadOnce)
        {

            this.lastAttackId = ownid;

            // Armor reduces each hit by a flat amount; with damage 20 and armor 6, health drops by
            // 14.
            this.healthCurrent -= damage - this.armor;

            this.updateHealthBar();

            float distance = Vector3.Distance(this.transform.position, new Vector3(x, 0f, y));
            
            // The direction vector's length equals distance, so the knockback speed is pushDamage -
            // armorPush. For example, push 10 and armorPush 2 gives speed 8 away from the hit
            // point, whatever the distance.
            this.GetComponent<Rigidbody>().velocity = new Vector3(this.transform.position.x - x, 0f, this.transform.position.z - y) * (pushDamage - this.armorPush) / distance;

            if (shake)
            {
                GameObject.FindGameObjectWithTag("MainCamera").GetComponent<ShakeCamera>().DoShake();
            }
        }
    }

    /// <summary>
    /// Raises the cap and current health by the same amount, so the missing health stays the same.
    /// </summary>
    public void addMaxHealth(int health1)
    {
        this.healthMax += health1;
        this.healthBar.maxValue = this.healthMax;

        this.healthCurrent += health1;

        if (this.shake)
        {
            this._playerFirebase.healthMax(this.healthMax);
        }

        this.updateHealthBar();

        if (this.healthMax / 50 - 2 < 7)
        {
            this.healthBarLines[this.lastLine].SetActive(false);
            this.lastLine = this.healthMax / 50 - 2;
            this.healthBarLines[this.healthMax / 50 - 2].SetActive(true);
        }
    }

    /// <summary>
    /// Same level-up rule as addExp, but with no level cap, no sound, no xp count and no firebase
    /// report, and xp is added only while alive.
    /// </summary>
    public void addExpINSCOREBOARD(int val)
    {
        if (!deadOnce)
        {
            return;
        }

        this.xp += val;

        if (this.xpLvlStart <= this.xp)
        {
            this._partLvl.Play();

            this.lvl++;

            this.xp -= this.xpLvlStart;

            this.xpLvlStart += this.xpAddLvlPer;

            this.xpBar.maxValue = this.xpLvlStart;

           

            this.LevelTxt.text = "LV " + this.lvl;

            // skillPicksOwed counts pending skill picks. It starts at 1 for the pick Start() opens
            // after 2 seconds.
            skillPicksOwed++;

            skillAddF();
        }
        else
        {
            this._partXp.Play();
        }

        this.xpBar.value = this.xp;
    }

    public void addExp(int val)
    {
        this._audio.Play();
        
        this.xpcount++;

        this.xp += val;

        // The sound, the count and the firebase report happen even when dead; only the levelling
        // below is skipped.
        this._playerFirebase.xp(xpcount);

        if (!deadOnce)
        {
            return;
        }

        // Once the level passes 25, gains still add to xp, but the bar and level no longer change.
        if(this.lvl > 25)
        {
           
            this.LevelTxt.text = "Max";

            return;

        }

        // Only one level is gained per call. With xp 12 at threshold 10, the level rises, xp
        // becomes 2 and the threshold 13; a surplus beyond the next threshold waits for the next
        // gain.
        if (this.xpLvlStart <= this.xp)
        {
            this._partLvl.Play();

            this.lvl++;

            

            this.xp -= this.xpLvlStart;

            this.xpLvlStart += this.xpAddLvlPer;

            this.xpBar.maxValue = this.xpLvlStart;

           

            this.LevelTxt.text = "LV " + this.lvl;

            skillPicksOwed++;

            skillAddF();
        }
        else
        {
            this._partXp.Play();
        }

        this.xpBar.value = this.xp;
    }

    public void addHealth(int i)
    {
        if (!deadOnce)
        {
            return;
        }

        // An amount of exactly 5 changes health without playing the heal particle.
        if (i != 5 && shake)
        {
            _particleHealth.Play();
        }

        // Negative amounts deal damage through this same path. With healthMultiple 2, addHealth(5)
        // adds 10.
        this.healthCurrent += i * healthMultiple;

        if (this.healthMax < this.healthCurrent)
        {
            this.healthCurrent = this.healthMax;
        }

        this.updateHealthBar();
    }

    private void updateHealthBar()
    {
        if (!deadOnce)
        {
            return;
        }

        // Clamping here covers every caller, including rege and enterArrow, which change
        // healthCurrent directly.
        if (this.healthCurrent > this.healthMax)
        {
            this.healthCurrent = this.healthMax;
        }

        this.healthBar.value = this.healthCurrent;

        if (_playerFirebase != null)
        {
            _playerFirebase.healthCurrent(healthCurrent);
        }

        if (this.healthCurrent <= 0 && deadOnce)
        {
            // Clearing deadOnce first means the early return at the top blocks every later bar
            // update and health change until a reset.
            this.deadOnce = false;

            this.playerAnimator.SetBool("isDead", true);

            // The death screens appear 1 second later, after the death animation has started.
            Invoke("Dead", 1f);

            if (this.shake)
            {
                GetComponent<playerFirebase>().dead = true;

                particle.SetActive(false);
            }

            // Objects without a joystick controller are expected to carry an ai component, which
            // receives the death instead.
            if (this._controller != null)
            {
                this._controller.Dead();
            }
            else
            {
                GetComponent<ai>().Dead();
            }

            if(this._playerFirebase != null && this.lastAttackId != string.Empty)
            {
                this._playerFirebase.deadS(1, this.lastAttackId);
            }
        }
    }

    public void imNotMoved()
    { 
        if (shake)
        {
            firebaseSyncPlayers._fbsp.removeDB();

            notMoved.SetActive(true);

            GameOver.SetActive(true);

            // Missing best or last values show as 0. Best is then replaced when last parses to a
            // larger integer, or when no best exists yet.
            bestTxt.text = "Best:" + ((PlayerPrefs.GetString("best") != string.Empty) ? PlayerPrefs.GetString("best") : "0");

            LastTxt.text = "Last:" + ((PlayerPrefs.GetString("last") != string.Empty) ? PlayerPrefs.GetString("last") : "0");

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

            int coinplus = int.Parse(scoreTxt.text);

            // Random.Range with ints excludes its upper bound, so a score of 2500 awards 25 to 124
            // coins.
            ioCoins.toCoin(UnityEngine.Random.Range(coinplus / 100, coinplus / 100 + 100));
        }
    }

    public void imCloseApp()
    {
        closeOver.SetActive(true);

        // Team, room and battle modes hide the restart option on this screen.
        if(this.team || this.room || this.battle)
        {
            closeOverRestart.SetActive(false);
        }

        this.playerAnimator.SetBool("isDead", true);
    }

    public GameObject GameOverBattle;

    public Text bestTxtBattle;

    public Text LastTxtBattle;

    public GameObject closeOverRestart;

    public coinTo battleCoins;

    private void Dead()
    {
        if (shake)
        {
            int heartInt = PlayerPrefs.GetInt("heart");

            resHeartAndVideo.SetActive(false);

            resHeart.SetActive(false);

            resVideo.SetActive(false);

            // Battle mode checks come first and end the match without any resurrect offer.
            if (battle)
            {
                firebaseSyncPlayers._fbsp.removeDB();

                GameOverBattle.SetActive(true);

                bestTxtBattle.text = "Best:" + ((PlayerPrefs.GetString("best") != string.Empty) ? PlayerPrefs.GetString("best") : "0");

                LastTxtBattle.text = "Last:" + ((PlayerPrefs.GetString("last") != string.Empty) ? PlayerPrefs.GetString("last") : "0");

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

                int coinplus = int.Parse(scoreTxt.text);

                battleCoins.toCoin(UnityEngine.Random.Range(coinplus / 100, coinplus / 100 + 100));

                return;
            }

            // Team and room modes both show the same timed respawn panel and skip the heart and
            // coin offers.
            if (this.team)
            {
                this.resurrect5.SetActive(true);

                this.resurrect5.SendMessage("setTime5");

                return;
            }

            if (this.room)
            {
                this.resurrect5.SetActive(true);

                resurrect5.SendMessage("setTime5");

                return;
            }

            // A saved heart offers a heart resurrect, together with the video option when
            // checkReward passes. With no heart, the coin check alone decides whether to show the
            // video option or to end the game.
            if (heartInt > 0)
            {
                resurrect.SetActive(true);

                if (checkReward())
                {
                    resHeartAndVideo.SetActive(true);
                }
                else
                {
                    resHeart.SetActive(true);
                }
            }
            else if (checkReward())
            {
                resurrect.SetActive(true);

                resVideo.SetActive(true);
            }
            else
            {

                gover();
            }
        }
    }

    public void gover()
    {
        GameOver.SetActive(true);

        firebaseSyncPlayers._fbsp.removeDB();

        this.playerAnimator.SetBool("isDead", true);

        bestTxt.text = "Best:" + ((PlayerPrefs.GetString("best") != string.Empty) ? PlayerPrefs.GetString("best") : "0");

        LastTxt.text = "Last:" + ((PlayerPrefs.GetString("last") != string.Empty) ? PlayerPrefs.GetString("last") : "0");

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

        // The score label is parsed as an integer for the coin award, just as in imNotMoved.
        int coinplus = int.Parse(scoreTxt.text);

        ioCoins.toCoin(UnityEngine.Random.Range(coinplus / 100, coinplus / 100 + 100));
    }

    /// <summary>
    /// Passes when at least 100 coins are saved, which is what coinResurrect takes.
    /// </summary>
    private bool checkReward()
    {
        if (PlayerPrefs.GetInt("coin") >= 100)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Spends one saved heart, refreshes the heart icons and then revives.
    /// </summary>
    public void heartResurrect()
    {
        PlayerPrefs.SetInt("heart", PlayerPrefs.GetInt("heart") - 1);

        heartCalculate();

        reset();
    }

    public void coinResurrect()
    {
        PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin") - 100);

        reset();
    }

    private void skillAddF()
    {
        skillCalculate();
        
        skillAdd.SetActive(true);
    }

    /// <summary>
    /// Places the skill icon on the next free child of skillStack and shifts the whole stack left,
    /// so the row grows while staying in view.
    /// </summary>
    private void addStack(int index)
    {
        this.skillStack.GetChild(this.stackedSkills).gameObject.SetActive(true);

        this.skillStack.GetChild(this.stackedSkills).GetComponent<Image>().sprite = this._skillIcons[index];

        // The shift scales with screen width: 10 units at 800 pixels wide, 20 at 1600.
        var x = Screen.width * 10 / 800f;

        this.skillStack.transform.position = new Vector3(this.skillStack.transform.position.x - x, this.skillStack.transform.position.y, this.skillStack.transform.position.z);
       
        this.stackedSkills++;
    }

    /// <summary>
    /// The index is the slot the player clicked, 0 to 2, matched to the three skills skillCalculate
    /// offered. Any other value invokes no skill but still stacks icon 0.
    /// </summary>
    public void skillAddDone(int index)
    {  
        int target = 0;
        
        switch (index)
        {
            case 0:
                Invoke("skill_" + i1, 0f);
                target = i1;
                break;
            case 1:
                Invoke("skill_" + i2, 0f);
                target = i2;
                break;
            case 2:
                Invoke("skill_" + i3, 0f);
                target = i3;
                break;
        }

       addStack(target);
       
        skillPicksOwed--;

        skillAdd.SetActive(false);

        // Several level-ups can queue picks, so the panel reopens after 0.7 seconds until none are
        // owed.
        if (skillPicksOwed > 0)
        {
            Invoke("skillAddF", 0.7f);
        }

    }

    /// <summary>
    /// Offers one skill from each of three bands: 1 to 7, 9 to 15, and 17 up to the last name.
    /// Integer Random.Range excludes its maximum, so 8 and 16 are never offered, and any name "-"
    /// is rerolled.
    /// </summary>
    private void skillCalculate()
    {
        i1 = UnityEngine.Random.Range(1, 8);

        while (skillNames[i1] == "-")
        {
            i1 = UnityEngine.Random.Range(1, 8);
        }

        i2 = UnityEngine.Random.Range(9, 16);

        while (skillNames[i2] == "-")
        {
            i2 = UnityEngine.Random.Range(9, 16);
        }

        i3 = UnityEngine.Random.Range(17, skillNames.Length);

        while (skillNames[i3] == "-")
        {
            i3 = UnityEngine.Random.Range(17, skillNames.Length);
        }

        skill1.sprite = _skillIcons[i1];
        skill2.sprite = _skillIcons[i2];
        skill3.sprite = _skillIcons[i3];
       
        tex1.text = skillNames[i1];
        tex2.text = skillNames[i2];
        tex3.text = skillNames[i3];


    }

    private void heartCalculate()
    {
        int heart = PlayerPrefs.GetInt("heart");

        foreach (GameObject item in hearts)
        {
            item.SetActive(false);
        }

        // Heart icons appear only when the saved team number is 0.
        if (PlayerPrefs.GetInt("team") != 0)
        {
            return;
        }

        // At most four icons are shown, however many hearts are saved.
        for (int i = 0; i < heart && i < 4; i++)
        {
            hearts[i].SetActive(true);
        }
    }

    private void skill_0()
    {
        Debug.Log("skill");
    }

    private void skill_1()
    {
        GetComponent<Attacking>().addAttackDamage(10);
    }

    /// <summary>
    /// Shrinks the hit capsule and the model together; skill_4 is the exact inverse.
    /// </summary>
    private void skill_2()
    {
        collider.radius -= .05f;

        model.transform.localScale = new Vector3(model.transform.localScale.x - .036f, model.transform.localScale.y - .036f, model.transform.localScale.z - .036f);
    }

    private void skill_3()
    {
        this.armorPush += 2;
    }

    private void skill_4()
    {
        collider.radius += .05f;

        model.transform.localScale = new Vector3(model.transform.localScale.x + .036f, model.transform.localScale.y + .036f, model.transform.localScale.z + .036f);
    }

    private void skill_5()
    {


    }

    /// <summary>
    /// The first pick starts regeneration at once, repeating every 4 seconds; each later pick only
    /// raises the amount per tick.
    /// </summary>
    private void skill_6()
    {
        if (IsInvoking("rege"))
        {
            this.regeSize += 2;

            return;
        }

        InvokeRepeating("rege", 0f, 4f);
    }

    /// <summary>
    /// Changes healthCurrent directly rather than through addHealth, so healthMultiple does not
    /// scale it.
    /// </summary>
    private void rege()
    {
        healthCurrent += this.regeSize;

        if (this.healthMax < this.healthCurrent)
        {
            this.healthCurrent = this.healthMax;
        }

        updateHealthBar();
    }

    private void skill_7()
    {
        GetComponent<Attacking>().selectedArrowIndex = 0;
    }

    private void skill_8()
    {
        this.armor += 3;
    }

    private int armorLava;

    /// <summary>
    /// armorLava is taken off the 10 damage of each fire tick in fireSec.
    /// </summary>
    private void skill_9()
    {
        Debug.Log("skill");

        this.armorLava += 2;
    }

    private void skill_10()
    {
        GetComponent<Attacking>().addAttackSpeed(2);
    }

    private void skill_11()
    {
        Debug.Log("skill");

        armor += 3;

        this.armorPush+=1;

        this.armorLava+=1;
    }

    private void skill_12()
    {
        Debug.Log("skill");

        GetComponent<Attacking>().selectedArrowIndex = 1;
    }

    private void skill_13()
    {
        Debug.Log("skill");

        GetComponent<Attacking>().selectedArrowIndex = 2;
    }

    /// <summary>
    /// Multiplies every addHealth amount from now on.
    /// </summary>
    private void skill_14()
    {
        Debug.Log("skill");

        healthMultiple += 1;
    }

    private void skill_15()
    {
        Debug.Log("skill");

        GetComponent<Attacking>().addAttackDamage(5);
    }

    /// <summary>
    /// Through addMaxHealth this also heals 50 and can change the health bar line.
    /// </summary>
    private void skill_16()
    {
        Debug.Log("skill");

        addMaxHealth(50);
    }

    /// <summary>
    /// Widens the main camera's field of view by 5.
    /// </summary>
    private void skill_17()
    {
        Debug.Log("skill");

        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().fieldOfView += 5;
    }

    private void skill_18()
    {
        Debug.Log("skill");

        GetComponent<Attacking>().addArrowCount(1);
    }

    private void skill_19()
    {
        Debug.Log("skill");

        armor += 1;

        this.armorPush+=1;
     
        this.addMaxHealth(10);
      
        GetComponent<Attacking>().addAttackDamage(3);
       
        GetComponent<Attacking>().addAttackBlow(1);
        
        GetComponent<Attacking>().addAttackRange(.1f);

        GetComponent<Attacking>().addAttackSpeed(1);
    }

    private void skill_20()
    {
        Debug.Log("skill");

        GetComponent<Attacking>().addAttackBlow(4);
    }

    /// <summary>
    /// The extra heart is saved in PlayerPrefs, so it is also available for heartResurrect.
    /// </summary>
    private void skill_21()
    {
        Debug.Log("skill");

        PlayerPrefs.SetInt("heart", PlayerPrefs.GetInt("heart") + 1);
  
        heartCalculate();
    }

    private void skill_22()
    {
        Debug.Log("skill");
    }

    private void skill_23()
    {
        Debug.Log("skill");

        GetComponent<Attacking>().addAttackRange(.3f);
   
    }

    private void skill_24()
    {
        Debug.Log("skill");

        GetComponent<Attacking>().addAttackDamage(5);
   
    }

    private void skill_25()
    {
        Debug.Log("skill");

        GetComponent<Attacking>().addAttackDamage(10);
 
    }

    private void skill_26()
    {
        Debug.Log("skill");

        this._controller.moveSpeed += 0.5f;

    }

    private void skill_27()
    {
        Debug.Log("skill");
       
    }

    private void skill_28()
    {
        Debug.Log("skill");

    }

    private void skill_29()
    {
        Debug.Log("skill");
  
    }

    /// <summary>
    /// The flag stops repeated entries from starting extra tick chains. The first entry deals a
    /// tick at once; fireSec then repeats every second.
    /// </summary>
    public void EnterFire()
    {
        if (!this.enterFire)
        {
            this.enterFire = true;

            if (!IsInvoking("fireSec"))
            {
                fireSec();
            }
        }
    }

    /// <summary>
    /// Cancels the pending tick, so no damage is dealt after leaving.
    /// </summary>
    public void ExitFire()
    {
        this.enterFire = false;

       CancelInvoke("fireSec");
    }

    private void fireSec()
    {
        // This goes through addHealth, so healthMultiple scales fire damage too. With
        // healthMultiple 2 and armorLava 3, a tick takes 14.
        // Fire has no attacker, so a death by fire credits no one.
        this.lastAttackId = string.Empty;
        this.addHealth(-(10 - this.armorLava));

        // Clearing any pending call before scheduling the next keeps a single tick chain, even
        // when fireSec is also started from EnterFire.
        if (IsInvoking("fireSec"))
        {
            CancelInvoke("fireSec");
        }

        Invoke("fireSec", 1f);
    }
}
