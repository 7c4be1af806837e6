using UnityEngine;

/// <summary>
/// Keeps the camera at its offset from the panda's standing spot. PandaMove moves the panda only
/// while cameraSynched is true.
/// </summary>
public class CameraControl : MonoBehaviour {

    public bool cameraSynched = false;
    public float followSpeed = 20f;
    public float shakeTime = 0.2f;
    public float shakeAmount = 0.3f;

    Transform panda;
    PandaMove pandaMove;
    Vector3 offset;
    bool following = false;
    float shakeTimer = 0f;

    void Awake()
    {
        panda = GameObject.Find("Panda").transform;
        pandaMove = panda.GetComponent<PandaMove>();
    }

    public void FirstSyncCamera()
    {
        offset = transform.position - panda.position;
        following = true;
    }

    void Update()
    {
        // While the panda rides a bamboo it has no standing height (-100), so the camera waits.
        if (!following || pandaMove.pandaStandardHeight == -100f)
        {
            cameraSynched = false;
            return;
        }

        Vector3 standingSpot = new Vector3(panda.position.x + offset.x, pandaMove.pandaStandardHeight + offset.y, transform.position.z);
        transform.position = Vector3.MoveTowards(transform.position, standingSpot, followSpeed * Time.deltaTime);
        cameraSynched = transform.position == standingSpot;

        if (shakeTimer > 0)
        {
            shakeTimer -= Time.deltaTime;
            transform.position += new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0);
            cameraSynched = false;
        }
    }

    public void CameraShakeAssHit()
    {
        shakeTimer = shakeTime;
    }
}
