// Stand-in for the on-screen joystick (a touch device): the host (the start or a test) holds its direction,
// x to the right and y up, each from -1 to 1; (0, 0) is let go.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public Vector3 direction;

    public Vector3 GetInputDirection()
    {
        return direction;
    }
}
