/*
 * Tints each listed control icon every frame. It reads the availableControls bitmask from the
 * PlayerController on the object tagged "Player". An icon gets availableColor when its control
 * flag is set in that mask, and unavailableColor otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAvailableControls : MonoBehaviour
{
    [SerializeField]
    private List<UIControl> UIControls;

    [SerializeField]
    private Color availableColor;
    [SerializeField]
    private Color unavailableColor;
    

    private PlayerController playerController;

    // Start is called before the first frame update
    void Start()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        // Without a Player-tagged object, playerController stays null and Update changes nothing.
        if (player != null)
        {
            playerController = player.GetComponent<PlayerController>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (playerController != null)
        {
            PlayerController.Controls availableControls = playerController.availableControls;

            foreach (UIControl uiControl in UIControls)
            {
                // This is a bitwise test. Available flags 0b0101 and an icon flag of 0b0100 give
                // 0b0100, which is nonzero, so that icon counts as available.
                if ((availableControls & uiControl.controle) != 0)
                {
                    uiControl.gameObject.GetComponent<Image>().color = availableColor;
                }
                else
                {
                    uiControl.gameObject.GetComponent<Image>().color = unavailableColor;
                }
            }
        }
    }
}
