using UnityEngine;

public interface ChallengeTypeEvaluator
{
    /// <summary>
    /// The context is taken by value, so later changes to the caller's copy are not seen.
    /// </summary>
    void Initialize(ChallengeContextInfo context);
    void Evaluate();
    void UpdateHUD();
}
