/*
 * Wraps one decoded gist dictionary for an adda and its current challenge, reading each field from
 * that dictionary on every property access instead of copying it. The constructor stores the given
 * server time with the client's UTC clock taken at construction. Participants wraps each entry of
 * the participants list and passes each one the current challenge IID, so that each score is tied
 * to that challenge. GetSortedParticipants orders those wrappers into a leaderboard.
 */
using System.Collections.Generic;
using System;

namespace AddaAPIModel {
    public class Gist
    {
        DateTime _ServerTimeAtSync;
        DateTime _ClientTimeAtSync;
        List<GistParticipant> _SortedParticipants;
        Dictionary<string, object> _addaGistObj;

        public Gist(Dictionary<string, object> addaGistObj, DateTime serverTimeAtSync) {
            _addaGistObj = addaGistObj;
            _ServerTimeAtSync = serverTimeAtSync;
            // Taken in the constructor, so it marks when this object was built, not when the
            // server stamped its time.
            _ClientTimeAtSync = System.DateTime.UtcNow;
        }

        public List<GistParticipant> Participants {
            get {
                // Builds new wrappers on every call, so callers never share a list. A missing key
                // throws, and a value that is not a List<object> becomes null and makes the
                // foreach throw.
                List<GistParticipant> _gistParticipants = new List<GistParticipant>();
                
                foreach( object o in _addaGistObj["participants_list"] as List<object> ){
                    Dictionary<string, object> d = o as Dictionary<string,object>;
                    _gistParticipants.Add(new GistParticipant(d, ChallengeIID));
                }
                
                return _gistParticipants;
            }
        }
        
        public List<GistParticipant> GetSortedParticipants() {
            // The first sorted list is cached and returned on later calls, so later changes to the
            // dictionary exposed through GistObject do not show up in it.
            if (_SortedParticipants == null) {
                _SortedParticipants = Participants;
                _SortedParticipants.Sort(
                    (GistParticipant x, GistParticipant y) => {
                        if (x.Score > y.Score) {
	                        return -1;
                        } else if (x.Score < y.Score)
	                        return 1;
                        else {
                            if (x.ScoredAtTS < y.ScoredAtTS)
                                return -1;
	                        else if (x.ScoredAtTS > y.ScoredAtTS)
	                            return 1;
	                        else
	                            return 0;
                        }
                    }
                );
            }
            return _SortedParticipants;
        }
        
        public string AddaID {
            get {
                return (string) _addaGistObj["adda_id"];
            }
        }
        
        public string AddaCode {
            get {
                return (string) _addaGistObj["adda_code"];
            }
        }
        
        public string AddaName {
            get {
                return (string) _addaGistObj["adda_name"];
            }
        }
        
        public AddaChallengeType ChallengeType {
            get {
                // Convert.ToInt64 accepts any boxed numeric type the decoder produced, such as a
                // double 3.0, before the cast to the enum.
                return (AddaChallengeType) System.Convert.ToInt64(_addaGistObj["current_challenge_type"]);
            }
        }

        public bool IsChallengeActive {
            get {
                return (bool) _addaGistObj["current_challenge_is_active"];
            }
        }
        
        public string LastChallengeIID {
            get {
                return (string) _addaGistObj["last_challenge_iid"];
            }
        }

        public string ChallengeIID {
            get {
                return (string) _addaGistObj["current_challenge_iid"];
            }
        }

        public System.DateTime StartTS {
            get {
                // The epoch value also goes through Convert.ToInt64, and AddaAPIUtils then turns
                // it into a DateTime.
                return AddaAPIUtils.DateTimeFromEpoch(System.Convert.ToInt64(_addaGistObj["current_challenge_start_ts"]));
            }
        }
        
        public System.DateTime EndTS {
            get {
                return  AddaAPIUtils.DateTimeFromEpoch(System.Convert.ToInt64(_addaGistObj["current_challenge_end_ts"]));
            }
        }
        
        public long SequenceNumber {
            get {
                return System.Convert.ToInt64(_addaGistObj["current_challenge_sequence_number"]);
            }
        }
        
        public System.DateTime ServerTimeAtSynch {
            get {
                return _ServerTimeAtSync;
            }
        }

        public System.DateTime ClientTimeAtSynch {
            get {
                return _ClientTimeAtSync;
            }
        }
        
        public Dictionary<string, object> GistObject{
            get {
                return _addaGistObj;
            }
        }
    }
}
