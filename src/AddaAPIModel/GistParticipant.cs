/*
 * Read-only view over one participant entry of a gist, tied to the challenge IID that the gist
 * passes in.
 */
using System.Collections.Generic;

namespace AddaAPIModel {
    public class GistParticipant
    {
        Dictionary<string, object> _gistParticipantObj;
        string _challengeIID;

        public GistParticipant (Dictionary<string, object> gistParticipantObj, string challengeIID) {
            _gistParticipantObj = gistParticipantObj;
            _challengeIID = challengeIID;
        }

        public string ParticipantID {
            get {
                return (string) _gistParticipantObj["id"];
            }
        }

        public string GivenName {
            get {
                return (string) _gistParticipantObj["given_name"];
            }
        }

        public string JpgUrl {
            get {
                return (string) _gistParticipantObj["jpg_url"];
            }
        }

        public string LastChallengeIIDPlayed {
            get {
                return (string) _gistParticipantObj["last_challenge_iid_played"];
            }
        }

        public long Score {
            get {
                // A stored score counts only if this participant last played the current
                // challenge. Otherwise it reads as 0 and the score key is not read at all, so a
                // score from an earlier challenge sorts below any positive current score.
                return (LastChallengeIIDPlayed == _challengeIID) ? System.Convert.ToInt64(_gistParticipantObj["score"]) : 0;
            }
        }

        public System.DateTime ScoredAtTS {
            get {
                return AddaAPIUtils.DateTimeFromEpoch(ScoredAtTSEpoch);
            }
        }

        public long ScoredAtTSEpoch {
            get {
                // Raw epoch value. ScoredAtTS converts it, and the gist's tie-break compares those
                // converted times.
                return System.Convert.ToInt64(_gistParticipantObj["scored_at_ts"]);
            }
        }
    }
}
