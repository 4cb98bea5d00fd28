using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    public Transform target;

    public float followSpeed;

    private void Update()
    {
        if(target && GameManager.instance.currentGameState == GameManager.GameState.Game)
        {
			Vector3 targetPosition = target.position;
			// The camera keeps its own height, so only X and Z follow the target across the arena.
			targetPosition.y = transform.position.y;
            // Lerp with deltaTime*followSpeed gives a smoothed follow; a factor of 1 or more snaps
            // straight to the target.
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * followSpeed);
        }
    }
}
