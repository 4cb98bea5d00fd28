/*
 * Avoiding state: each update moves the own player directly away from followGO. Within 0.75 units
 * of one arena edge it slides along that edge, and near two edges at once it hands off to
 * ChangeCornerState.
 */
using UnityEngine;

public class AvoidingState : IAiState
{
    private AiController ai;

    public AvoidingState(AiController aiController)
    {
        ai = aiController;
    }

    private void Avoiding()
    {
        float[] rangeX = GameManager.instance.areaRangeX;
        float[] rangeY = GameManager.instance.areaRangeY;

        Vector3 moveVector = ai.transform.position;
        Vector3 dir = ai.followGO.transform.position - ai.transform.position;

        // areaRangeY bounds the z axis. For example, with rangeY[1] = 10 and z = 9.5, z is past
        // 9.25, so the z part of the direction is dropped and the AI moves along x only.
        if (moveVector.z < rangeY[0] + 0.75f || moveVector.z > rangeY[1] - 0.75f)
        {
            if(moveVector.x < rangeX[0] + 0.75f || moveVector.x > rangeX[1] - 0.75f)
            {
                ai.ChangeCornerState();
            }
            else
            {
                dir = new Vector3(dir.x, dir.y, 0);
            }
        }
        else if(moveVector.x < rangeX[0] + 0.75f || moveVector.x > rangeX[1] - 0.75f)
        {
            if(moveVector.z < rangeY[0] + 0.75f || moveVector.z > rangeY[1] - 0.75f)
            {
                ai.ChangeCornerState();
            }
            else
            {
                dir = new Vector3(0, dir.y, dir.z);
            }
        }

        dir = dir.normalized;
        ai.moveVector = dir;

        // moveVector keeps the direction toward the target, and the move uses its negation.
        ai.playerController.Move(ai.moveVector * -1);
    }

    public void UpdateState()
    {
        Avoiding();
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
        ai.patrolState.ChangePosition();
        ai.currentState = ai.patrolState;
    }
}
