/// <summary>
/// Experience for a level is 500·level·(level−1), so level 1 needs 0 and level 3 needs 3000.
/// </summary>
public class Experience {
	public static int GetExperienceForLevel(int level){
		return 500 * level * level - 500 * level;
	}
	
	public static void ShowExperienceForEachLevel(){
		for (int i = 1; i <= 100; i++){
			UnityEngine.Debug.LogWarning(i + " " + GetExperienceForLevel(i));
		}
	}
}
