/// <summary>
/// 關卡資訊設計，只儲存每個關卡的資訊
/// </summary>
public class MissionData{
	int eliteCount;
	bool bossMission;
	
    int missionLevel = 1;
	int enemyCode = 1;
	int enemyCount = 1;

	public MissionData(int missionLevel) {

		this.missionLevel = missionLevel;

        //是否為boss關卡
        bossMission = GameSettings.IS_BOSS_MISSION (missionLevel);

		//非boss關卡，每半個boss週期有隻精英怪
		if (!bossMission && missionLevel % (GameSettings.BOSS_MISSION_COUNT / 2) == 0) {
			// Only non-boss levels get an elite, at most one, when the level is a multiple of half
			// the boss cycle. With BOSS_MISSION_COUNT 10, levels 5, 10, 15 and so on qualify
			// unless IS_BOSS_MISSION marks them as boss levels. A cycle below 2 makes the divisor
			// zero, and the modulo throws.
			eliteCount = 1;
		}
       

		//Boss關為一隻怪
		if (bossMission) {
			enemyCount = 1; 
		} else {
			enemyCount = GameSettings.ENEMY_COUNT_PER_MISSION;
		}

        //敵人種類隨著每個boss週期轉換，到最後一直循環下去
        enemyCode = (missionLevel - 1) / GameSettings.BOSS_MISSION_COUNT + 1;
        // With BOSS_MISSION_COUNT 10, levels 1–10 give code 1 and levels 11–20 give code 2. Level
        // 95 gives 10, which the loop wraps to 1, so positive levels always land in 1–9.
        while (enemyCode > 9) {
            enemyCode -= 9;
        }
		// This only changes results below 1, which only zero or negative levels can produce.
		enemyCode = UnityEngine.Mathf.Clamp (enemyCode, 1, 9);

    }

    public int EliteCount
    {
        get
        {
            return eliteCount;
        }
    }

    public bool BossMission
    {
        get
        {
            return bossMission;
        }
    }

    public int MissionLevel
    {
        get
        {
            return missionLevel;
        }
    }

    public int EnemyCode
    {
        get
        {
            return enemyCode;
        }
    }

    public int EnemyCount
    {
        get
        {
            return enemyCount;
        }
    }

	public float EnemySpeed{
		get{
			return GameSettings.ENEMY_BASE_SPEED;
		}
	}

	public double GetEnemyLife(bool isElite)
	{
		return GameSettings.GET_ENEMY_LIFE (isElite, bossMission);
	}
}
