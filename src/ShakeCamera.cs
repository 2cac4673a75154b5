using UnityEngine;

/// <summary>
/// Shakes the camera around its place for shakeTime seconds, then puts it back.
/// </summary>
public class ShakeCamera : MonoBehaviour
{
    public float shakeTime = 0.3f, shakeAmount = 0.2f;
    Vector3 origin;
    bool shaking;

    // Update is called once per frame
    void Update()
    {
        if (shaking)
        {
            transform.localPosition = origin + new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0);
        }
    }

    public void DoShake()
    {
        if (!shaking)
        {
            origin = transform.localPosition;
            shaking = true;
        }
        CancelInvoke("stopShake");
        Invoke("stopShake", shakeTime);
    }

    void stopShake()
    {
        shaking = false;
        transform.localPosition = origin;
    }
}
