using UnityEngine;

/// <summary>
/// The local player's controller: the left stick moves the player and turns the model, the right stick
/// aims and shows the arrow guide, and letting it go attacks once.
/// </summary>
public class DualJoystickPlayerController : MonoBehaviour
{
    public Joystick leftJoystick;
    public Joystick rightJoystick;
    public Animator animator;
    public Transform rotationTarget;
    public GameObject arrowGuide;
    public float moveSpeed = 3f;
    playerFirebase _playerFirebase;
    bool isDead, running, aiming;

    void Start()
    {
        _playerFirebase = GetComponent<playerFirebase>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isDead)
        {
            return;
        }
        // Stick x and y go to world x and z.
        Vector3 move = leftJoystick.GetInputDirection();
        bool run = move.magnitude > 0;
        if (run)
        {
            transform.position += new Vector3(move.x, 0, move.y) * moveSpeed * Time.deltaTime;
            rotationTarget.rotation = Quaternion.LookRotation(new Vector3(move.x, 0, move.y));
        }
        if (run != running)
        {
            running = run;
            animator.SetBool("isRunning", run);
            _playerFirebase.animationRunning(run);
        }

        Vector3 aim = rightJoystick.GetInputDirection();
        if (aim.magnitude > 0)
        {
            rotationTarget.rotation = Quaternion.LookRotation(new Vector3(aim.x, 0, aim.y));
            arrowGuide.SetActive(true);
            aiming = true;
        }
        else if (aiming)
        {
            // Letting go shoots: the attack state fires the arrows, and the flag drops again after
            // 0.2 s, as the bots do.
            aiming = false;
            arrowGuide.SetActive(false);
            attack(true);
            Invoke("attackEnd", 0.2f);
        }
    }

    void attack(bool val)
    {
        animator.SetBool("isAttacking", val);
        _playerFirebase.animationAttacking(val);
    }

    void attackEnd()
    {
        attack(false);
    }

    public void Dead()
    {
        isDead = true;
        aiming = false;
        arrowGuide.SetActive(false);
    }

    public void reset()
    {
        isDead = false;
    }
}
