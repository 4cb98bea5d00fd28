/// <summary>
/// A state of the AI: PatrolState, AttackState and AvoidingState. UpdateState runs every frame, and
/// the To methods switch AiController.currentState.
/// </summary>
public interface IAiState
{
    void UpdateState();

    void ToAttackState();

    void ToAvoidingState();

    void ToPatrolState();
}
