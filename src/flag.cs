using UnityEngine;

/// <summary>
/// Waypoint that sends bots onward at random.
/// </summary>
public class flag : MonoBehaviour
{
    public Transform next, prev;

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
        // Range(0, 2) yields 0 or 1, a fair pick between next and prev.
        if(other.tag == "ai")
        	other.GetComponent<ai>().setGoTrans(Random.Range(0, 2) == 0 ? next.gameObject : prev.gameObject);
    }
}
