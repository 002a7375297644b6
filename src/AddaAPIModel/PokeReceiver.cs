/*
 * Holds one participant's incoming pokes. The constructor wraps each entry of the pokes list in a
 * Poke, and ClearRedundantPokes prunes that wrapped list against the participant list in the
 * supplied Details. To change stored data, callers get a modified copy of the receiver dictionary,
 * with its pokes list either emptied or extended by one poke. GetNewPoke builds that poke, and
 * GetStubObject gives the minimal dictionary the constructor can read.
 */
using System.Collections.Generic;
using BestHTTP.JSON;

namespace AddaAPIModel {
    public class PokeReceiver
    {
        string _extVersion;
        Dictionary<string, object> _pokeReceiverObj;
        List<Poke> _pokes;
        Details _myDetails;
        
        public PokeReceiver ( Dictionary<string, object> pokeReceiverObj, string extVersion, Details myDetails ) {
            _pokeReceiverObj = pokeReceiverObj;
            _extVersion = extVersion;
            _myDetails = myDetails;
            _pokes = new List<Poke>();
            // The pokes key must exist and hold a List<object>; otherwise the loop throws.
            foreach( object o in _pokeReceiverObj["pokes"] as List<object> ) {
            	Dictionary<string, object> d = o as Dictionary<string,object>;
            	_pokes.Add(new Poke(d));
            }
        }
        
        public void ClearRedundantPokes () {
            int ind = 0;
            // The index moves forward only when a poke is kept, because RemoveAt shifts the next
            // poke into the current slot. Only the wrapped list shrinks; the receiver dictionary
            // still holds every poke.
            while (ind < _pokes.Count) {
                int senderMasterIndex = _myDetails.Participants.FindIndex( p => {
                    if (p.ParticipantID == _pokes[ind].FromParticipantID){
                        return true;
                    } else {
                        return false;
                    }
                });
                
                if (senderMasterIndex < 0) {
                    _pokes.RemoveAt(ind);
                } else {
                    ind++;
                }
            }
        }

        public Dictionary<string, object> DictWithClearedPokes() {
            // Encoding and then decoding through JSON yields an independent copy, so emptying its
            // pokes leaves the original dictionary and the Pokes list as they were.
            Dictionary<string, object> cleared = Json.Decode(Json.Encode(_pokeReceiverObj)) as Dictionary<string, object>;
            cleared["pokes"] = new List<object>();
            return cleared;
        }
        
        public Dictionary<string, object> GetNewPoke(PokeType pt, string fromParticipantID) {
            // Uses the same keys that Poke reads. The type is stored as a long, and the timestamp
            // is estimated from the sync times held in Details.
            return new Dictionary<string, object>() {
                { "from_participant_id", fromParticipantID },
                { "to_participant_id", ReceiverID },
                { "type", (long) pt },
                { "given_at_ts", AddaAPIUtils.ProbableServerEpoch(_myDetails._ServerTimeAtSync, _myDetails._ClientTimeAtSync) }
            };
        }

        public Dictionary<string, object> DictWithNewPoke(Dictionary<string, object> newPoke) {
            // Same JSON round-trip copy, so appending newPoke changes only the returned
            // dictionary.
            Dictionary<string, object> copy = Json.Decode(Json.Encode(_pokeReceiverObj)) as Dictionary<string, object>;
            ( copy["pokes"] as List<object> ).Add(newPoke);
            return copy;
        }
        
        public string ExtVersion {
            get {
                return _extVersion;
            }
        }

        public string ReceiverID {
            get {
                return (string) _pokeReceiverObj["id"];
            }
        }
        
        public List<Poke> Pokes {
            get {
                return _pokes;
            }
        }

        static public Dictionary<string, object> GetStubObject(string pId) {
            Dictionary<string, object> pr = new Dictionary<string, object> {
                { "id", pId },
                { "pokes", new List<object>() }
            };
            return pr;
        }
    } // class
} // namespace
