using UnityEngine;

/// <summary>
/// The fireworks effect object of the tutorial screen; TutorialModeManager finds it at start.
/// </summary>
public class FireWorks : MonoBehaviour
{
}
