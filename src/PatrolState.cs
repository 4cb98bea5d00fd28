/*
 * Patrol state: moves the own player in a random direction and picks a new one when its timer runs
 * out. It ignores requests to avoid or to patrol again.
 */
using UnityEngine;

public class PatrolState : IAiState
{
    private AiController ai;

    public Vector3 randomMovementVector;
    public float timer;

    public PatrolState(AiController aiController)
    {
        ai = aiController;
    }

    private void Patrol()
    {
        ai.moveVector = randomMovementVector;
        ai.playerController.Move(ai.moveVector);
    }

    public void UpdateState()
    {
        Patrol();
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            ChangePosition();
        }
    }

    public void ToAttackState()
    {
        ai.currentState = ai.attackState;
    }

    public void ToAvoidingState()
    {
        return;
    }

    public void ToPatrolState()
    {
        return;
    }

    public void ChangePosition()
    {
        // x and z each fall in [-1, 1] and the vector is not normalized, so its length ranges from
        // 0 to about 1.41. The int Random.Range gives a timer of 2, 3 or 4 s.
        randomMovementVector = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
        timer = Random.Range(2, 5);
    }
}
