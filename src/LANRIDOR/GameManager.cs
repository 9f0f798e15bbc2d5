/*
 * Drives the game's screen states, time scale, music, level progression and the persisted score
 * balance. SetGameState is the hub: the button handlers, Win, Lose, ExitTutorial and Resurrect
 * call it, and it switches music and activates only the panels mapped to the new state. Scores,
 * level numbers, best stars per level and the tutorial flag are read from and written to
 * PlayerPrefs. Spendable balance combines the local scores field with views from VideoController's
 * videos. Time scale is frozen for overlays and end screens, restored when returning to play, and
 * forced back to 1 every frame while in Game.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace LANRIDOR
{
	/// <summary>
	/// Главный менеджер игры, который отвечает за логику внутри игры, сохранение и загрузку прогресса.
	/// </summary>
	public class GameManager : MonoBehaviour 
	{
		#region Variables

		/// <summary>
		/// Cached by Instance; found lazily by FindObjectOfType on first access and looked up again
		/// only while it is null.
		/// </summary>
		private static GameManager instance;

		public GameState state;
		/// <summary>
		/// Each entry maps a GameState to the objects shown for it. Several panels may share a
		/// state and an object may appear in more than one.
		/// </summary>
		public Panel[] panels;

		[System.Serializable]
		public class Panel
		{
			[HideInInspector] // не показывать в инспекторе, ибо дубляж бесполезной инфы
			public string name;
			public GameState state;
			public GameObject[] gameObjects;
			/// <summary>
			/// Not read anywhere in this class.
			/// </summary>
			public Vector2 initialSize;
		}

		[Header("Game Parameters")]
		public int ScoresOnCurrentLevel;
		public int scores;
		public int crystals;
		public int xp;

		[Header ("GUI")]
		public GameObject[] starsEnabled;			// 1st, 2nd, 3rd
		public GameObject[] starsDisabled;			// 1st, 2nd, 3rd
		public GameObject noMoneyPanel;
		public GameObject loadingPanel;
		public Text infoText;
		private Coroutine infoCoroutine;

		public Text textScores;

		[Header ("Main Camera")]
		public Camera cameraMain;
		public AudioListener cameraAudioListener;

		[Header ("Sounds")]
		public AudioSource soundEffects;
		public AudioSource music;
		public AudioSource gameMusic;
		/// <summary>
		/// States that play the menu track; every other state plays the game track.
		/// </summary>
		public GameState[] menuStates;

		public enum GameState
		{
			Game, Pause, Shop, Win, Lose, Map, Tutorial, Skills, Video, Channel, Menu
		}

		public static GameManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<GameManager>();
				}
				return instance;
			}
		}

		/// <summary>
		/// Spendable balance: local scores plus the views of each video not banned. For example,
		/// scores 100 with videos of 50 views and 30 banned views gives 150.
		/// </summary>
		public int TotalScores
		{
			get { 
				int total = scores;
				foreach (Video v in VideoController.Instance.videos)
				{
					if (v.status != VideoStatus.Banned)
						total += v.views;
				}
				return total;
			}
		}
		public int TotalSubs
		{
			get { 
				int total = 0;
				foreach (Video v in VideoController.Instance.videos)
				{
					if (v.status != VideoStatus.Banned)
						total += v.subscribers;
				}
				return total;
			}
		}

		/// <summary>
		/// Sums item levels and adds one extra per item whose emptyAtZeroLevel is false. For
		/// example, a level 2 item with that flag false adds 3, and a level 0 item with it true
		/// adds 0.
		/// </summary>
		public int Prestige
		{
			get
			{
				int prestige = 0;
				List<ItemAbility> items = Player.Instance.items;
				foreach (ItemAbility item in items)
				{
					prestige += item.level;
					if (!item.emptyAtZeroLevel)
						prestige++;
				}
				return prestige;
			}
		}

		public Transform mapMarksContainer;

		/// <summary>
		/// True once the tutorial has been shown, loaded from the tutorialShown pref in Awake.
		/// </summary>
		private bool tutorial = false;

		#endregion

		#region Methods
		/// <summary>
		/// Names each panel after its state so inspector entries are readable; runs in the editor
		/// only.
		/// </summary>
		void OnValidate()
		{
			if (panels != null)
			{
				foreach (Panel panel in panels)
				{
					panel.name = panel.state.ToString();
				}
			}
		}

		/// <summary>
		/// Изменить проигрываемую музыку при переключении состояния.
		/// </summary>
		/// <param name="isGame"> True: играет игровая музыка. False: играет меню. </param>
		private void ChangeMusic(bool isGame)
		{
			if (isGame)
			{
				music.Pause();
				gameMusic.UnPause();
			}
			else
			{
				gameMusic.Pause();
				music.UnPause();
			}
		}
			
		/// <summary>
		/// Открыть ссылку.
		/// </summary>
		/// <param name="sURL"> Адрес ссылки. </param>
		public void OpenGameURL(string sURL)
		{	
			Application.OpenURL(sURL);
		}

		/// <summary>
		/// Сброс прогресса на начало уровня
		/// </summary>
		public void ResetProgress()
		{
			MissionManager.Instance.Restart ();
		}

		/// <summary>
		/// Нажатие на кнопку Рестарт. Запускает уровень сначала.
		/// </summary>
		public void ButtonRestart()
		{
			ResetProgress();

			Time.timeScale = 1F;
			// загрузка уровня
			Application.LoadLevel("Game");
		}

		/// <summary>
		/// Переход к следующему уровню.
		/// </summary>
		public void ButtonNextLevel()
		{
			Debug.Log("<color=yellow><b>" + "Уровень " + (PlayerPrefs.GetInt("levelCurrent")+1).ToString() + " загружен" + "</b></color>");

			// вернуть время
			Time.timeScale = 1F;

			// At levelMax the level is not advanced and the same level reloads, though the log
			// above still reports the next number.
			if (PlayerPrefs.GetInt ("levelCurrent") < PlayerPrefs.GetInt ("levelMax"))
			{
				// пререход к следующему левелу
				PlayerPrefs.SetInt("levelCurrent", PlayerPrefs.GetInt("levelCurrent")+1 );
			}
			// загрузка сцены уровня
			Application.LoadLevel("Game");
		}

		/// <summary>
		/// Воспроизводит посланный звук
		/// </summary>
		/// <param name="s">имя игрового звука</param>
		public void SoundPlay(string s)
		{
			// Looks up a scene object by name on every call and plays its AudioSource.
			GameObject.Find(s).GetComponent<AudioSource>().Play();
		}

		/// <summary>
		/// Переход в главное меню.
		/// </summary>
		public void ButtonMainMenu()
		{
			// вернуть время
			Time.timeScale = 1F;
			// загрузка стартового окна с нуля
			Application.LoadLevel("Menu");
		}

		public void ButtonPause(bool pauseOn) 
		{
			if (pauseOn) 
			{
				Time.timeScale = 0f;
				SetGameState(GameState.Pause);
			} 
			else 
			{
				Time.timeScale = 1f;
				SetGameState(GameState.Game);
			}
		}

		public void ButtonShop(bool shopOn) {
			if (shopOn) 
			{
				Time.timeScale = 0f;
				SetGameState(GameState.Shop);
			} 
			else 
			{
				Time.timeScale = 1f;
				SetGameState(GameState.Game);
			}
		}

		public void ButtonMap(bool mapOn) {
			if (mapOn) 
			{
				Time.timeScale = 0f;
				SetGameState(GameState.Map);
			} 
			else 
			{
				Time.timeScale = 1f;
				SetGameState(GameState.Game);
			}
		}

		/// <summary>
		/// удачное завершение игры
		/// </summary>
		public void Win() {
			Time.timeScale = 0f;
			int stars = 0;
			// Adds the level's score to the stored pref, but not to the scores field, so the field
			// stays stale until it is read again in Awake.
			PlayerPrefs.SetInt ("scores", PlayerPrefs.GetInt ("scores") + ScoresOnCurrentLevel);
			SetGameState(GameState.Win);			

			// Stars from the level score: 250 gives 2, so the first two enabled icons show and the
			// third disabled icon shows; anything under 200 still gives 1.
			if (ScoresOnCurrentLevel >= 300) {
				stars = 3;
			} else if (ScoresOnCurrentLevel >= 200) {
				stars = 2;
			} else {
				stars = 1;
			}

			for (int i = 0; i < stars; i++) {
				starsEnabled [i].SetActive (true);
				starsDisabled[i].SetActive (false);
			}
			for (int i = stars; i < 3; i++) {
				starsEnabled[i].SetActive (false);
				starsDisabled[i].SetActive (true);
			}

			// Keeps only the best result per level, stored under levelStars followed by the
			// current level number.
			if (PlayerPrefs.GetInt ("levelStars" + PlayerPrefs.GetInt ("levelCurrent").ToString ()) < stars) {
				PlayerPrefs.SetInt ("levelStars" + PlayerPrefs.GetInt ("levelCurrent").ToString (), stars);
			}
		}

		/// <summary>
		/// неудачное завершение игры
		/// </summary>
		public void Lose() {
			Time.timeScale = 0f;
			SetGameState(GameState.Lose);
		}
		#endregion



		#region Init functions

		/// <summary>
		/// Инициализация данных главного менеджера игры.
		/// </summary>
		private void Awake() 
		{
			Application.targetFrameRate = 200;

			// Any nonzero stored value counts as shown.
			tutorial = PlayerPrefs.GetInt ("tutorialShown") == 0 ? false : true;

			ScoresOnCurrentLevel = 0;
			scores = PlayerPrefs.GetInt("scores");
			UIController.Instance.UpdateMoney ();

			// The loading panel stays visible until the registered listener reports load
			// completion through AdsLoaded.
			loadingPanel.SetActive (true);
			GBNHZinit.AddOnLoadListener(AdsLoaded);
		}

		void AdsLoaded (bool ch)
		{
			Time.timeScale = 1f;
			loadingPanel.SetActive (false);
		}

		void Update ()
		{
			// Undoes any leftover freeze while actively playing, so overlays must change state
			// before setting time scale 0.
			if (state == GameState.Game)
				Time.timeScale = 1f;
		}

		void OnDestroy ()
		{
			// Unregisters so the static listener does not call into a destroyed manager.
			GBNHZinit.RemoveOnLoadListener(AdsLoaded);
		}

		private void Start()
		{
			SetGameState(GameState.Menu);

			// Passing true includes inactive children; the shop's Start is invoked directly so it
			// is set up even while its object is inactive.
			ShopController sc = GetComponentInChildren<ShopController> (true);
			sc.Start ();

			var screens = GetComponentsInChildren<GameScreen> (true);
			foreach (GameScreen screen in screens)
			{
				screen.Initialize ();
			}
		}

		public void ExitTutorial()
		{
			SetGameState (GameState.Game);
			Time.timeScale = 1f;
		}

		public bool Buy (int price)
		{
			// Affordability counts video views, but the cost comes only from scores, so scores can
			// drop below zero when views cover part of the price.
			if (TotalScores >= price) {
				scores = scores - price;
				PlayerPrefs.SetInt ("scores", scores);
				UIController.Instance.UpdateMoney ();
				return true;
			} else {
				noMoneyPanel.SetActive (true);
				return false;
			}
		}

		public void AddMoney (int add)
		{
			scores = scores + add;
			PlayerPrefs.SetInt ("scores", scores);
			UIController.Instance.UpdateMoney ();
		}

		public void Reward (int reward)
		{
			scores += reward;
			PlayerPrefs.SetInt ("scores", scores);
			UIController.Instance.UpdateMoney ();
		}

		#endregion


		#region Panels

		public void SetGameState(string _state)
		{
			// Enum.Parse is case sensitive and throws for a name that is not a GameState member.
			GameState state = (GameState) Enum.Parse(typeof(GameState), _state);
			SetGameState (state);
		}

		public void SetGameState(GameState _state)
		{
			state = _state;

			// включить музыку меню или игры
			bool isGame = true;
			foreach (var s in menuStates)
			{
				if (s == state)
				{
					isGame = false;
					break;
				}
			}

			// The first entry into Game is redirected once to a frozen Tutorial. After the nested
			// call the state field holds Tutorial, so the rest of this call shows Tutorial panels
			// while the music stays the one chosen for Game.
			if (state == GameState.Game && !tutorial)
			{
				tutorial = true;
				Time.timeScale = 0f;
				SetGameState (GameState.Tutorial);
				PlayerPrefs.SetInt ("tutorialShown", 1);
			}

			ChangeMusic(isGame);

			// Выключить все игровые объекты, кроме состояния
			foreach (Panel panel in panels)
			{
				if (panel.state != state)
				{
					foreach (GameObject gameObject in panel.gameObjects)
					{
						if (gameObject != null)
						{
							gameObject.SetActive (false);
						}
					}
				}
			}

			// включить игровые объекты для состояния
			foreach (Panel panel in panels)
			{
				if (panel.state == state)
				{
					foreach (GameObject gameObject in panel.gameObjects)
					{
						if (gameObject != null)
						{
							gameObject.SetActive (true);
						}
					}
				}
			}
		}

		#endregion

		public void HideAll(float duration)
		{
			StartCoroutine (HideAllCoroutine (duration));
		}

		private IEnumerator HideAllCoroutine(float duration)
		{
			// Waits duration seconds of real time, so the wait still runs while time scale is 0.
			float t = Time.realtimeSinceStartup + duration;
			while (t > Time.realtimeSinceStartup)
			{
				float progress = duration - t + Time.realtimeSinceStartup;

				yield return 0;
			}
		}

		public void PaidResurrect()
		{
			
		}

		public void Resurrect()
		{
			SetGameState (GameState.Game);
			Time.timeScale = 1f;
		}

		public void ShowInfo(string info)
		{
			// Stopping the previous fade lets a new message restart at full opacity instead of
			// being faded by an older coroutine.
			if (infoCoroutine != null)
				StopCoroutine (infoCoroutine);
			infoCoroutine = StartCoroutine (ShowInfoCoroutine (info));
		}

		private IEnumerator ShowInfoCoroutine(string info)
		{
			infoText.text = info;
			Color color = Color.white;
			infoText.color = color;
			// WaitForSeconds uses scaled time, so the message holds indefinitely while time scale
			// is 0.
			yield return new WaitForSeconds (3f);
			float t = Time.realtimeSinceStartup;
			while (t + 1f > Time.realtimeSinceStartup && color.a > 0)
			{
				// Alpha equals the real seconds left in a one-second fade, going from 1 down to 0.
				color.a = t + 1f - Time.realtimeSinceStartup;
				infoText.color = color;
				yield return 0;
			}
		}
	}
}
