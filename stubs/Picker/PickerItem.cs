// Stand-in for the Picker carousel package's item marker (an outside UI asset): marks a carousel entry; the game reads nothing from it.
using UnityEngine;

namespace Picker
{
    public class PickerItem : MonoBehaviour
    {
    }
}
