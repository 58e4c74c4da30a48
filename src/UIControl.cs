/*
 * Marks a UI icon with the player control flag it represents.
 */
using UnityEngine;

public class UIControl : MonoBehaviour
{
    public PlayerController.Controls controle;
}
