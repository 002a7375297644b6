/*
 * Plain data: a poke type with its icon sprite, and a poke animation's from id, to id and type.
 */
using UnityEngine;

namespace AddaInfoScreenStructs{
	[System.Serializable]
	public struct AddaInfoScreenPokeTypeConfig
	{
		public PokeType _PokeType;
		public Sprite _PokeIcon;
	}

	public struct PokeAnimationConfig
	{
		public string _fromId;
		public string _toId;
		public PokeType _type;
	}
}
