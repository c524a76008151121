/*
 * Energy given back on a win: the levels from 5 on cost energy to play, and three stars there
 * return it.
 */
public class EnergyRewarder
{
	private int _levelNum;

	public EnergyRewarder(int levelNum)
	{
		_levelNum = levelNum;
	}

	public int getRewardEnergy(int stars)
	{
		if (_levelNum >= 5 && stars >= 3)
			return 1;
		return 0;
	}
}
