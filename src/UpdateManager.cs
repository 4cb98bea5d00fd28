/*
 * Runs each player's frame update from one place: Initialize copies GameManager's player list into
 * an array, after which Update calls UpdateMe on each player active in the hierarchy. Nothing runs
 * before Initialize.
 */
#pragma warning disable 0649
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
    public static UpdateManager instance;

    bool isInit;

    PlayerController[] playerList;

    /// <summary>
    /// The first constructed instance becomes the shared one; later instances leave it unchanged.
    /// </summary>
    public UpdateManager()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void Initialize()
    {
        playerList = new PlayerController[GameManager.instance.playerList.Count];
        for (int i = 0; i < playerList.Length; i++)
        {
            playerList[i] = GameManager.instance.playerList[i];
        }
        isInit = true;
    }

    private void Update()
    {
        if (isInit == true)
        {
            for (int i = 0; i < playerList.Length; i++)
            {
                if (playerList[i].gameObject.activeInHierarchy)
                {
                    playerList[i].UpdateMe();
                }
            }
        }
    }

}
