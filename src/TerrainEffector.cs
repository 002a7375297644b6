/*
 * When a Player-tagged collider leaves this trigger, tells the player's controller to switch to
 * its in-air state.
 */
using UnityEngine;

public class TerrainEffector : MonoBehaviour
{
    private GameObject _Player;

    private void Start()
    {
        // Cached once at Start as the first Player-tagged object found.
        _Player = GameObject.FindGameObjectWithTag("Player");
    }

    private void OnTriggerExit2D(Collider2D _coll)
    {
        if (_coll.tag == "Player")
        {
            _Player.GetComponent<PlayerController>().TransitionToInAirDueToEffector();
        }
    }
}
