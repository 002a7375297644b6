/// <summary>
/// Poke tutorial stages in declared order, from NotShown (0) to Complete (5).
/// </summary>
public enum PokeTutorialStates {
	NotShown,
	Started,
	PlayerGivenPoke,
	PlayerSentPoke,
	ShownCompletionCard,
	Complete
}
