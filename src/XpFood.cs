/*
 * A dropped experience pickup whose collider turns on 0.75 s after each activation, so it cannot
 * be collected while still flying out. When the collider turns on, a pickup that landed outside
 * the arena is moved back inside. Disabling it cancels the pending timer.
 */
using UnityEngine;

public class XpFood : MonoBehaviour
{
    public Rigidbody rb;
    public int xpValue;
    public Collider thisCollider;

    private void OnEnable()
    {
        Invoke(nameof(EnableCollider), .75f);
    }

    private void OnDisable()
    {
        CancelInvoke(nameof(EnableCollider));
    }

    void EnableCollider()
    {
        thisCollider.enabled = true;
        // Each axis outside the arena is placed 1 unit inside the nearer edge with y set to 0;
        // areaRangeY bounds the z axis.
        if (transform.position.x < GameManager.instance.areaRangeX[0])
        {
            transform.position = new Vector3(GameManager.instance.areaRangeX[0] + 1f, 0, transform.position.z);
        }
        else if (transform.position.x > GameManager.instance.areaRangeX[1])
        {
            transform.position = new Vector3(GameManager.instance.areaRangeX[1] - 1f, 0, transform.position.z);
        }
        if (transform.position.z < GameManager.instance.areaRangeY[0])
        {
            transform.position = new Vector3(transform.position.x, 0, GameManager.instance.areaRangeY[0] + 1f);
        }
        if (transform.position.z > GameManager.instance.areaRangeY[1])
        {
            transform.position = new Vector3(transform.position.x, 0, GameManager.instance.areaRangeY[1] - 1f);
        }
    }
}
