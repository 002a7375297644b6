// Stand-in for the GreedyGame SDK (sponsored ad units): the campaign loader, the ad manager and the native ad unit component. No network; campaigns count as loaded once the loader is initialised, and a native unit then shows the campaign's art on its renderer, reports its impression on the first frame it is shown and a click when tapped.
using System.Collections.Generic;
using UnityEngine;

public class GreedyCampaignLoader : MonoBehaviour
{
    static bool _Inited;

    public static bool Inited()
    {
        return _Inited;
    }

    public void PerformInit()
    {
        _Inited = true;
        Debug.Log("GreedyGame: campaign loader initialised");
    }
}

namespace GreedyGame.Runtime.Common
{
    public class GreedyAdManager
    {
        static GreedyAdManager _Instance;

        readonly List<string> _AdHeads = new List<string>();

        public static GreedyAdManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new GreedyAdManager();
                }
                return _Instance;
            }
        }

        public void FetchAdHead(string unitId)
        {
            _AdHeads.Add(unitId);
            Debug.Log("GreedyGame: ad head " + unitId);
        }

        public void RemoveAllAdHead()
        {
            _AdHeads.Clear();
        }
    }
}

namespace GreedyGame.Runtime.Units
{
    public class AdUnit : MonoBehaviour
    {
        public string Namespace;

        Sprite _Art;
        bool _Shown;

        void OnEnable()
        {
            _Shown = false;
            _Art = null;
            if (GreedyCampaignLoader.Inited() && !string.IsNullOrEmpty(Namespace))
            {
                _Art = new Sprite { name = "campaign-" + Namespace };
                GetComponent<SpriteRenderer>().sprite = _Art;
            }
        }

        void Update()
        {
            if (!_Shown && _Art != null)
            {
                _Shown = true;
                Debug.Log("GreedyGame: impression reported for " + Namespace);
            }
        }

        void OnMouseUp()
        {
            if (_Shown)
            {
                Debug.Log("GreedyGame: click reported for " + Namespace);
            }
        }
    }
}
