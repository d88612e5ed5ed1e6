/*
 * Runs a connect-the-numbers drawing level: the player presses on the collider tagged
 * "Number"+curNum and drags to "Number"+nextNum, and the path is drawn with a LineRenderer. Update
 * first routes mouse-down taps by collider tag (start stroke, instructions, mode, back, replay,
 * help), then on every frame while pressed it extends the stroke and cancels it on self-crossing,
 * leaving the 2D collider area, hitting an obstacle, or moving against an arrow. Reaching the next
 * number commits the stroke into prevPointsList and advances the counters, until a PlayerPrefs
 * value keyed by curLevel ends the level. InitializePaperBoard must run once the tagged "Scene"
 * object exists, because it sets curLevel and delegate_, which the completion path needs. Sounds
 * are triggered by SendMessage to the main camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

public class GameManager : MonoBehaviour
{
	public enum GameMode{
		CLASSIC, MANIA
	}
	/// <summary>
	/// Static, so the mode survives across levels and instances; Mode_Button toggles it, and
	/// TellThisGameIsMania and replayGame2 force MANIA.
	/// </summary>
	public static GameMode GAME_MODE;
	/// <summary>
	/// A segment between two stroke points; only x and y are used when segments are compared.
	/// </summary>
	private struct myLine
	{
		public Vector3 StartPoint;
		public Vector3 EndPoint;
	}
	public GameObject lineRender;
	public GameObject SparkSpriteAnimator;
	public int currentLevel;
	public int StarsCount=1;
	public GameObject InsructionSprite;
	public GameObject ManiaInsructionSprite;
	public tk2dSprite FadeInFadeOutImage;
	public GameObject replayBtn;
	public GameObject backBtn;
	public GameObject levelNum,levelNum2;
	/// <summary>
	/// Key for the level's PlayerPrefs entry, taken from the Scene object's name up to the first
	/// '('.
	/// </summary>
	private string curLevel;
	/// <summary>
	/// curNum is the number a stroke must start on and nextNum the one it must reach; both advance
	/// together, so nextNum stays curNum + 1.
	/// </summary>
	private int curNum = 1;
	private int nextNum = 2;
	private bool isMousePressed;
	/// <summary>
	/// Points of strokes already committed to reached numbers; the LineRenderer draws these first,
	/// then pointsList, the stroke in progress.
	/// </summary>
	private List<Vector3> prevPointsList;
	private List<Vector3> pointsList;
	private LineRenderer line;
	private UIDelegate delegate_;
	/// <summary>
	/// Counts releases mid-stroke and cancelled strokes; calculateStars turns it into a rating.
	/// </summary>
	private int totalMistakes;
	private GameObject spriteAnimator;
	private bool isFadding;
	public static GameManager instance=null;


	// Use this for initialization
	void Start ()
	{	
		instance=this;
		loadAD();
		storePlayerPrefValues();
		prevPointsList = new List<Vector3> ();
		pointsList=new List<Vector3>();
		line = lineRender.GetComponent<LineRenderer> ();
	}
	void loadAD(){
    }
	public void TellThisGameIsMania(){
		GAME_MODE=GameMode.MANIA;
	}

	void HideSomeButtonsDuringInstructions(){
		levelNum.SetActive(false);
		levelNum2.SetActive(false);
		replayBtn.SetActive(false);
		backBtn.SetActive(false);
	}

	/// <summary>
	/// Level number labels return only in CLASSIC mode.
	/// </summary>
	void ShowSomeButtonsDuringInstructions(){
		if(GAME_MODE==GameMode.CLASSIC){
			levelNum.SetActive(true);
			levelNum2.SetActive(true);	
		}
		replayBtn.SetActive(true);
		backBtn.SetActive(true);
	}
	// Update is called once per frame
	void Update ()
	{   
		// Taps are dispatched by the tag of the first 3D collider hit; most taps only act while a
		// "Scene"-tagged level object is active.
		if (Input.GetMouseButtonDown (0)) {
			RaycastHit hit;
			Ray ray1 = Camera.main.ScreenPointToRay (Input.mousePosition);
			if (Physics.Raycast (ray1, out hit)) {
				if (hit.collider != null) {
					// Taps on the mania instruction are ignored here so they reach none of the
					// branches below.
					if(hit.collider.transform.tag.Equals("ManiaInstruction") && (GameObject.FindWithTag ("Scene")) != null){
						return;
					}
					if(hit.collider.transform.tag.Equals ("Instructions") && (GameObject.FindWithTag ("Scene")) != null){
						InsructionSprite.SetActive(false);
						ShowSomeButtonsDuringInstructions();
					}else if(hit.collider.transform.tag.Equals ("Number"+curNum)) {
						isMousePressed = true;
						Camera.main.SendMessage ("onNumberTouchedPlay");			
					}else if(hit.collider.transform.tag.Equals ("Mode_Button") && (GameObject.FindWithTag ("Scene")) != null){
						// Flips the mode, updates the mode label, and rebuilds the level so it
						// restarts under the new mode.
						GAME_MODE = (GAME_MODE==GameMode.CLASSIC) ? GameMode.MANIA : GameMode.CLASSIC;
						string sprite = (GAME_MODE == GameMode.CLASSIC) ? "Classic" : "Mania";
						GameObject.Find ("BG").transform.Find("ModeText").gameObject.GetComponent<tk2dSprite>().SetSprite(sprite);	
						replayGame();
					}else if(hit.collider.transform.tag.Equals ("Back_Button") && (GameObject.FindWithTag ("Scene")) != null){
						removeCurrentLevel();
						Camera.main.SendMessage ("mainMenuBackgroundMusicPlay");
						UIManager uiManager=GameObject.Find ("UIManager").GetComponent<UIManager>();
                        if (GAME_MODE == GameMode.MANIA)
                        {
                            uiManager.GameplayTypePanelFnFromMania();
                            GetComponent<Camera>().depth = 0;
                        }
                        else {
                            uiManager.showLevelSelectionScene();
                        }
					}else if(hit.collider.transform.tag.Equals ("Replay_Button") && (GameObject.FindWithTag ("Scene")) != null){
						replayGame();
					}else if(hit.collider.transform.tag.Equals ("Help_Button") && (GameObject.FindWithTag ("Scene")) != null){
						InsructionSprite.SetActive(true);
						HideSomeButtonsDuringInstructions();
					}
				}
			}
		}
		// Letting go mid-stroke counts as a mistake; the unfinished stroke is dropped and the
		// renderer shrinks back to the committed points.
		if (Input.GetMouseButtonUp (0)) {
			if(isMousePressed){
				totalMistakes++;
				Camera.main.SendMessage ("onTouchEndPlay");
			}
			isMousePressed=false;
			pointsList.RemoveRange (0, pointsList.Count);
			line.SetVertexCount (prevPointsList.Count + pointsList.Count);
		}
		if (isMousePressed) {
			Vector3 pointerPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			pointerPos.z = -1;
			// Skips a frame's position already in the current stroke, so a still pointer adds no
			// zero-length segment.
			if(!(pointsList.Contains(pointerPos))){
				pointsList.Add(pointerPos);
				line.SetVertexCount (prevPointsList.Count + pointsList.Count);
				// Index prev + current - 1 is the newest vertex, appended after all committed
				// points.
				line.SetPosition(prevPointsList.Count + pointsList.Count - 1,pointsList[pointsList.Count -1]);
				// Either test may cancel the stroke, which clears isMousePressed; the following
				// check stops the frame there.
				checkForLineCollision(prevPointsList);
				checkForLineCollision(pointsList);
				if(!isMousePressed)
					return;
			}
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			// A zero-direction 2D raycast tests whether the pointer lies on a 2D collider; leaving
			// all of them cancels the stroke.
			RaycastHit2D hit = Physics2D.Raycast (worldPosition, Vector2.zero);
			if (hit.collider == null) {
				performTouchCancelActions ();
				return;
			}
			RaycastHit hit2;
			Ray ray1 = Camera.main.ScreenPointToRay (Input.mousePosition);
			if (Physics.Raycast (ray1, out hit2)) {
				if (hit2.collider != null) {
					// The number's first child is switched on, the stroke is committed, and
					// pressing ends so the next leg needs a fresh press.
					if(hit2.collider.transform.tag.Equals ("Number"+nextNum)) {
						 hit2.collider.transform.GetChild(0).gameObject.SetActive(true);
						 prevPointsList.AddRange(pointsList);
						 pointsList.RemoveRange (0, pointsList.Count);
						 isMousePressed = false;
						 curNum++;nextNum++;
						Camera.main.SendMessage ("onNumberTouchedPlay");
						 // Completes when nextNum exceeds half the stored value, with integer
						 // division: a stored 12 or 13 gives 6, so the level ends once number 6 is
						 // reached and nextNum becomes 7.
						 if(nextNum>(PlayerPrefs.GetInt(curLevel)/2)){	
							calculateStars();
							removeCurrentLevel();
							delegate_.RaiseOnLevelComplete();
						}else if(GAME_MODE==GameMode.MANIA){
							((GameObject.FindWithTag("Scene")).transform.Find(""+nextNum).gameObject).SetActive(true);
						}
					}
					else if(hit2.collider.transform.tag.Equals ("Obstacle")) {
						performTouchCancelActions ();
					}
					else if(hit2.collider.transform.tag.Equals ("Arrow")) {
						checkForArrowDirection(hit2.collider.transform.gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Resets the counters and both point lists for a new level; curLevel comes from the Scene
	/// name, so "Level3(Clone)" gives "Level3".
	/// </summary>
	public void InitializePaperBoard(){
		curNum = 1;nextNum = 2;totalMistakes=0;
		prevPointsList = new List<Vector3>();pointsList = new List<Vector3>();
		line = lineRender.GetComponent<LineRenderer>();
		delegate_=new UIDelegate();
		// Both lists are new and empty, so this clears every vertex and the loop does nothing.
		line.SetVertexCount(pointsList.Count);
		for(int i=0; i <pointsList.Count; i++)
		line.SetPosition(i, pointsList[i]);
		line.SetColors(Color.red, Color.red);
		line.SetWidth(.1f,.1f);
		curLevel = (GameObject.FindWithTag("Scene")).name.Split(new char[]{'('})[0];
		// In MANIA, numbers from 3 upward start hidden and each one is revealed when it becomes
		// nextNum; the instruction sprite shows for five seconds.
		if (GAME_MODE == GameMode.MANIA){
			hideNumbers();
			ManiaInsructionSprite.SetActive (true);
			StartCoroutine (removeManisInstruction());
		}
	}

	/// <summary>
	/// Deactivating before the end-of-frame Destroy keeps FindWithTag("Scene") from finding this
	/// object again in the same frame.
	/// </summary>
	public  void removeCurrentLevel(){
		GameObject scene = GameObject.FindGameObjectWithTag("Scene");
		scene.SetActive(false);
		Destroy(scene);
	}

	/// <summary>
	/// Hides children named "3" through the stored value, leaving 1 and 2 visible as the first leg.
	/// </summary>
	void hideNumbers(){
		for (int i = 3; i <= PlayerPrefs.GetInt(curLevel); i++) {
			((GameObject.FindWithTag("Scene")).transform.Find(""+i).gameObject).SetActive(false); 
		}
	}

	public void replayGame(){
		removeCurrentLevel();
		GameObject.Find("UIManager").GetComponent<UIManager>().replayLevel();
	}
	/// <summary>
	/// Forces MANIA and asks the UIManager to replay without removing the current Scene object.
	/// </summary>
	public void replayGame2(){
		GAME_MODE=GameMode.MANIA;
		GameObject.Find("UIManager").GetComponent<UIManager>().replayLevel();
	}

	/// <summary>
	/// Movement direction is the last two stroke points; fewer than two gives no direction. The z
	/// rotation is truncated to int: 0 cancels on moving right, 90 on moving up, 180 on moving
	/// left, 270 on moving down, and any other angle never cancels.
	/// </summary>
	void checkForArrowDirection(GameObject arrow){
				if (pointsList.Count < 2)
						return;
				Vector3 currVector = pointsList [pointsList.Count - 1];
				Vector3 prevVector = pointsList [pointsList.Count - 2];
				if ((int)(arrow.transform.rotation.eulerAngles.z) == 0) {
						if (currVector.x - prevVector.x > 0) {
								performTouchCancelActions ();
						}
				} else if ((int)(arrow.transform.rotation.eulerAngles.z) == 270) {
						if (currVector.y - prevVector.y < 0) {
								performTouchCancelActions ();
						}
				} else if ((int)(arrow.transform.rotation.eulerAngles.z) == 180) {
						if (currVector.x - prevVector.x < 0) {
								performTouchCancelActions ();
						}
				} else if ((int)(arrow.transform.rotation.eulerAngles.z) == 90) {
						if (currVector.y - prevVector.y > 0) {
								performTouchCancelActions ();
						}
				}
		}

		/// <summary>
		/// Only the newest segment of the current stroke is tested against segments of pointsArr.
		/// Segments that touch it, and the newest segment itself, share an endpoint and never count.
		/// </summary>
		void checkForLineCollision(List<Vector3> pointsArr){
				if (pointsList.Count < 2 || pointsArr.Count <= 0)
						return;
				// One point gives zero segments, so the loop below does nothing.
				int size = pointsArr.Count-1;
				myLine[] myLineArr=new myLine[size];
				if (size > 0) {
						for (int i = 0; i < size; i++) {
								myLineArr [i].StartPoint = pointsArr [i];
								myLineArr [i].EndPoint = pointsArr [i + 1];
						}
				}
				for (int i = 0; i < size; i++) {
						myLine	line2;
						// The newest segment is the same on every pass; only myLineArr[i] changes.
						line2.StartPoint=pointsList[pointsList.Count-2];
						line2.EndPoint=pointsList[pointsList.Count-1];
						if (checkIntersectLine (myLineArr [i], line2)) {
								performTouchCancelActions ();
								return;
						}
				}
		}

	/// <summary>
	/// Drops the current stroke but keeps committed points, counts a mistake, and spawns the spark
	/// prefab at the pointer with z -1. The player must press curNum again to retry.
	/// </summary>
	void performTouchCancelActions(){
		isMousePressed=false;
		pointsList.RemoveRange(0,pointsList.Count);
		line.SetVertexCount(prevPointsList.Count);
		totalMistakes++;
		Vector3 pos =Camera.main.ScreenToWorldPoint (Input.mousePosition);
		pos.z=-1;
		spriteAnimator=Instantiate(SparkSpriteAnimator) as GameObject;
		spriteAnimator.transform.position=pos;
		Camera.main.SendMessage ("onWrongTouchPlay");
	}

	/// <summary>
	/// Up to 3 mistakes gives 3 stars, 4 or 5 gives 2, more gives 1; PlayerPrefs keeps only the
	/// best, under "Level"+currentLevel+"Stars", e.g. "Level4Stars".
	/// </summary>
	void calculateStars(){
		int stars=1;
		if(totalMistakes<=3)
			stars=3;
		else if(totalMistakes<=5)
			stars=2;

		if(PlayerPrefs.GetInt("Level"+currentLevel+"Stars")<stars)
			PlayerPrefs.SetInt("Level"+currentLevel+"Stars",stars);
		
		StarsCount=stars;
		if(currentLevel % 2 == 0){	
			loadAD();
		}
	}

	/// <summary>
	/// Every Start overwrites these entries; Update and hideNumbers read them back through
	/// curLevel.
	/// </summary>
	void storePlayerPrefValues(){
		PlayerPrefs.SetInt ("Level1", 10);
		PlayerPrefs.SetInt ("Level2", 12);
		PlayerPrefs.SetInt ("Level3", 10);
		PlayerPrefs.SetInt ("Level4", 12);
		PlayerPrefs.SetInt ("Level5", 10);
		PlayerPrefs.SetInt ("Level6", 14);
		PlayerPrefs.SetInt ("Level7", 12);
		PlayerPrefs.SetInt ("Level8", 12);
		PlayerPrefs.SetInt ("Level9", 12);
		PlayerPrefs.SetInt ("Level10", 12);
		PlayerPrefs.SetInt ("Level11", 13);
		PlayerPrefs.SetInt ("Level12", 11);
		PlayerPrefs.SetInt ("Level13", 12);
		PlayerPrefs.SetInt ("Level14", 12);
		PlayerPrefs.SetInt ("Level15", 11);
		PlayerPrefs.SetInt ("Level16", 12);
		PlayerPrefs.SetInt ("Level17", 12);
		PlayerPrefs.SetInt ("Level18", 12);
		PlayerPrefs.SetInt ("Level19", 10);
		PlayerPrefs.SetInt ("Level20", 12);
		PlayerPrefs.SetInt ("Level21", 12);
		PlayerPrefs.SetInt ("Level22", 12);
		PlayerPrefs.SetInt ("Level23", 13);
		PlayerPrefs.SetInt ("Level24", 10);
	}

	/// <summary>
	/// Points are equal when x and y match exactly; z is ignored.
	/// </summary>
	bool checkPoints(Vector3 pointA,Vector3 pointB){
		if (pointA.x == pointB.x && pointA.y == pointB.y)
			return true;
		return false;
	}
	/// <summary>
	/// Bounding boxes must overlap, then each segment's endpoints must not lie strictly on one side
	/// of the other. For (0,0)-(2,2) against (0,2)-(2,0), the products are (-4)(-4) = 16 and (4)(4)
	/// = 16, both at least 0, so they cross; a zero product means touching and still counts.
	/// </summary>
	bool checkIntersectLine(myLine L1,myLine L2){
		if (checkPoints(L1.StartPoint,L2.StartPoint) || checkPoints(L1.StartPoint,L2.EndPoint) ||
		    checkPoints(L1.EndPoint,L2.StartPoint) || checkPoints(L1.EndPoint,L2.EndPoint))
						return false;
		return (Mathf.Max (L1.StartPoint.x, L1.EndPoint.x) >= Mathf.Min (L2.StartPoint.x, L2.EndPoint.x) &&
				Mathf.Max (L2.StartPoint.x, L2.EndPoint.x) >= Mathf.Min (L1.StartPoint.x, L1.EndPoint.x) &&
				Mathf.Max (L1.StartPoint.y, L1.EndPoint.y) >= Mathf.Min (L2.StartPoint.y, L2.EndPoint.y) &&
				Mathf.Max (L2.StartPoint.y, L2.EndPoint.y) >= Mathf.Min (L1.StartPoint.y, L1.EndPoint.y) &&
				(Multiply (L2.StartPoint, L1.EndPoint, L1.StartPoint) * Multiply (L1.EndPoint, L2.EndPoint, L1.StartPoint)) >= 0 &&
				(Multiply (L1.StartPoint, L2.EndPoint, L2.StartPoint) * Multiply (L2.EndPoint, L1.EndPoint, L2.StartPoint)) >= 0);
	}
	
	/// <summary>
	/// The z of the cross product of (p1 - p0) and (p2 - p0); its sign tells which side of the line
	/// p0-p2 p1 is on.
	/// </summary>
	double Multiply (Vector3 p1, Vector3 p2, Vector3 p0) {
		return ((p1.x - p0.x) * (p2.y - p0.y) - (p2.x - p0.x) * (p1.y - p0.y));
	}
	/// <summary>
	/// Alpha rises at 3 per second, taking about a third of a second, before the old objects are
	/// hidden, the new ones shown, and FadeOut started; isFadding stays true until FadeOut
	/// finishes.
	/// </summary>
	private IEnumerator FadeIn(GameObject[] oldScreen, GameObject[] newScreen,bool isOnPlay)
	{
		isFadding = true;
		float i = 0.0f;
		while(i < 1.0f) 
		{
			i += Time.deltaTime*3.0f;
			float alpha = Mathf.Lerp(0.0f, 1.0f, i);
			FadeInFadeOutImage.color =  new Color(FadeInFadeOutImage.color.r, FadeInFadeOutImage.color.g, FadeInFadeOutImage.color.b, alpha);
			yield return 0;
		}
		for (int j = 0; j < oldScreen.Length; j++) {
			oldScreen[j].SetActive(false);
		}
		for (int j = 0; j < newScreen.Length; j++) {
			newScreen[j].SetActive(true);
		}
		StartCoroutine(FadeOut(isOnPlay));
		yield return 0;
	}
	
	private IEnumerator FadeOut(bool isOnPlay)
	{
		float i = 0.0f;
		while(i < 1.0f) 
		{
			i += Time.deltaTime*3.0f;
			float alpha = Mathf.Lerp(1.0f, 0.0f, i);
			FadeInFadeOutImage.color =  new Color(FadeInFadeOutImage.color.r, FadeInFadeOutImage.color.g, FadeInFadeOutImage.color.b, alpha);
			yield return 0;
		}
		
		yield return 0;
		isFadding = false;
	}
	/// <summary>
	/// After five seconds StopAllCoroutines stops every coroutine on this component, fades
	/// included, before the sprite is hidden.
	/// </summary>
	private IEnumerator removeManisInstruction() {
		yield return new WaitForSeconds (5f);
		StopAllCoroutines ();
		ManiaInsructionSprite.SetActive (false);
	}
}
