/*
 * A projectile that flies straight with a fixed velocity and destroys itself after destTime
 * seconds or on contact. Before it is removed it spawns the end object. Player and ai hits pass
 * damage, push, the owner's position and the owner id to health.enterArrow.
 */
using UnityEngine;

public class arrow : MonoBehaviour
{
    public GameObject end;
    public string ownerId;
    public int damage, pushDamage, teamint;
    public float ownerX, ownerY, speed, destTime = 1f;
    // Start is called before the first frame update
    void Start()
    {
        // Start runs after the setters that Attacking calls right after Instantiate, so the
        // velocity uses the speed set there.
        GetComponent<Rigidbody>().velocity = transform.forward * speed;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	public void setTeam(int i)
	{
        teamint = i;
    }

    public void setOwnId(string id)
	{
        ownerId = id;
	}
    public void setSpeed(float s)
	{
        speed = s;
	}

    public void setXY(float ownX, float ownY)
	{
        ownerX = ownX;
        ownerY = ownY;
    }

    public void setDamage(int dam, int p)
	{
        damage = dam;
        pushDamage = p;
	}

    public void setTime(float tim)
	{
        destTime = tim;

        // The lifetime timer starts only when setTime is called.
        Invoke("dest", destTime);
	}

    void dest()
	{
        Instantiate(end, transform.position, transform.rotation);

        Destroy(gameObject);
    }

    private void OnTriggerEnter(Collider other)
	{
        if(other.tag == "wall")
		{
            dest();
		}
        if(other.tag == "Player")
		{
            // A team of 0 means no teams, so every Player is hit. Otherwise teammates take no
            // damage. The arrow is destroyed on any Player contact, even with a teammate.
            if(teamint != 0)
            {
                if(other.gameObject.GetComponent<Attacking>().getTeam() != teamint)
                {
                    other.gameObject.GetComponent<health>().enterArrow(damage, pushDamage, ownerX, ownerY, ownerId);
                }
            }
			else
			{
                other.gameObject.GetComponent<health>().enterArrow(damage, pushDamage, ownerX,ownerY, ownerId);
            }
            dest();
		}
        if (other.tag == "ai")
        {
            // Bots take damage regardless of team.
            other.gameObject.GetComponent<health>().enterArrow(damage, pushDamage, ownerX, ownerY, ownerId);
            dest();
        }
        if (other.tag == "conPlayer" || other.tag == "Fire")
        {
            dest();
        }
    }
}
