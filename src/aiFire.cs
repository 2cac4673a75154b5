/*
 * Acts as a bot's trigger sensor and passes the nearest target it has seen to its ai component. A
 * Player, or an ai object other than the bot itself, replaces the remembered target only when it
 * is closer to this sensor. Otherwise the old target is sent again. Exp objects are tracked the
 * same way in a separate field. Only a Player leaving the trigger clears the target. An ai target
 * and the exp target stay set until something closer replaces them.
 */
using UnityEngine;

public class aiFire : MonoBehaviour
{
    public ai _controlAi;
    public GameObject attak;
    public GameObject exp;
    /// <summary>
    /// myObject must be the bot's own object, or the sensor will pick its own bot as a target.
    /// </summary>
    public GameObject myObject;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	private void OnTriggerEnter(Collider other)
	{
        if (other.tag == "Player")
        {
            if (attak != null)
            {
                // Both distances are measured from this sensor's transform. A tie keeps the
                // current target.
                if (Vector3.Distance(attak.transform.position, transform.position) > Vector3.Distance(other.transform.position, transform.position))
                {
                    _controlAi.setAttack(other.gameObject);
                    attak = other.gameObject;
                }
                else
                {
                    _controlAi.setAttack(attak);
                }
            }
            else
            {
                _controlAi.setAttack(other.gameObject);
                attak = other.gameObject;
            }
        }
        if (other.tag == "ai" && other.gameObject != myObject)
        {
            if (attak != null)
            {
                if (Vector3.Distance(attak.transform.position, transform.position) > Vector3.Distance(other.transform.position, transform.position))
                {
                    _controlAi.setAttack(other.gameObject);
                    attak = other.gameObject;
                }
                else
                {
                    _controlAi.setAttack(attak);
                }
            }
            else
            {
                _controlAi.setAttack(other.gameObject);
                attak = other.gameObject;
            }
        }

        if (other.tag == "exp")
        {
            if (exp != null)
            {
                if (Vector3.Distance(exp.transform.position, transform.position) > Vector3.Distance(other.transform.position, transform.position))
                {
                    _controlAi.foundExp(other.gameObject);
                    exp = other.gameObject;
                }
                else
                {
                    _controlAi.foundExp(exp);
                }
            }
            else
            {
                _controlAi.foundExp(other.gameObject);
                exp = other.gameObject;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(other.tag == "Player" && attak != null && attak == other.gameObject)
		{
            attak = null;
            // Passing null makes ai.setAttack cancel its pending attack cycle.
            _controlAi.setAttack(attak);
        }
    }
}
