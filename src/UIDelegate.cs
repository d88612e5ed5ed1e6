using System;

public class UIDelegate {

	// GameManager makes a new UIDelegate for each level, so listeners subscribe to the class.
	public static event Action OnLevelComplete;

	public void RaiseOnLevelComplete(){
		if (OnLevelComplete != null) {
			OnLevelComplete();
		}
	}
}
