using UnityEngine;

/// <summary>
/// Destroys its object time seconds after Start.
/// </summary>
public class destroyTimer : MonoBehaviour
{
    public float time;
    // Start is called before the first frame update
    void Start()
    {
        Invoke("dest", time);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void dest()
	{
        Destroy(gameObject);
	}
}
