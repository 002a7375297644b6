/*
 * Poke effect contract taking a config and handler, run through Execute with an optional
 * completion callback.
 */
using UnityEngine;

public interface AddaPoke
{
    void Initialize(PokeConfigInfo config, AddaPokeHandler pokeHandler);
    void Execute(System.Action onComplete = null);
    PokeType GetTauntType();
}
