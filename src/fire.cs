/*
 * Fire zone trigger that calls EnterFire on the health component of any Player or ai object that
 * enters, and again on each physics step while it stays. It calls ExitFire when the object leaves.
 */
using UnityEngine;

public class fire : MonoBehaviour
{
    // Start is called before the first frame update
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
            other.GetComponent<health>().EnterFire();
        }
        if(other.tag == "ai")
		{
            other.GetComponent<health>().EnterFire();
		}
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            // OnTriggerStay repeats the call on each physics step, so EnterFire runs many times
            // during one visit.
            other.GetComponent<health>().EnterFire();
        }
        if (other.tag == "ai")
        {
            other.GetComponent<health>().EnterFire();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            other.GetComponent<health>().ExitFire();
        }
        if (other.tag == "ai")
        {
            other.GetComponent<health>().ExitFire();
        }
    }
}
