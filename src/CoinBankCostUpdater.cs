/*
 * An empty component: Start and Update do nothing, so attaching it has no effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinBankCostUpdater : MonoBehaviour
{
    private void Start()
    {
    }

    void Update()
    {
        
    }
}
