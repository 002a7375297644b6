/*
 * Triggers a milestone boost on the Player object's BoostController when a Player-tagged collider
 * leaves this trigger.
 */
using UnityEngine; 

public class BoostTriggerForMilestone : MonoBehaviour {

    GameObject _Player; 
	void Start () 
    {
        _Player = GameObject.FindGameObjectWithTag("Player");
    }
	
    void OnTriggerExit2D(Collider2D _coll)
    {
        if (_coll.tag == "Player" &&  _Player != null)
        {
            _Player.GetComponent<BoostController>().TriggerBoost(BoostType.Milestone);

            
        }
    }
}
