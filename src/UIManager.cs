/*
 * Switches the menu panels and runs the level in play. A level button instantiates and activates a
 * copy of that level's prefab, then has GameManager set it up and start the game music. The
 * level-complete event, received through the static UIDelegate event, shows its panel and may
 * unlock one more level.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {

	public GameObject[] levels;
	public GameObject GameplayType;
	public GameObject LevelSelection;
	public GameObject LevelComplete;

	void Start () {
		UIDelegate.OnLevelComplete += levelComplete;
		Camera.main.SendMessage ("mainMenuBackgroundMusicPlay");
	}

	void OnDestroy () {
		UIDelegate.OnLevelComplete -= levelComplete;
	}

	// A level button: a level opens only once it is unlocked.
	public void playLevel(int n){
		// Levels count from 1, so level n opens while n is at most the unlocked count.
		if (n <= Camera.main.GetComponent<SoundManager>().getUnlockedLevels()) {
			GameManager.instance.currentLevel = n;
			replayLevel();
		}
	}

	public void replayLevel(){
		showPanel(null);
		GameObject level = Instantiate(levels[GameManager.instance.currentLevel - 1]) as GameObject;
		level.SetActive(true);
		GameManager.instance.InitializePaperBoard();
		Camera.main.SendMessage ("backGroundMusicPlay");
	}

	public void showLevelSelectionScene(){
		showPanel(LevelSelection);
	}

	public void GameplayTypePanelFnFromMania(){
		showPanel(GameplayType);
	}

	void levelComplete(){
		showPanel(LevelComplete);
		SoundManager sound = Camera.main.GetComponent<SoundManager>();
		// Only finishing the highest unlocked level unlocks another one; replaying an earlier
		// level leaves the count as it is.
		if (GameManager.instance.currentLevel == sound.getUnlockedLevels()) {
			sound.increaseUnlockedLevels();
		}
	}

	void showPanel(GameObject panel){
		GameplayType.SetActive(panel == GameplayType);
		LevelSelection.SetActive(panel == LevelSelection);
		LevelComplete.SetActive(panel == LevelComplete);
	}
}
