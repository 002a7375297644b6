// One row of ScoreManager's boost table: the score a boost of this type adds.
[System.Serializable]
public class BoostScore
{
	public BoostType _type;
	public int _score;
}
