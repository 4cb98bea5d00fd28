/*
 * Attack state: each update moves the own player straight toward followGO with a unit-length
 * direction. Leaving for patrol first picks a fresh random patrol direction.
 */
using UnityEngine;

public class AttackState : IAiState
{
    private AiController ai;

    public AttackState(AiController aiController)
    {
        ai = aiController;
    }

    private void Attack()
    {
        Vector3 dir = ai.followGO.transform.position - ai.transform.position;
        dir = dir.normalized;
        ai.moveVector = dir;

        ai.playerController.Move(ai.moveVector);
    }

    public void UpdateState()
    {
        Attack();
    }

    /// <summary>
    /// The AI is already attacking, so nothing changes.
    /// </summary>
    public void ToAttackState()
    {
        return;
    }

    public void ToAvoidingState()
    {
        ai.currentState = ai.avoidingState;
    }

    public void ToPatrolState()
    {
        ai.patrolState.ChangePosition();
        ai.currentState = ai.patrolState;
    }
}
