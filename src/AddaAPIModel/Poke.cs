/*
 * Read-only wrapper over one poke dictionary, giving its sender, receiver, poke type and the time
 * it was given.
 */
using System.Collections.Generic;

namespace AddaAPIModel {
    public class Poke
    {
        Dictionary<string, object> _pokeObj;
        
        public Poke ( Dictionary<string, object> pokeObj ) {
            _pokeObj = pokeObj;
        }
        
        public Dictionary<string, object> Dict {
            get {
                return _pokeObj;
            }
        }

        public string FromParticipantID {
            get {
                return (string) _pokeObj["from_participant_id"];
            }
        }

        public string ToParticipantID {
            get {
                return (string) _pokeObj["to_participant_id"];
            }
        }
        

        public PokeType Type {
            get {
                long pt = System.Convert.ToInt64(_pokeObj["type"]);
                // GetValues returns the enum values in order, so the last entry is the largest.
                // Any stored type above it, say 7 when the largest is 3, is replaced by 0.
                int[] pokeTypeValues = System.Enum.GetValues( typeof( PokeType ) ) as int[];
                int maxPokeTypeValue = pokeTypeValues[pokeTypeValues.Length - 1];
                if ((int) pt > maxPokeTypeValue) {
                    pt = 0;
                }
                return (PokeType) pt;
            }
        }

        public System.DateTime GivenAtTS {
            get {
                return AddaAPIUtils.DateTimeFromEpoch(System.Convert.ToInt64(_pokeObj["given_at_ts"]));
            }
        }
    } // class
} // namespace
