/*
 * Drives one player's on-screen avatar. setHero turns on one model and makes its Animator and
 * transform the targets of later scale, rotation and animation calls, so it must run before them.
 * The position setters move the whole object one axis at a time. The health calls fill a slider
 * and show one marker line chosen from the maximum health. Health at or below zero plays the death
 * animation and hides the object after 1.5 s, reset shows it again, and destroyer removes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class playerWrite : MonoBehaviour
{

    public GameObject[] playerModels;
    public GameObject[] healthBarLines;
    public Slider healthBar;
    public Animator _anom;
    public Text playerName;
    public Image healthBarFill;
    public Transform lookRot;
    public string playerNameString;
    private int team;
    /// <summary>
    /// Index of the marker line now shown; it starts at 0, so the first health call hides entry 0.
    /// </summary>
    private int lastLine = 0;
    /// <summary>
    /// Last size passed in, so setSize applies only the change since the previous call.
    /// </summary>
    private int lastSize = 0;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void reset()
    {
        this.gameObject.SetActive(true);
    }
    public void setHero(int index)
    {
        playerModels[index].SetActive(true);
        _anom = playerModels[index].GetComponent<Animator>();
        lookRot = playerModels[index].transform;
        Debug.Log("hero selected" + index);
    }

    public void setSize(int i)
    {
        int h = i - lastSize;
        // A larger value shrinks the model: from 0, setSize(10) takes 0.03 off each axis, and a
        // later setSize(5) adds 0.015 back.
        lookRot.localScale = new Vector3(lookRot.localScale.x - (0.003f * h), lookRot.localScale.y - (0.003f * h), lookRot.localScale.z - (0.003f * h));
        lastSize = i;
    }

    public void setTeam(int i)
    {
        team = i;
        // Only team 2 recolors the bar; other teams keep its existing color.
        if (i == 2)
        {
            healthBarFill.color = Color.blue;
        }
    }

    public int getTeam()
    {
        return team;
    }

    public void setName(string nam)
    {
        playerName.text = nam;
        playerNameString = nam;
    }

    public void addMaxHealth(int health1, int current)
    {
        healthBar.maxValue = health1;
        healthBar.value = current;
        if (health1 / 50 - 2 < 7)
        {
            healthBarLines[lastLine].SetActive(false);
            lastLine = health1 / 50 - 2;
            healthBarLines[health1 / 50 - 2].SetActive(true);
        }
    }

    public void posX(float val)
    {
        transform.position = new Vector3(val, transform.position.y, transform.position.z);
    }

    public void posZ(float val)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, val);
    }

    public void rotY(int val)
    {
        lookRot.eulerAngles = new Vector3(0, val, 0);
    }
    /// <summary>
    /// Same line choice as addMaxHealth, but the current value is left alone.
    /// </summary>
    public void healthMax(int val)
    {
        healthBar.maxValue = val;
        if (val / 50 - 2 < 7)
        {
            healthBarLines[lastLine].SetActive(false);
            lastLine = val / 50 - 2;
            healthBarLines[val / 50 - 2].SetActive(true);
        }
    }

    public void healthCurrent(int val)
    {
        healthBar.value = val;
        if (val <= 0)
        {
            _anom.SetBool("isDead", true);
            // Invoke finds the method by its name string, so renaming localDest silently stops the
            // hide.
            Invoke("localDest", 1.5f);
        }
    }
    public void destroyer()
    {
        // Uses the same 1.5 s delay as the death hide.
        Invoke("dest", 1.5f);
    }

    void dest()
    {
        Destroy(gameObject);
    }

    public void animAttack(int val)
    {
        _anom.SetBool("isAttacking", val == 1);
    }
    public void animRunning(int val)
    {
        _anom.SetBool("isRunning", val == 1);
    }

    void localDest()
    {
        _anom.SetBool("isDead", true);
        // Rebind returns the Animator to its default state before the object is deactivated.
        _anom.Rebind();
        this.gameObject.SetActive(false);
    }
}
