/*
 * Drives a computer-controlled player through three states that share this controller: patrol,
 * attack and avoiding. Initialize builds the states and starts two timers. Every 0.35 s
 * GetClosestObject scans a 3-unit sphere, picks a food or a player as followGO and switches the
 * state machine. Every 0.25 s CheckFollowGO re-checks that target and leaves avoiding once the AI
 * is far enough away. The state objects write moveVector, call playerController.Move and change
 * currentState through ToAttackState, ToAvoidingState and ToPatrolState. ChangeCornerState, called
 * from AvoidingState, forces patrol for 2 s, and OnDeath stops both timers.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AiController : MonoBehaviour
{
    /// <summary>
    /// Distance for leaving the avoiding state: CheckFollowGO returns to patrol once the squared
    /// distance times 0.15 reaches this value. With the default 2, that means a squared distance of
    /// 13.33, or about 3.65 units.
    /// </summary>
    [SerializeField]
    private int avoidingDistance = 2;

    [HideInInspector]
    public PlayerController playerController;

    [HideInInspector]
    public IAiState currentState;

    [HideInInspector]
    public PatrolState patrolState;
    [HideInInspector]
    public AttackState attackState;
    [HideInInspector]
    public AvoidingState avoidingState;


    /// <summary>
    /// Last direction written by the running state: normalized toward the target in attack and
    /// avoiding, and the raw random vector in patrol.
    /// </summary>
    public Vector3 moveVector;
    /// <summary>
    /// Current target, which is a food to chase, a player to attack or a player being avoided; null
    /// means nothing is in range.
    /// </summary>
    public GameObject followGO;
    /// <summary>
    /// True for 2 s after ChangeCornerState; while it is set, each request to avoid becomes a
    /// switch to patrol.
    /// </summary>
    public bool isCorner;
    public string stateName;

    /// <summary>
    /// Returns the squared distance, so every threshold compared with it in this class is squared
    /// as well.
    /// </summary>
    private float GetDistance(Vector3 v1, Vector3 v2)
    {
        //Calcul le carré de la distance entre 2 points
        //retourne la valeur en float
        return (v1-v2).sqrMagnitude;
    }

    private void CornerStateFalse()
    {
        isCorner = false;
    }

    /// <summary>
    /// The states are rebuilt only when one of them is missing, so a repeated call keeps the
    /// existing objects. Each call restarts patrol with a new random direction.
    /// </summary>
    public void Initialize()
    {
        if (patrolState == null || attackState == null || avoidingState == null)
        {
            patrolState = new PatrolState(this);
            attackState = new AttackState(this);
            avoidingState = new AvoidingState(this);
        }

        patrolState.ChangePosition();
        currentState = patrolState;

        InvokeRepeating("GetClosestObject", 0.35f, 0.35f);
        InvokeRepeating("CheckFollowGO", 0.25f, 0.25f);
    }

    public void OnDeath()
    {
        CancelInvoke("GetClosestObject");
        CancelInvoke("CheckFollowGO");
    }

    /// <summary>
    /// Does nothing while avoiding, so the avoided target only changes after CheckFollowGO has left
    /// that state.
    /// </summary>
    public void GetClosestObject()
    {
        if (currentState != avoidingState)
        {
            //string dizesini tanımla
            string[] mask = { "XpFood", "Player" };

            //Biz mask'ı atıp direk 2sini de çekebilirz ayrıca ayırıp iki ayrı liste ye de alabilirz
            Collider[] xpFoodColliders = Physics.OverlapSphere(transform.position, 3f, GameManager.instance.xpFoodLayerMask);
            Collider[] mPlayerColliders = Physics.OverlapSphere(transform.position, 3f, GameManager.instance.playerLayerMask);

            List<GameObject> mXpFoods = new List<GameObject>();
            for (int i = 0; i < xpFoodColliders.Length; ++i)
            {
                mXpFoods.Add(xpFoodColliders[i].gameObject);
            }

            //Daire içindeki oyunculardan oluşan yeni bir liste oluştur
            List<PlayerController> mPlayerInOverlapCircle = new List<PlayerController>();
            for (int i = 0; i < mPlayerColliders.Length; ++i)
            {
                //Eğer çarpan oyuncu kendisi ise hiç ilgilenme => Kendisi değilse listene kaydet
                if (mPlayerColliders[i].gameObject != gameObject)
                {
                    // Each collider is matched to its PlayerController in playerList. FFA keeps
                    // every other player, Teams and Tag keep only players whose team or tag colour
                    // differs, and other modes keep none.
                    switch (GameManager.instance.currentGameMode)
                    {
                        case GameManager.GameMode.FFA:
                            PlayerController player1 = GameManager.instance.playerList.Where(player => player.gameObject == mPlayerColliders[i].gameObject).SingleOrDefault();
                            mPlayerInOverlapCircle.Add(player1);
                            break;
                        case GameManager.GameMode.Teams:
                            PlayerController player2 = GameManager.instance.playerList.Where(player => player.gameObject == mPlayerColliders[i].gameObject).SingleOrDefault();
                            if (playerController.currentTeamModeColor != player2.currentTeamModeColor)
                                mPlayerInOverlapCircle.Add(player2);
                            break;
                        case GameManager.GameMode.Tag:
                            PlayerController player3 = GameManager.instance.playerList.Where(player => player.gameObject == mPlayerColliders[i].gameObject).SingleOrDefault();
                            if (playerController.currentTagModeColor != player3.currentTagModeColor)
                                mPlayerInOverlapCircle.Add(player3);
                            break;
                        default:
                            break;
                    }
                }
            }

            //Eğer listenin uzunluğu 1den büyükse Descending Order by uygula.( Yani bizim büyükten küçüğe sıralamız gerekir.)
            //Oyuncular büyükten küçüğe sıralanır listeye tekrar eklenir
            if (mPlayerInOverlapCircle.Count > 1)
                mPlayerInOverlapCircle = mPlayerInOverlapCircle.OrderByDescending(player => player.currentScore).ToList();

            //Initialize.
            GameObject xpFood = null;
            PlayerController mPlayer = null;

            // Food is handled before players. Because the player list is sorted by score, index 0
            // is the highest scorer in range, not the nearest player.
            for (int i = 0; i < mask.Length; ++i)
            {
                if (mask[i] == "XpFood" && mXpFoods.Count > 0)
                {
                    GameObject mCurrentObject = mXpFoods[0];

                    // Linear scan that keeps the food with the smallest squared distance; on a tie
                    // the earlier food stays.
                    for (int k = 0; k < mXpFoods.Count; k++)
                    {
                        float dist = GetDistance(mXpFoods[k].transform.position, transform.position);
                        if (dist < GetDistance(mCurrentObject.transform.position, transform.position))
                        {
                            mCurrentObject = mXpFoods[k];
                        }
                            
                    }
                    xpFood = mCurrentObject;
                }


                if (mask[i] == "Player")
                {
                    if (mPlayerInOverlapCircle.Count > 0)
                    {
                        PlayerController selectedPlayer = GameManager.instance.playerList.Where(player => player.gameObject == mPlayerInOverlapCircle[0].gameObject).SingleOrDefault();
                        // A player counts as a target only when its score is above a quarter of
                        // the AI's own. With an own score of 100, a 30-point player is kept and a
                        // 20-point player is ignored.
                        if (selectedPlayer.currentScore > playerController.currentScore * 0.25f)
                        {
                            mPlayer = selectedPlayer;
                        }
                    }
                }
                
            }

            // When both a food and a player are found, food wins unless the player has to be
            // avoided.
            if (xpFood != null && mPlayer != null)
            {
                //If the closest player's score is more than 11 times the AI's score, the AI can't eat that player and starts to avoid it
                if (mPlayer.currentScore > playerController.currentScore * 11f)
                {
                    // Coming from patrol, ToAvoidingState does nothing, so the check at the end
                    // switches to attack. The next CheckFollowGO then sees a score above twice the
                    // AI's own and moves to avoiding.
                    followGO = mPlayer.gameObject;
                    if (!isCorner)
                        currentState.ToAvoidingState();
                    else
                        currentState.ToPatrolState();
                }
                else
                {
                    //If the distance is smaller than 1.25 and the score of the player is bigger than AI's score * 2, then AI starts to avoid the player
                    if (GetDistance(transform.position, mPlayer.transform.position) <= 1.25f && mPlayer.currentScore > playerController.currentScore * 2f)
                    {
                        // Because 1.25 is a squared distance, this fires within about 1.12 units.
                        followGO = mPlayer.gameObject;
                        if (!isCorner)
                            currentState.ToAvoidingState();
                        else
                            currentState.ToPatrolState();
                    }
                    else
                    {
                        followGO = xpFood;
                    }
                }
            }
            else if (xpFood != null)
            {
                followGO = xpFood;
            }
            else if (mPlayer != null)
            {
                followGO = mPlayer.gameObject;
            }
            else
            {
                followGO = null;
            }

            // Any target means attack, unless the branches above switched to avoid; no target means
            // patrol.
            if (currentState != null && followGO != null && currentState != avoidingState)
            {
                currentState.ToAttackState();
            }
            else if (currentState != null && followGO == null)
            {
                currentState.ToPatrolState();
            }
        }
    }


    public void CheckFollowGO()
    {
        if (currentState == attackState && followGO != null)
        {
            // A target that is no longer active in the hierarchy is dropped, and the AI goes back
            // to patrol.
            if (followGO.activeInHierarchy)
            {
                if (followGO.CompareTag("Player"))
                {
                    PlayerController checkPlayer = GameManager.instance.playerList.Where(player => player.gameObject == followGO).SingleOrDefault();
                    // Same 2x score rule as the close-range check in GetClosestObject, but here it
                    // applies at any distance.
                    if (checkPlayer.currentScore > playerController.currentScore * 2)
                    {
                        if(!isCorner)
                            currentState.ToAvoidingState();
                        else
                            currentState.ToPatrolState();

                        return;
                    }
                }
            }
            else
            {
                followGO = null;
                currentState.ToPatrolState();
            }
        }
        else if (currentState == avoidingState)
        {
            float dist = GetDistance(followGO.transform.position, transform.position);
            if ((dist*0.15f) >= avoidingDistance)
                currentState.ToPatrolState();
        }
    }

    /// <summary>
    /// Called by AvoidingState near a corner of the arena; CornerStateFalse clears the flag after 2
    /// s.
    /// </summary>
    public void ChangeCornerState()
    {
        isCorner = true;
        currentState.ToPatrolState();
        Invoke("CornerStateFalse", 2.0f);
    }
}
