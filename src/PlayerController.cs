/*
 * Controls one spinner, human or AI: its score and the speed, spin and magnet radius derived from
 * it, plus collisions, pickups, the spawn shield, death and respawn. Initialize sets up a spawn
 * and starts the shield blink and the repeating Magnet pull. UpdateManager then drives UpdateMe
 * each frame, and the joystick calls Move. Only one side of each rival collision reports it to
 * GameManager, and TakingDamage applies a hit. A kill throws XpFood from this player's pool and
 * plays DeathAnimation, which either ends the game for the human or respawns an AI 8 s later.
 */
#pragma warning disable 0649
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Player is the single spinner tied to the joystick, the menu name and the end-of-game call;
    /// AI spinners defer to aiController and respawn after death.
    /// </summary>
    public enum PlayerType
    {
        Player,
        AI
    }
    /// <summary>
    /// Only used in Teams mode, where players of the same color neither bounce off nor damage each
    /// other.
    /// </summary>
    public enum TeamModeColor
    {
        Blue,
        Red
    }
    /// <summary>
    /// In Tag mode players sharing a color ignore each other, and a killed player takes its
    /// killer's color when it respawns.
    /// </summary>
    public enum TagModeColor
    {
        Blue,
        Red,
        Green,
        Purple
    }

    [HideInInspector] public AiController aiController;
    [HideInInspector] public PlayerType playerType = PlayerType.Player;
    [HideInInspector] public TeamModeColor currentTeamModeColor;
    /// <summary>
    /// Tag color to apply at the next Initialize; TakingDamage sets it to the killer's color and
    /// Initialize copies it into currentTagModeColor.
    /// </summary>
    [HideInInspector] public TagModeColor temporaryTagModeColor;
    [HideInInspector] public TagModeColor currentTagModeColor;
    /// <summary>
    /// Orders each colliding pair so that only the higher-index player reports the collision.
    /// </summary>
    [HideInInspector] public int playerIndex;

    [SerializeField] LayerMask foodLayerMask = default;
    [SerializeField] Vector3 defaultPlayerSize = default;
    [SerializeField] Rigidbody rb = default;
    /// <summary>
    /// Number of XpFood objects thrown out on each hit or death; the dropped score is split evenly
    /// across them.
    /// </summary>
    [SerializeField] int fallingXpFoodCount;
    [SerializeField] Collider thisCollider = default;
    [SerializeField] TextMesh scoreTextMesh = default;
    public float timeAlive = 0;
    public int totalKill = 0;

    public float startMovementSpeed;
    public float startRotationSpeed;
    public float minMovementSpeed;
    public float startMagnetRadius;
    public float maxMagnetRadius;
    public MeshRenderer playerRenderer = default;
    public MeshFilter playerMeshFilter = default;
    public int currentScore = 0;
    public int maxScore = 0;
    public string name = default;
    public TextMesh nickNameTextMesh = default;

    /// <summary>
    /// Pool this player's lost score is thrown from; idle entries are reused before active ones.
    /// </summary>
    [HideInInspector] public List<XpFood> myXpFoods = new List<XpFood>();

    /// <summary>
    /// While true the shield blink keeps repeating; ShieldOff clears it after the spawn delay.
    /// </summary>
    public bool isHaveShield = true;

    private float currentMovementSpeed = 0;
    private float currentRotationSpeed = 0;
    private float currentMagnetRadius = 0;
    /// <summary>
    /// Material color chosen at spawn, restored at the end of each shield blink.
    /// </summary>
    private Color currentColor;

    /// <summary>
    /// False for the first second after an AI spawns, during which its score text shows 1 instead
    /// of the real score.
    /// </summary>
    private bool checkedAIScoreText;

    //------------------------------------------------//

    #endregion

    #region Base Functions

    private void EatFood(int xp)
    {
        if (currentScore >= 999999999)
        {
            currentScore = 999999999;
        }
        else
        {
            currentScore += xp;
        }
        // CheckInfo runs after every pickup so speed, spin, magnet radius, best score and text
        // follow the new score.
        CheckInfo();
    }

    /// <summary>
    /// Pushes the player away from the first contact point with an impulse of the given size;
    /// angular velocity is saved and restored so the hit does not change the spin.
    /// </summary>
    private void BouncingEffect(Collision collision, float force)
    {
        var myContactOffset = collision.contacts[0].point - transform.position;
        Vector3 bounceDirection = (transform.position - collision.contacts[0].point).normalized * force;
        var myLastAngularVelocity = rb.angularVelocity;
        rb.AddForceAtPosition(bounceDirection, myContactOffset, ForceMode.Impulse);
        rb.angularVelocity = myLastAngularVelocity;
    }

    /// <summary>
    /// Invoked 8 s after an AI's death animation; reactivates the object and repeats the full spawn
    /// setup.
    /// </summary>
    private void AiSpawnAgain()
    {
        gameObject.SetActive(true);
        Initialize();
    }

    /// <summary>
    /// Throws fallingXpFoodCount pickups out from this player's position, each worth an equal share
    /// of mScore. Example: mScore 100 with 8 pickups gives 100 / 8 = 12 each by integer division,
    /// so 96 points go back out.
    /// </summary>
    private void FallXpFoods(int mScore)
    {
        if (mScore >= 0)
        {
            int mReadyXpFoodsCount = 0;
            int xpValue = Mathf.RoundToInt(mScore / fallingXpFoodCount);
            List<XpFood> xpFoods = new List<XpFood>();
            //Get Ready Food
            for (int i = 0; i < myXpFoods.Count; i++)
            {
                // Idle pool entries are taken first, up to the needed count.
                if (!myXpFoods[i].gameObject.activeInHierarchy && mReadyXpFoodsCount < fallingXpFoodCount)
                {
                    xpFoods.Add(myXpFoods[i]);
                    mReadyXpFoodsCount++;
                }
            }
            //get a random xp Food  
            if (mReadyXpFoodsCount != fallingXpFoodCount)
            {
                // When too few entries are idle, the rest are random picks from the whole pool;
                // these can be pickups already on the ground or repeats, and they get moved and
                // relaunched.
                int numberOfNeeded = fallingXpFoodCount - mReadyXpFoodsCount;
                for (int i = 0; i < numberOfNeeded; i++)
                {
                    xpFoods.Add(myXpFoods[Random.Range(0, myXpFoods.Count)]);
                }
            }
            for (int i = 0; i < xpFoods.Count; i++)
            {
                // Deactivating and reactivating restarts XpFood's OnEnable timer, so the collider
                // stays off for 0.75 s while the pickup flies out and the dropping player cannot
                // eat it straight back.
                xpFoods[i].gameObject.SetActive(false);
                xpFoods[i].thisCollider.enabled = false;
                xpFoods[i].gameObject.SetActive(true);
                xpFoods[i].xpValue = xpValue;
                xpFoods[i].transform.position = transform.position;
                // Random horizontal direction, not normalized, times 4 to 8, so impulse lengths
                // vary from near 0 to about 11.
                Vector3 randomRotate = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
                float randomForceValue = Random.Range(4f, 8f);
                xpFoods[i].rb.AddForce(randomRotate * randomForceValue, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// Waits for the fade-and-grow animation, checking every 0.05 s, then hides the player. The
    /// human's death passes best score, kills and survival time to EndGame; an AI notifies its
    /// controller and is respawned by AiSpawnAgain 8 s later.
    /// </summary>
    IEnumerator DeathAnimation()
    {
        bool mIsAnimFinish = false;
        StartCoroutine(ScaleColorAnimation(playerRenderer, (bool x) => { mIsAnimFinish = x; }));
        while (!mIsAnimFinish)
        {
            yield return new WaitForSeconds(0.05f);
        }
        gameObject.SetActive(false);
        if (playerType == PlayerType.Player)
        {
            GameManager.instance.EndGame(maxScore, totalKill, timeAlive);
        }
        else
        {
            aiController.OnDeath();
            Invoke(nameof(AiSpawnAgain), 8);
        }
    }

    /// <summary>
    /// t climbs by 0.75 per second, so the effect lasts about 1.33 s. Alpha fades linearly from its
    /// start value to 0, and each frame the scale closes a fraction t of the gap toward 1.5 times
    /// the starting scale. Blending is switched to transparent first so the fade shows; the
    /// callback then reports completion.
    /// </summary>
    IEnumerator ScaleColorAnimation(MeshRenderer animGo, System.Action<bool> isAnimFinish)
    {
        SetMaterialTransparent();
        var colorLerpStartValue = animGo.material.color.a;
        var lerpEnd = animGo.transform.localScale * 1.5f;
        for (float t = 0f; t < 1f; t += Time.deltaTime * 0.75f)
        {
            if (animGo != null)
            {
                Color oldColor = animGo.material.color;
                oldColor.a = Mathf.Lerp(colorLerpStartValue, 0, t);
                animGo.transform.localScale = Vector3.Lerp(animGo.transform.localScale, lerpEnd, t);
                animGo.material.color = oldColor;
            }
            yield return null;
        }
        isAnimFinish(true);
    }

    /// <summary>
    /// Shrinks the renderer toward zero over about 1/3 s, with t rising 3 per second, then grows it
    /// back toward defaultPlayerSize over about 0.5 s. Each step lerps from the current scale, so
    /// the targets are approached rather than set exactly.
    /// </summary>
    IEnumerator PortalAnimation(MeshRenderer animGo)
    {
        //Scale Down
        var lerpEnd = Vector3.zero;
        for (float t = 0f; t < 1f; t += Time.deltaTime * 3)
        {
            if (animGo != null)
            {
                animGo.transform.localScale = Vector3.Lerp(animGo.transform.localScale, lerpEnd, t);
            }
            yield return null;
        }
        lerpEnd = defaultPlayerSize;
        //Scale Up
        for (float t = 0f; t < 1f; t += Time.deltaTime * 2)
        {
            if (animGo != null)
            {
                animGo.transform.localScale = Vector3.Lerp(animGo.transform.localScale, lerpEnd, t);
            }
            yield return null;
        }
    }

    IEnumerator EnterPortal()
    {
        StartCoroutine(PortalAnimation(playerRenderer));
        // The kick comes 0.2 s in, while the spinner is small. It is an impulse of 10 along the
        // held joystick direction for the human, or along a random horizontal direction for an AI
        // or when the stick is idle.
        yield return new WaitForSeconds(0.2f);
        // The joystick is read for AI spinners too, but only the human branch uses it.
        var inputVector = InGameUIManager.instance.moveJoystick.inputVector;
        if (playerType == PlayerType.Player && inputVector != Vector3.zero && InGameUIManager.instance.moveJoystick.isClicked == true)
        {
            inputVector = inputVector.normalized;
            rb.AddForce(inputVector * 10, ForceMode.Impulse);
        }
        else
        {
            inputVector = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
            inputVector = inputVector.normalized;
            rb.AddForce(inputVector * 10, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Shield blink: 0.15 s in, the color's alpha goes to 0, and 0.15 s later currentColor returns,
    /// repeating while isHaveShield is true. It relies on the transparent blending Initialize sets;
    /// after ShieldOff the running cycle still finishes on currentColor.
    /// </summary>
    IEnumerator ShieldAnimation(Color shieldColor)
    {
        shieldColor.a = 0;
        yield return new WaitForSeconds(0.15f);
        playerRenderer.material.color = shieldColor;
        yield return new WaitForSeconds(0.15f);
        playerRenderer.material.color = currentColor;

        if (isHaveShield == true)
        {
            StartCoroutine(ShieldAnimation(shieldColor));
        }
    }

    /// <summary>
    /// Ends the shield: stops further blink cycles and restores opaque blending.
    /// </summary>
    private void ShieldOff()
    {
        isHaveShield = false;
        SetMaterialOpaque();
    }

    /// <summary>
    /// Disabling the collider stops further collisions and pickups during the death animation;
    /// cancelling Magnet stops food being pulled, and a zero speed makes Move add no force.
    /// </summary>
    private void OnDeath()
    {
        thisCollider.enabled = false;
        CancelInvoke(nameof(Magnet));
        currentMovementSpeed = 0;
        StartCoroutine(DeathAnimation());
    }


    private void OnCollisionEnter(Collision collision)
    {
        // Both players in a contact get this callback, so both bounce, but only one reports it.
        // Example: when players 2 and 5 touch, only player 5 calls CollisionBetweenPlayers(player
        // 5, player 2). Teammates in Teams mode and same-colored players in Tag mode neither
        // bounce nor report.
        if (collision.gameObject.CompareTag("Player"))
        {
            var otherPlayer = collision.gameObject.GetComponent<PlayerController>();
            switch (GameManager.instance.currentGameMode)
            {
                case GameManager.GameMode.FFA:
                    BouncingEffect(collision, 8.0f);
                    if (otherPlayer.playerIndex < playerIndex)
                    {
                        GameManager.instance.CollisionBetweenPlayers(this, otherPlayer);
                    }
                    break;
                case GameManager.GameMode.Teams:
                    if (otherPlayer.currentTeamModeColor != currentTeamModeColor)
                    {
                        BouncingEffect(collision, 8.0f);
                        if (otherPlayer.playerIndex < playerIndex)
                        {
                            GameManager.instance.CollisionBetweenPlayers(this, otherPlayer);
                        }
                    }
                    break;
                case GameManager.GameMode.Tag:
                    if (otherPlayer.currentTagModeColor != currentTagModeColor)
                    {
                        BouncingEffect(collision, 8.0f);
                        if (otherPlayer.playerIndex < playerIndex)
                        {
                            GameManager.instance.CollisionBetweenPlayers(this, otherPlayer);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        if (collision.gameObject.CompareTag("Block"))
        {
            // An AI that patrols into a wall reverses its random movement direction.
            if (playerType == PlayerType.AI && aiController.currentState == aiController.patrolState)
            {
                aiController.patrolState.randomMovementVector *= -1;
            }
        }
    }

    /// <summary>
    /// Plain food is worth 1. XpFood is scaled by the eater's type and rounded by Mathf.RoundToInt,
    /// which rounds halves to even: a pickup worth 10 gives the human 9 and an AI 12, since 12.5
    /// rounds to 12.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.CompareTag("Food"))
        {
            collider.gameObject.SetActive(false);
            EatFood(1);
        }
        if (collider.gameObject.CompareTag("XpFood"))
        {
            var xpFood = collider.gameObject.GetComponent<XpFood>();
            collider.gameObject.SetActive(false);
            if (playerType == PlayerType.Player)
            {
                EatFood(Mathf.RoundToInt(xpFood.xpValue * 0.9f));
            }
            else if (playerType == PlayerType.AI)
            {
                EatFood(Mathf.RoundToInt(xpFood.xpValue * 1.25f));
            }
        }
        if (collider.gameObject.CompareTag("Portal"))
        {
            StartCoroutine(EnterPortal());
        }
    }

    /// <summary>
    /// Runs every 0.05 s from InvokeRepeating. Each food-layer collider within currentMagnetRadius
    /// is moved up to 1.25 units toward the player by setting its transform directly, about 25
    /// units per second, until the trigger collects it.
    /// </summary>
    private void Magnet()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, currentMagnetRadius, foodLayerMask.value);
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].transform.position = Vector3.MoveTowards(colliders[i].transform.position, transform.position, 1.25f);
        }
    }

    /// <summary>
    /// Invoked 1 s after an AI spawns; from then on CheckInfo shows its real score.
    /// </summary>
    private void CheckAIScoreText()
    {
        checkedAIScoreText = true;
        CheckInfo();
    }

    /// <summary>
    /// Sets the blend properties and keywords for opaque rendering in the manner of Unity's
    /// Standard shader; renderQueue -1 returns to the shader's default queue.
    /// </summary>
    void SetMaterialOpaque()
    {
        Material lastMaterial = playerRenderer.material;
        lastMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
        lastMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
        lastMaterial.SetInt("_ZWrite", 1);
        lastMaterial.DisableKeyword("_ALPHATEST_ON");
        lastMaterial.DisableKeyword("_ALPHABLEND_ON");
        lastMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        lastMaterial.renderQueue = -1;
    }

    /// <summary>
    /// Alpha-blended counterpart with source-alpha blending, no depth writes and transparent queue
    /// 3000; the shield blink and death fade need it for their alpha changes to show.
    /// </summary>
    void SetMaterialTransparent()
    {
        Material lastMaterial = playerRenderer.material;
        lastMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        lastMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        lastMaterial.SetInt("_ZWrite", 0);
        lastMaterial.DisableKeyword("_ALPHATEST_ON");
        lastMaterial.EnableKeyword("_ALPHABLEND_ON");
        lastMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
        lastMaterial.renderQueue = 3000;
    }

    //------------------------------------------------//

    #endregion

    #region Class Functions

    public void Initialize()
    {
        // Full spawn or respawn, at a random spot at least 4 units inside each arena edge with y
        // at 0. Each call starts another repeating Magnet and only OnDeath cancels it, so a call
        // should be the first one or follow a death.
        Vector3 mPos = new Vector3(
            Random.Range(GameManager.instance.areaRangeX[0] + 4, GameManager.instance.areaRangeX[1] - 4),
            0,
            Random.Range(GameManager.instance.areaRangeY[0] + 4, GameManager.instance.areaRangeY[1] - 4));
        transform.position = mPos;
        playerRenderer.transform.localScale = defaultPlayerSize;
        thisCollider.enabled = true;
        isHaveShield = true;
        checkedAIScoreText = false;
        // Score, best score, kills and time are reset; CheckInfo then recomputes speed, spin,
        // magnet radius and text for a score of 0.
        currentScore = 0;
        maxScore = 0;
        totalKill = 0;
        timeAlive = 0;
        CheckInfo();
        switch (GameManager.instance.currentGameMode)
        {
            case GameManager.GameMode.FFA:
                {
                    // FFA picks a random shared material, while Teams and Tag only recolor the
                    // current one.
                    playerRenderer.material = GameManager.instance.inGamePlayerMaterials[Random.Range(0, GameManager.instance.inGamePlayerMaterials.Count)];
                    GameManager.instance.SetEmission(playerRenderer.material);
                    currentColor = playerRenderer.material.color;

                    if (playerType == PlayerType.AI)
                    {
                        // AI name and settings come from GameManager, seeded with the first
                        // player's score in FFA and Teams and with a fixed 1500 in Tag.
                        GameManager.instance.SetRandomAiInfo(this, GameManager.instance.GetFirstPlayerScore());
                    }
                    break;
                }
            case GameManager.GameMode.Teams:
                {
                    switch (currentTeamModeColor)
                    {
                        case TeamModeColor.Blue:
                            playerRenderer.material.color = GameManager.instance.teamModeBlueColor;
                            GameManager.instance.SetEmission(playerRenderer.material);
                            break;
                        case TeamModeColor.Red:
                            playerRenderer.material.color = GameManager.instance.teamModeRedColor;
                            GameManager.instance.SetEmission(playerRenderer.material);
                            break;
                        default:
                            break;
                    }
                    currentColor = playerRenderer.material.color;

                    if (playerType == PlayerType.AI)
                    {
                        GameManager.instance.SetRandomAiInfo(this, GameManager.instance.GetFirstPlayerScore());
                    }
                    break;
                }
            case GameManager.GameMode.Tag:
                {
                    // The pending color becomes live here, so a player tagged by an opponent
                    // respawns in that opponent's color.
                    currentTagModeColor = temporaryTagModeColor;
                    switch (currentTagModeColor)
                    {
                        case TagModeColor.Blue:
                            playerRenderer.material.color = GameManager.instance.tagModeBlueColor;
                            GameManager.instance.SetEmission(playerRenderer.material);
                            break;
                        case TagModeColor.Red:
                            playerRenderer.material.color = GameManager.instance.tagModeRedColor;
                            GameManager.instance.SetEmission(playerRenderer.material);
                            break;
                        case TagModeColor.Green:
                            playerRenderer.material.color = GameManager.instance.tagModeGreenColor;
                            GameManager.instance.SetEmission(playerRenderer.material);
                            break;
                        case TagModeColor.Purple:
                            playerRenderer.material.color = GameManager.instance.tagModePurpleColor;
                            GameManager.instance.SetEmission(playerRenderer.material);
                            break;
                        default:
                            break;
                    }
                    currentColor = playerRenderer.material.color;
                    if (playerType == PlayerType.AI)
                    {
                        GameManager.instance.SetRandomAiInfo(this, 1500);
                    }
                    break;
                }
            default:
                break;
        }
        // The human gets a 2.5 s shield and its name from the menu input; an AI gets 0.3 s, keeps
        // the name it already has and initializes its controller.
        var shieldOffTime = 0f;
        switch (playerType)
        {
            case PlayerType.Player:
                name = MenuUIManager.instance.nameInputField.text;
                nickNameTextMesh.gameObject.SetActive(true);
                scoreTextMesh.gameObject.SetActive(true);
                nickNameTextMesh.text = name;
                shieldOffTime = 2.5f;
                break;
            case PlayerType.AI:
                nickNameTextMesh.gameObject.SetActive(true);
                scoreTextMesh.gameObject.SetActive(true);
                nickNameTextMesh.text = name;
                aiController.Initialize();
                shieldOffTime = 0.3f;
                // Until this fires the AI's score text stays at 1.
                Invoke(nameof(CheckAIScoreText), 1);
                break;
            default:
                break;
        }
        // Blending must be transparent before the blink starts so its zero-alpha frames hide the
        // spinner; ShieldOff restores opaque later.
        SetMaterialTransparent();
        StartCoroutine(ShieldAnimation(currentColor));
        Invoke(nameof(ShieldOff), shieldOffTime);
        InvokeRepeating(nameof(Magnet), 0.05f, 0.05f);
    }

    /// <summary>
    /// Per-frame tick called by UpdateManager. It spins the renderer about its local z axis at
    /// currentRotationSpeed degrees per second; the human adds to timeAlive for the end screen, and
    /// an AI advances its current state.
    /// </summary>
    public void UpdateMe()
    {
        playerRenderer.transform.Rotate(Vector3.forward * currentRotationSpeed * Time.deltaTime);
        if (playerType == PlayerType.Player)
        {
            timeAlive += Time.deltaTime;
        }
        else
        {
            if (aiController.currentState != null)
            {
                aiController.currentState.UpdateState();
            }
        }
    }

    /// <summary>
    /// Called from the joystick's FixedUpdate, where Time.deltaTime is the fixed step. The input is
    /// normalized, so a half-tilted stick pushes as hard as a full one, and a zero vector adds
    /// nothing.
    /// </summary>
    public void Move(Vector3 inputVector)
    {
        if (inputVector != Vector3.zero)
        {
            var movementVector = inputVector.normalized;
            rb.AddForce(movementVector * currentMovementSpeed * Time.deltaTime, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Derives all score-dependent values. Example at score 100: rotation speed rises by 40,
    /// movement speed falls by 1.1 but not below minMovementSpeed, and magnet radius grows by 0.15
    /// but not above maxMagnetRadius. maxScore keeps the highest score since spawn.
    /// </summary>
    public void CheckInfo()
    {
        if (maxScore < currentScore)
        {
            maxScore = currentScore;
        }

        currentRotationSpeed = startRotationSpeed + (currentScore * 0.4f);
        currentMovementSpeed = startMovementSpeed - (currentScore * 0.011f);
        currentMagnetRadius = startMagnetRadius + (currentScore * 0.0015f);

        if (currentMovementSpeed < minMovementSpeed)
        {
            currentMovementSpeed = minMovementSpeed;
        }
        if (currentMagnetRadius > maxMagnetRadius)
        {
            currentMagnetRadius = maxMagnetRadius;
        }
        // An AI's text reads 1 until CheckAIScoreText has run.
        if (playerType == PlayerType.AI)
        {
            if (checkedAIScoreText == true)
            {
                scoreTextMesh.text = currentScore.ToString();
            }
            else
            {
                scoreTextMesh.text = "1";
            }
        }
        else
        {
            scoreTextMesh.text = currentScore.ToString();
        }
    }

    /// <summary>
    /// With no otherPlayer the player dies at once and drops nothing. Otherwise the difference
    /// between lastScore and currentScore is treated as the points lost.
    /// </summary>
    public void TakingDamage(int lastScore, PlayerController otherPlayer = null)
    {
        if (otherPlayer == null)
        {
            OnDeath();
        }
        else
        {
            // At zero or below this is a kill: a human killer is notified and credited, 60% of
            // lastScore drops as XpFood, in Tag mode the victim will respawn in the killer's
            // color, and the death sequence starts.
            if (currentScore <= 0)
            {
                if (otherPlayer.playerType == PlayerType.Player)
                {
                    InGameUIManager.instance.ShowCustomNotification(InGameUIManager.NotificationType.KillNotification, name, TagModeColor.Red);
                    otherPlayer.totalKill += 1;
                }
                currentScore = 0;
                FallXpFoods(Mathf.RoundToInt(lastScore * 0.6f));

                switch (GameManager.instance.currentGameMode)
                {
                    case GameManager.GameMode.FFA:
                        break;
                    case GameManager.GameMode.Teams:
                        break;
                    case GameManager.GameMode.Tag:
                        temporaryTagModeColor = otherPlayer.currentTagModeColor;
                        break;
                    default:
                        break;
                }

                OnDeath();
            }
            else
            {
                // A hit the player survives: stats are recomputed for the lower score and 60% of
                // the lost points drop. Example: lastScore 200 and currentScore 150 give 50 lost
                // and 30 dropped.
                CheckInfo();
                lastScore -= currentScore;
                FallXpFoods(Mathf.RoundToInt(lastScore * 0.6f));
            }
        }
    }

    //------------------------------------------------//

    #endregion

}
