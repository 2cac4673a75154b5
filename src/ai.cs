/*
 * Drives a bot that exists only in offline mode. Each frame it moves toward a found exp object, or
 * else its waypoint, and turns the player model toward its attack target. setAttack starts an
 * attack cycle built on Invoke timers. Dead awards score and pauses the bot, and reborn resets it
 * after 1 s with some stats raised at random. aiFire supplies the targets and exp objects, and
 * flag supplies the waypoints.
 */
using UnityEngine;
using UnityEngine.AI;

public class ai : MonoBehaviour
{
    public GameObject goTrans, Attack,player,exp;
    public playerWrite _control;

    bool isDead,running = true;
    // Start is called before the first frame update
    void Start()
    {
        if(PlayerPrefs.GetInt("offline") != 1)
        {
            // When not offline the bot removes itself, so none of the logic below runs in online
            // games.
            Destroy(gameObject);
        }
        _control.animRunning(1);

        
    }

    // Update is called once per frame
    void Update()
    {
        if (isDead)
		{
            return;
		}

        if (goTrans != null && running)
        {
            if (exp != null)
            {
                // MoveTowards with Time.deltaTime × 2 moves the bot at 2 units per second. While
                // exp is set it takes priority over the waypoint.
                transform.position = Vector3.MoveTowards(transform.position, exp.transform.position, Time.deltaTime * 2f);
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, goTrans.transform.position, Time.deltaTime * 2f);
            }
        }

        if (Attack != null)
        {
            Vector3 targetDir = (Attack.transform.position - player.transform.position);
            // The maxRadiansDelta of Time.deltaTime × 2 turns the model at no more than 2 radians
            // per second, so facing catches up over several frames.
            Vector3 newDir = Vector3.RotateTowards(player.transform.forward, targetDir, Time.deltaTime * 2f, 0.0f);
            player.transform.rotation = Quaternion.LookRotation(newDir);
        }
    }

    void randomAi()
	{
        GetComponent<Attacking>().addAttackBlow(Random.Range(0, 1));
        GetComponent<Attacking>().addAttackDamage(Random.Range(0, 10));
        // The integer 0 to 4 divided by 10 gives 0 to 0.4, and addAttackRange halves it, so range
        // grows by 0 to 0.2 s of arrow lifetime.
        GetComponent<Attacking>().addAttackRange(Random.Range(0, 5) / 10f);
        GetComponent<Attacking>().addAttackSpeed(Random.Range(0, 1));
        GetComponent<Attacking>().addArrowCount(Random.Range(0, 1));

        int n = Random.Range(0, 50);
        GetComponent<health>().addMaxHealth(n);
    }

    public void Dead()
	{
        // Score is granted only when health recorded a non-empty attacker id. It goes to the
        // object tagged Player, not to the attacker with that id.
        if (GetComponent<health>().lastAttackId != null && GetComponent<health>().lastAttackId != string.Empty) {
            Debug.Log(GetComponent<health>().lastAttackId);
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            player.GetComponent<health>().addExpINSCOREBOARD(10);
        }
        isDead = true;
        Invoke("reborn", 1f);
    }

    void reborn()
	{
        isDead = false;
        GetComponent<health>().resetBot();

        randomAi();
    }

    public void setGoTrans(GameObject g)
	{
        goTrans = g;
	}
    
    public void setAttack(GameObject it)
	{
        Attack = it;
        if (it != null)
        {
            // The IsInvoking check keeps repeated calls from stacking extra cycles. The first
            // attack comes 1 s after a target appears.
            if (!IsInvoking("attacking"))
            {
                Invoke("attacking", 1f);
            }
        }
        else
        {
            CancelInvoke("attacking");
        }
    }

    private void attacking()
	{
        _control.animAttack(1);
        running = false;
        Invoke("enableRunning", 0.5f);
        // The attack animation flag is cleared after 0.2 s and movement resumes after 0.5 s.
        // Traced through attackingEnd, attacks after the first repeat every 3.2 s while a target
        // remains.
        Invoke("attackingEnd", 0.2f);
	}

    private void attackingEnd()
	{
        _control.animAttack(0);
        if (Attack != null)
        {
            Invoke("attacking", 3);
        }
    }

    private void enableRunning()
	{
        running = true;
	}

	public void foundExp(GameObject _exp)
	{
        exp = _exp;
	}
}
