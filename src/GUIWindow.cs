using UnityEngine;

/// <summary>
/// Base behaviour of the dialogs (messages, timers, the game-over screens, options ...), so that a
/// caller can keep any of them in one field and close it by destroying it.
/// </summary>
public class GUIWindow : MonoBehaviour
{
}
