/*
 * Turns drags on an on-screen stick into a movement vector for the human player. OnDrag maps the
 * pointer into the background rectangle, scales it, limits it to length 1 and moves the knob to
 * match; FixedUpdate forwards the vector to the player's Move while isClicked is set; OnEndDrag
 * resets everything through OnDeath. Nothing in this class sets isClicked to true or makes the
 * images visible.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerEnterHandler
{
    PlayerController playerScript;

    public Color bgVisible, joystickVisible, invisible;
    public Vector3 inputVector;
    public Image joystickBGImage;
    public Image joystickImage;
    public bool isClicked;

    // Start is called before the first frame update
    void Start()
    {
        joystickBGImage.color = invisible;
        joystickImage.color = invisible;

        joystickBGImage.raycastTarget = false;
        joystickImage.raycastTarget = false;
    }

    /// <summary>
    /// The player is looked up from GameManager until one exists; the frame that finds it only
    /// caches it.
    /// </summary>
    void FixedUpdate()
    {
        if (playerScript == null)
        {
            playerScript = GameManager.instance.playerInGame;
        }
        else
        {
            if (isClicked == true)
            {
                playerScript.Move(inputVector);
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(joystickBGImage.rectTransform,
                                                                    eventData.position,
                                                                    eventData.pressEventCamera,
                                                                    out Vector2 position))
        {
            position.x = (position.x / joystickBGImage.rectTransform.sizeDelta.x);
            position.y = (position.y / joystickBGImage.rectTransform.sizeDelta.y);
            // Example on a background 100 wide: a local x of 30 gives 0.3 × 1.75 = 0.525, while 60
            // gives 1.05 before the length is limited to 1.
            inputVector = new Vector3(position.x * 1.75f, 0 , position.y * 1.75f);
            if (inputVector.magnitude > 1)
            {
                inputVector = inputVector.normalized;
            }
            joystickImage.rectTransform.anchoredPosition = new Vector3(inputVector.x * (joystickBGImage.rectTransform.sizeDelta.x / 2),
                                                                       inputVector.z * (joystickBGImage.rectTransform.sizeDelta.y / 2));
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        OnDeath();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Makes this object the drag target, so a touch that slides onto the stick is routed to
        // OnDrag here.
        eventData.pointerDrag = this.gameObject;
        eventData.dragging = true;
    }

    /// <summary>
    /// Clears the vector, centers the knob, resets the UI manager's joystick state, sends a zero
    /// vector to Move and hides the stick; it expects FixedUpdate to have cached the player first.
    /// </summary>
    public void OnDeath()
    {
        inputVector = Vector3.zero;
        joystickImage.rectTransform.anchoredPosition = Vector3.zero;
        InGameUIManager.instance.isClickedMoveJoystick = false;
        InGameUIManager.instance.moveJoystickLastPos = null;
        playerScript.Move(Vector2.zero);

        joystickBGImage.color = invisible;
        joystickImage.color = invisible;

        joystickBGImage.raycastTarget = false;
        joystickImage.raycastTarget = false;
        isClicked = false;
    }

}
