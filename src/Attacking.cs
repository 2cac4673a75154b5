/*
 * Spawns arrows when the animator enters an attack state and, if a playerFirebase is assigned,
 * reports each shot to it as well. Awake takes the owner name and team from PlayerPrefs, then
 * waits 0.5 s before subscribing to the attackEvent behaviour. Each state entry schedules fire
 * after attackSpeed seconds. fire launches one arrow per fire point up to arrowCount, then blocks
 * further shots for 0.5 s. The add methods change the stats that createArrow copies into every new
 * arrow.
 */
using UnityEngine;

public class Attacking : MonoBehaviour
{
    public GameObject[] arrows;
    public Transform[] firePos;
    /// <summary>
    /// attackRange is passed to arrow.setTime as the arrow's lifetime in seconds, so the distance
    /// it travels is about arrowSpeed times attackRange: 8 × 0.55 = 4.4 units.
    /// </summary>
    float arrowSpeed = 8f, attackSpeed = 0.2f, attackRange = 0.55f;
    int attackDamage = 25, attackPush = 6;
    public int selectedArrowIndex = 3, arrowCount = 1;
    public Animator animator;
    attackEvent _attackEvent;

    bool attackOnce = true;
    int teamInt;
    public playerFirebase _playerFire;
    string playername;

    private void Awake()
    {
        if (PlayerPrefs.GetInt("offline") == 1)
        {
            if (GetComponent<ai>() != null)
            {
                playername = string.Empty;
            }
            else
            {
                playername = "local";
            }
        }
        else{
            playername = PlayerPrefs.GetString("player");
        }

        teamInt = PlayerPrefs.GetInt("team");
        if (teamInt != 0)
        {
            GetComponent<health>().changeHealthBarColor(teamInt);
        }

        // The subscription is made 0.5 s later, not here, so an attack state entered before then
        // fires nothing.
        Invoke("createAttackEvent", 0.5f);
    }

    void createAttackEvent()
	{
        _attackEvent = animator.GetBehaviour<attackEvent>();
        _attackEvent.OnStateEntered += this.OnStateEnter;
    }

    public int getTeam()
	{
        return teamInt;
	}

    public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Invoke("fire", attackSpeed);
    }
    // Update is called once per frame
    void Update()
    {
        
    }

    void fire()
	{
        Debug.Log("Attackone");
        // attackOnce makes state entries within 0.5 s of a volley fire nothing, so one attack
        // cannot launch two volleys.
        if(attackOnce)
        {
            for (int i = 0; i < arrowCount; i++)
            {
                // firePos needs at least arrowCount entries, because fire point i is read for each
                // arrow i.
                createArrow(firePos[i]);
            }

            attackOnce = false;
            Invoke("attOnce", 0.5f);
        }
	}

    void attOnce()
	{
        attackOnce = true;
	}

    void createArrow(Transform firePos1)
	{
        
        int randomid = Random.Range(0, 1000);
        if (_playerFire != null)
        {
            _playerFire.attacking(randomid, selectedArrowIndex,firePos1.position.x, firePos1.position.z, firePos1.position.y, (int)firePos1.eulerAngles.y,attackDamage,attackRange,arrowSpeed,attackPush,playername,teamInt);
        }

        GameObject arr = Instantiate(arrows[selectedArrowIndex],firePos1.position, firePos1.rotation);
        arrow ar = arr.GetComponent<arrow>();
        ar.setOwnId(playername);
        ar.setTeam(teamInt);
		ar.setSpeed(arrowSpeed); 
		ar.setDamage(attackDamage, attackPush);
        ar.setTime(attackRange);
        ar.setXY(transform.position.x, transform.position.z);
    }

	public void addAttackDamage(int i)
	{
		attackDamage += i;
	}

	public void addAttackRange(float i)
	{
        attackRange += i/2;
	}

	public void addAttackSpeed(int i)
	{
		arrowSpeed += i;
        // Faster arrows live for less time. For example, i = 2 takes arrowSpeed from 8 to 10 and
        // attackRange from 0.55 to 0.45.
        attackRange -= i / 20f;
	}

	public void addAttackBlow(int i)
	{
		attackPush += i;
	}

	public void addArrowCount(int i)
	{
        arrowCount+=i;
	}
}
