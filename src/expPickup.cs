using UnityEngine;

/// <summary>
/// An experience or health item. The one who touches it uses it up, and firebaseSyncPlayers removes it
/// for everybody.
/// </summary>
public class expPickup : MonoBehaviour
{
    public bool isHealth;
    public int healthAmount = 20;
    bool used;

    private void OnTriggerEnter(Collider other)
    {
        if (used || (other.tag != "Player" && other.tag != "ai"))
        {
            return;
        }
        if (isHealth)
        {
            other.GetComponent<health>().addHealth(healthAmount);
        }
        else if (other.tag == "Player")
        {
            // Experience is the player's only; addExp writes to playerFirebase.
            other.GetComponent<health>().addExp(1);
        }
        used = true;
        firebaseSyncPlayers._fbsp.ExpDelete(gameObject.name);
        // expDeleted destroys the first object of that name, which may be another item spawned at
        // the same index meanwhile; this one goes in any case.
        Destroy(gameObject);
    }
}
