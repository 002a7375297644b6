using UnityEngine;

public struct ChallengeContextInfo
{
    public AddaChallengeType _type;
    public string _ChallengeName;
    public int _highScore;
    public int _playerId;
    public int _duration;
    public string _startTerrain;
    /// <summary>
    /// A struct, so copies share this array but not the other fields.
    /// </summary>
    public string[] _gameTerrains;
    // The adda the run is played in and the player's participant id there; null outside an adda.
    public AddaAPIModel.Details _details;
    public string _participantId;
    // The pokes the other players sent this player in the adda, shown during the run.
    public PokeConfigInfo[] _pokes;
}
