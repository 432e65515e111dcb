/*
 * Runs the game loop: Start loads the best score, sound and music, the UI buttons, a pool of
 * monsters and the player, then Update spawns a monster each time the elapsed interval reaches a
 * threshold that depends on the score. The CurScore setter updates the score labels and raises
 * difficulty, and Done ends a run and shows the fail panel. Restart begins or resumes a run: the
 * start and restart buttons reset score and difficulty first, while a finished ad keeps both.
 * Objects come from a prefab map keyed by name and from per-name pools of inactive instances.
 * IsDone must be false for anything to spawn.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Object = UnityEngine.Object;
using DG.Tweening;

namespace MITETEC
{
	public class Game : MonoBehaviour
	{
		public string PrefabRoot = "Prefab/";

		/// <summary>
		/// Multiplied into background Animator speed by Restart; StopBkground sets that speed to
		/// zero.
		/// </summary>
		public float ScrollSpeed = 8;
		public float MonsterSpeed = 5;
		public float PlayerSpeed = 4;
		/// <summary>
		/// Base spawn interval in seconds before the curve factor; UpdateHardLevel lowers it as the
		/// score grows and ResetHardLevel restores the value captured in Start.
		/// </summary>
		public float SpawnSpeed = 10;
		public int MonsterCount = 5;
		/// <summary>
		/// Score span that maps the spawn curve's input onto 0..1 and sets how often the finish bar
		/// animation plays.
		/// </summary>
		public int HardLevel = 30;
		public AnimationCurve SpawnCurve;

		public bool IsDone { get; set; }

		public bool IsPaused{ get; set; }


		private static Game m_app;

		/// <summary>
		/// Lazily finds the scene's Game instance on first access and caches it; a null result is
		/// searched again on the next access.
		/// </summary>
		public static Game App
		{
			get
			{
				if (m_app == null)
				{
					m_app = FindObjectOfType<Game>();
				}

				return m_app;
			}
		}


		private int m_score = 0;

		public int CurScore
		{
			get
			{
				return m_score;
			}
			set
			{
				m_score = value;
				// The label check lets the score be set before SetupUI has bound the text fields.
				if (m_txtscore != null)
				{
					m_txtscore.text = m_score.ToString();
					m_txtscoreback.text = m_score.ToString();
					if (m_score > 0)
						m_addscore.Play(0);
				}

				// Every tenth point shortens the spawn interval, e.g. scores 10, 20 and 30 each
				// take 0.05 off SpawnSpeed, so 10 becomes 9.85.
				if (m_score > 0 && m_score % 10 == 0)
				{
					UpdateHardLevel(1);
				}

				// Fires one point before each multiple of HardLevel, e.g. with HardLevel 30 at
				// scores 29 and 59.
				if (m_score > 0 && (m_score + 1) % HardLevel == 0)
				{
					m_roadflag.Play(0);
				}
			}
		}


		/// <summary>
		/// Seconds since the last monster spawn, advanced only while a run is active.
		/// </summary>
		private float m_interval = 0;

		private Material m_background;
		private Character m_player;
		private GameObject m_pn_pause;
		private GameObject m_pn_fail;
		private GameObject m_pn_help;
		private Text m_txtscore;
		private Text m_txtscoreback;
		private Transform btn_pause;


		private bool m_adswatched = false;
		private int m_best = 0;
		/// <summary>
		/// Base SpawnSpeed captured at the end of Start so ResetHardLevel can undo the per-score
		/// reductions.
		/// </summary>
		private float m_pre_spawnspeed = 0;
		// Use this for initialization
		void Start()
		{
			Application.targetFrameRate = 60;

			// Keeps Update idle until the start button begins a run.
			IsDone = true;
			// LoadRecord and SetupUI look up UI under Canvas, and SetupBkGround fills the audio
			// maps and background animator that Restart needs later.
			LoadRecord();
			SetupBkGround();
			SetupUI();
			PreSpawnMonsters();
			// The player must exist before any ResetHardLevel call, which sets its MoveSpeed.
			SetupPlayer("M002", m_playerpos);


			m_adswatched = false;
			m_pre_spawnspeed = SpawnSpeed;
		}


		// Update is called once per frame
		void Update()
		{
			if (IsDone)
				return;
			
			m_interval += Time.deltaTime;
			// The float multiply avoids integer division, e.g. score 15 with HardLevel 30
			// evaluates the curve at 0.5, and that value times SpawnSpeed is the wait in seconds.
			if (m_interval >= SpawnCurve.Evaluate(CurScore/(HardLevel * 1.0f)) * SpawnSpeed)
			{
				CreateMonster();
				m_interval = 0;
			}
		}


		//人物，背景的设定
		private void SetupBkGround()
		{
			var ground = GameObject.Find("/art/ground");
			if (ground != null)
			{
				m_bkanimator = ground.GetComponentInChildren<Animator>();
			}

			//setup sound
			var sound = transform.FindChild("Sound");
			// Sounds are keyed by clip name; Dictionary.Add throws on a duplicate name, so clip
			// names under Sound and Music must be unique.
			var sounds = sound.GetComponentsInChildren<AudioSource>();
			foreach (var audio in sounds)
			{
				SoundMap.Add(audio.clip.name, audio);
			}
			{
				var music = transform.FindChild("Music");
				var musics = music.GetComponentsInChildren<AudioSource>();
				foreach (var audio in musics)
				{
					MusicMap.Add(audio.clip.name, audio);
				}

				PlayMusic("back");
				m_roadflag = GameObject.Find("finishbar").GetComponent<Animator>();
			}
		}

		private void SetupPlayer(string name, Vector3 pos)
		{
			if (m_player == null)
			{
				// The player is spawned once and reused; later calls only reposition it via
				// BornInBattle.
				var player = Spawn(name);
				m_player = player.AddComponent<Character>();
				m_player.MoveSpeed = PlayerSpeed;
			}

			m_player.BornInBattle(pos);
		}

		private void SetupUI()
		{
			var pn_root = transform.Find("Canvas/Panel");
			//splash start
			var splash_start = transform.Find("Canvas/Splash/btn_start");
			// Each button routes pointer clicks through EventHandler; the handlers read the
			// pressed object from the event data.
			EventHandler.Get(splash_start.gameObject).OnClick = OnClickStart;
			//splash help
			var splash_help = transform.Find("Canvas/Splash/btn_help");
			EventHandler.Get(splash_help.gameObject).OnClick = OnClickHelp;

			m_pn_help = transform.Find("Canvas/pn_help").gameObject;
			EventHandler.Get(m_pn_help).OnClick = OnClickHelpPanel;
			m_pn_help.SetActive(false);

			//fail 
			m_pn_fail = pn_root.FindChild("pn_fail").gameObject;
			var btn_restart = m_pn_fail.transform.FindChild("btn_restart");
			EventHandler.Get(btn_restart.gameObject).OnClick = OnClickRestart;
			var btn_showad = m_pn_fail.transform.FindChild("btn_showad");
			EventHandler.Get(btn_showad.gameObject).OnClick = OnClickShowAds;
			var btn_home = m_pn_fail.transform.FindChild("btn_home");
			EventHandler.Get(btn_home.gameObject).OnClick = OnClickHome;

			//paused
			m_pn_pause = pn_root.FindChild("pn_pause").gameObject;
			var btn_resume = m_pn_pause.transform.FindChild("btn_resume");
			EventHandler.Get(btn_resume.gameObject).OnClick = OnClickResume;
			var btn_home2 = m_pn_pause.transform.FindChild("btn_home");
			EventHandler.Get(btn_home2.gameObject).OnClick = OnClickHome;

			//main panel
			btn_pause = transform.Find("Canvas/Panel/btn_pause");
			EventHandler.Get(btn_pause.gameObject).OnClick = OnClickPause;

			//score
			var tscore = btn_pause.FindChild("score");
			var tscoreback = btn_pause.FindChild("score_back");
			m_txtscore = tscore.gameObject.GetComponent<Text>();
			m_txtscoreback = tscoreback.gameObject.GetComponent<Text>();
	
			// Animator on the pause button that the score setter replays whenever the score goes
			// above zero.
			m_addscore = btn_pause.gameObject.GetComponent<Animator>();
		}


		private void CreateMonster()
		{
			// Monsters start at a random x within ±1.7 at z = 10 and are tracked in m_curmonsters
			// until released.
			var xmin = -1.7f;
			var xmax = 1.7f;
			var z = 10;

			var xpos = UnityEngine.Random.Range(xmin, xmax);
			var pos = new Vector3(xpos, 0, z);

			var monster = Spawn<Monster>("Pair");
			monster.MoveSpeed = MonsterSpeed;
			monster.BornInBattle(pos);
			m_curmonsters.Add(monster);
		}

		/// <summary>
		/// Removes the monster from tracking and returns it to its pool.
		/// </summary>
		public void ReleaseMonster(Monster m)
		{
			m_curmonsters.Remove(m);
			UnSpawn(m.gameObject);
		}


		private void PreSpawnMonsters()
		{
			var allmonsters = new List<Monster>();
			// Builds one monster for every ordered pair of distinct indices, e.g. MonsterCount 5
			// gives 5 × 4 = 20, each named G001..G005 on left and right.
			for (var i = 0; i < MonsterCount; i++)
			{
				for (var j = 0; j < MonsterCount; j++)
				{
					if (i == j)
						continue;
					var m = Spawn<Monster>("Pair");
					var leftname = string.Format("G{0:D3}", i+1);
					var rightname = string.Format("G{0:D3}", j + 1);
					m.Setup(leftname,rightname);

					allmonsters.Add(m);
				}
			}

			// Returning them in random order shuffles the pool, and since Spawn takes the front
			// entry, later spawns come out in that random order.
			while (allmonsters.Count > 0)
			{
				var t = allmonsters[UnityEngine.Random.Range(0, allmonsters.Count)];
				UnSpawn(t.gameObject);
				allmonsters.Remove(t);
			}
		}

		/// <summary>
		/// Shows the ads.
		/// </summary>
		/// <param name="zoneid">Zoneid.</param>
		/// <param name="callback">success return </param>
		public void ShowAds(string zoneid = "",System.Action<ShowResult> callback = null)
		{
			// Does nothing when no ad is ready or one is already showing, so the callback is not
			// invoked in those cases.
			if (!Advertisement.IsReady() || Advertisement.isShowing)
				return;
			// Show with specific zone
			ShowOptions options = new ShowOptions();
			options.resultCallback = callback;
			Advertisement.Show(zoneid, options);
		}

		public void Restart(Vector3 pos)
		{
			// Reseeds from the current millisecond, giving one of 1000 seeds.
			UnityEngine.Random.seed = DateTime.Now.Millisecond;
			Time.timeScale = 1;
			// Returns every tracked monster to its pool before the run resumes.
			foreach (var m in m_curmonsters)
				UnSpawn(m.gameObject);

			// Clearing IsDone lets Update start spawning again.
			IsPaused = IsDone = false;
			
			//reset Back ground
			m_bkanimator.speed = ScrollSpeed;
			SetupPlayer("M002", pos);

			btn_pause.gameObject.SetActive(true);
		}


		private void AdsFinished(ShowResult result)
		{
			// Only a finished ad continues the run. The score is kept and the player resumes where
			// they stopped. Setting m_adswatched hides the ad button on the next failure until a
			// start or restart clears it.
			m_adswatched = (result == ShowResult.Finished);
			if (m_adswatched)
			{
				m_pn_fail.SetActive(false);
				Restart(m_player.transform.position);
			}
		}


		private List<Monster> m_curmonsters = new List<Monster>();

		public void StopBkground()
		{
			m_bkanimator.speed = 0;
			IsPaused = true;
		}

		/// <summary>
		/// Saves a new best before filling the fail panel so its best label shows the updated
		/// value.
		/// </summary>
		public void Done(bool success)
		{

			var newbest = CurScore > m_best;
			if (newbest)
			{
				m_best = CurScore;
				SaveRecord();
			}
			
			var pn_best = transform.FindChild("Canvas/Panel/pn_fail/best/best");
			pn_best.gameObject.GetComponent<Text>().text = m_best.ToString();


			App.PlaySound("woding");
			m_pn_fail.SetActive(true);

			var showads = m_pn_fail.transform.FindChild("btn_showad");
			// The continue-by-ad button appears only when an ad is ready and none has been watched
			// since the last start or restart.
			showads.gameObject.SetActive(Advertisement.IsReady() && !m_adswatched);

			var newrecord = m_pn_fail.transform.FindChild("new_record");
			newrecord.gameObject.SetActive(newbest);

			var scores = m_pn_fail.transform.FindChild("score");
			var scoreback = m_pn_fail.transform.FindChild("score_back");
			scores.gameObject.GetComponent<Text>().text = CurScore.ToString();
			scoreback.gameObject.GetComponent<Text>().text = CurScore.ToString();

			var ps = transform.FindChild("Canvas/ps_celibrate").GetComponent<ParticleSystem>();
			if (newbest)
				ps.Play();

			// Freezes the background and sets IsPaused, then IsDone stops monster spawning in
			// Update.
			StopBkground();
			IsDone = true;

			btn_pause.gameObject.SetActive(false);
		}

		/// <summary>
		/// Unknown names are ignored rather than throwing.
		/// </summary>
		public void PlaySound(string name)
		{
			if (SoundMap.ContainsKey(name))
				SoundMap[name].Play();
		}

		public void PlayMusic(string name)
		{
			if (MusicMap.ContainsKey(name))
				MusicMap[name].Play();
		}

		private Dictionary<string, AudioSource> SoundMap = new Dictionary<string, AudioSource>();
		private Dictionary<string, AudioSource> MusicMap = new Dictionary<string, AudioSource>();

		#region 纪录相关

		private void SaveRecord()
		{
			PlayerPrefs.SetInt("best", m_best);
			PlayerPrefs.Save();
		}


		private void LoadRecord()
		{
			// Returns 0 when no best has been saved yet.
			m_best = PlayerPrefs.GetInt("best");
			var pn_best = transform.FindChild("Canvas/Splash/best/best");
			pn_best.gameObject.GetComponent<Text>().text = m_best.ToString();
		}


		#endregion

		#region 按钮的事件

		private void OnClickHelp(PointerEventData data)
		{
			var go = data.pointerPress;
			// Clicks on non-interactable buttons are ignored; the other button handlers make the
			// same check.
			if (!go.GetComponent<Button>().interactable)
				return;
			m_pn_help.SetActive(true);
		}

		private void OnClickHelpPanel(PointerEventData data)
		{
			m_pn_help.SetActive(false);
		}

		private void OnClickStart(PointerEventData data)
		{
			var go = data.pointerPress;
			if (!go.GetComponent<Button>().interactable)
				return;

			Time.timeScale = 1;
			var splash = go.transform.parent;
			// Shrinks the splash over half a second, then hides it and snaps its scale back to 1
			// so it appears full size when the home button shows it again.
			splash.DOScale(0, 0.5f).OnComplete(() =>
			{
				splash.gameObject.SetActive(false);
				splash.DOScale(1,0);
			});

			//reset Score
			CurScore = 0;
			ResetHardLevel();
			m_adswatched = false;


			Restart(m_playerpos);
			m_pn_fail.SetActive(false);
			m_pn_pause.SetActive(false);
		}


		private void OnClickPause(PointerEventData data)
		{
			var go = data.pointerPress;
			if (!go.GetComponent<Button>().interactable)
				return;
			// A time scale of zero makes Time.deltaTime zero, so m_interval stops advancing while
			// the pause panel is open.
			Time.timeScale = 0;
			ShowPausedPanel();
		}

		private void OnClickResume(PointerEventData data)
		{
			var go = data.pointerPress;
			if (!go.GetComponent<Button>().interactable)
				return;

			m_pn_pause.SetActive(false);
			Time.timeScale = 1;
		}

		private void OnClickRestart(PointerEventData data)
		{
			var go = data.pointerPress;
			if (!go.GetComponent<Button>().interactable)
				return;

			m_pn_fail.SetActive(false);
			m_pn_pause.SetActive(false);

			//clear state
			m_adswatched = false;

			CurScore = 0;
			ResetHardLevel();

			Restart(m_playerpos);
		}


		private void OnClickShowAds(PointerEventData data)
		{
			var go = data.pointerPress;
			if (!go.GetComponent<Button>().interactable)
				return;
			ShowAds("",AdsFinished);
		}

		private void OnClickHome(PointerEventData data)
		{
			var go = data.pointerPress;
			if (!go.GetComponent<Button>().interactable)
				return;

			var splash = transform.Find("Canvas/Splash");
			splash.gameObject.SetActive(true);

		}

		#endregion

		private void ShowPausedPanel()
		{
			m_pn_pause.SetActive(true);
		}


		/// <summary>
		/// Start position for the player on a fresh run; an ad continue uses the player's current
		/// position instead.
		/// </summary>
		private Vector3 m_playerpos = new Vector3(0,0,-2f);
		private bool m_cango = true;
		private Animator m_bkanimator;
		private Animator m_addscore;
		private Animator m_roadflag;

		#region 困难度相关

		private void UpdateHardLevel(int level)
		{
			// Only level 1 is used by the score setter; each call subtracts 0.05 from SpawnSpeed.
			if (level == 1)
			{
				//增大速度
				SpawnSpeed -= 0.05f;
			}
			else if (level == 2)
			{
				//增大玩家速度
				m_player.MoveSpeed -= 0.5f;
			}else if (level == 3)
			{
				
			}

		}

		/// <summary>
		/// With the default rate of 1 this restores the base spawn speed and PlayerSpeed exactly.
		/// </summary>
		private void ResetHardLevel(float rate = 1)
		{
			SpawnSpeed = m_pre_spawnspeed * rate;
			m_player.MoveSpeed = PlayerSpeed *rate;
		}

		#endregion

		#region 对象管理

		/// <summary>
		/// Prefabs keyed by name, pools of inactive instances per name, and every object handed out
		/// by pooled Spawn.
		/// </summary>
		Dictionary<string, GameObject> m_prefabmap = new Dictionary<string, GameObject>();
		Dictionary<string, List<GameObject>> m_named_cache = new Dictionary<string, List<GameObject>>();
		List<GameObject> m_inusing_list = new List<GameObject>();

		/// <summary>
		/// Loads the prefab on first request; returns null if nothing loaded under that name.
		/// </summary>
		private GameObject GetPrefab(string cname)
		{
			if (!m_prefabmap.ContainsKey(cname))
			{
				if (LoadPrefab(cname) == 0)
					return null;
			}

			return m_prefabmap[cname];
		}

		/// <summary>
		/// Loads the prefab.
		/// </summary>
		/// <returns>加载的数量</returns>
		/// <param name="subpath">Subpath. "path/to/all/" </param>
		public int LoadPrefab(string subpath)
		{
			// A trailing '/' loads a whole folder and keys each prefab as subpath + prefab name;
			// otherwise one prefab is loaded under subpath. The return is the number loaded, 0 or
			// 1 for a single path.
			if (subpath[subpath.Length - 1] != '/')
			{
				var prefab = Resources.Load<GameObject>(PrefabRoot + subpath);
				if (prefab != null)
				{
					m_prefabmap[subpath] = prefab;
				}

				return prefab != null ? 1 : 0;
			}

			var loaded = Resources.LoadAll<GameObject>(PrefabRoot + subpath);
			foreach (var go in loaded)
			{
				if (go != null)
				{
					m_prefabmap[subpath + go.name] = go;
				}
			}


			return loaded.Length;
		}

		//no unattach
		public T Spawn<T>(string name,bool unattach = false) where T : Component
		{
			var ret = Spawn(name,unattach);
			if (ret == null)
				return null;
			return ret.GetComponent<T>();
		}

		/// <summary>
		/// Spawn the specified name and actived.
		/// </summary>
		/// <returns>Null if no prefab with cname</returns>
		/// <param name="cname">Cname.</param>
		/// <param name="actived">If set to <c>true</c> actived.</param>
		public GameObject Spawn(string cname,bool unattach = false,bool actived = true)
		{
			GameObject go = null;

			List<GameObject> ls = null;
			// Unattached objects are instantiated directly, bypassing the pool, the in-use list
			// and DontDestroyOnLoad.
			if (unattach)
			{
				var prefab = GetPrefab(cname);
				if (prefab != null)
				{
					go = Object.Instantiate(prefab);
					go.name = cname;
				}
				return go;
			}

			// A pool list is created on the first request for a name, so UnSpawn will later
			// recycle that name instead of destroying it.
			if (!m_named_cache.ContainsKey(cname))
			{
				ls = new List<GameObject>();
				m_named_cache[cname] = ls;
			}
			else
			{
				ls = m_named_cache[cname];
			}

			if (ls.Count > 0)
			{
				// Reuses the oldest returned instance first.
				go = ls[0];
				ls.RemoveAt(0);
			}
			else
			{
				var prefab = GetPrefab(cname);
				if (prefab != null)
				{
					go = Object.Instantiate(prefab);
					if (go != null)
					{
						// The instance is named after its key because UnSpawn finds its pool by
						// the object's name.
						go.name = cname;
						DontDestroyOnLoad(go);
					}
				}
			}
			if (go != null)
			{
				go.SetActive(actived);
				// Added without a duplicate check, so one object reused twice appears twice.
				m_inusing_list.Add(go);
			}


			return go;

		}


		/// <summary>
		/// Pres the spawn.
		/// </summary>
		/// <returns><c>true</c>, if spawn was not spawned, <c>false</c> otherwise.</returns>
		/// <param name="cname">prefab name</param>
		/// <param name="count">Count.</param>
		public bool PreSpawn(string cname, int count = 1)
		{
			// Returns false when a pool already exists or the prefab cannot be found; otherwise
			// fills a new pool with count inactive instances.
			if (m_named_cache.ContainsKey(cname))
				return false;

			var prefab = GetPrefab(cname);
			if (prefab == null)
				return false;

			var ls = new List<GameObject>();
			m_named_cache[cname] = ls;

			for (var i = 0; i < count; i++)
			{
				var go = Object.Instantiate(prefab);
				if (go != null)
				{
					go.name = cname;
					DontDestroyOnLoad(go);
					go.SetActive(false);
					ls.Add(go);
				}
			}
			
			return true;
		}

		public GameObject Spawn(GameObject prefab)
		{
			// Registers the prefab under its own name, replacing any entry there, then spawns from
			// that name's pool.
			var cname = prefab.name;
			m_prefabmap[cname] = prefab;
			return Spawn(cname);
		}

		/// <summary>
		/// UnSpawn the specified obj.
		/// </summary>
		/// <param name="obj">Object.</param>
		public bool UnSpawn(GameObject obj)
		{
			// Objects whose name has a pool are detached, deactivated and added back; one already
			// in the pool is left alone and false is returned.
			if (m_named_cache.ContainsKey(obj.name))
			{
				var ls = m_named_cache[obj.name];
				if (!ls.Contains(obj))
				{
					obj.transform.SetParent(null);
					obj.SetActive(false);
					ls.Add(obj);
					return true;
				}

				return false;
			}
			//new not managed
			Object.Destroy(obj);
			return false;
		}

		/// <summary>
		/// Releases all.
		/// </summary>
		public void UnSpawn()
		{
			// Returns every handed-out object to its pool, skipping destroyed ones, then forgets
			// the list.
			foreach (var go in m_inusing_list)
			{
				if (go != null)
				{
					UnSpawn(go);
				}
			}

			m_inusing_list.Clear();
		}

		/// <summary>
		/// Add the specified prefab; an existing one is replaced only when replace is set.
		/// </summary>
		/// <param name="obj">Prefab.</param>
		public void AddPrefab(GameObject obj,bool replace = false)
		{
			var name = obj.name;

			// An existing entry under the same name is kept unless replace is set.
			if (replace || !m_prefabmap.ContainsKey(name))
			{
				m_prefabmap[name] = obj;
			}
		}

		public void ReleasePrefab(string name)
		{
			if (m_prefabmap.ContainsKey(name))
			{
				var go = m_prefabmap[name];
				m_prefabmap.Remove(name);
				// Destroys the stored prefab object itself, not its instances.
				Object.Destroy(go);
				go = null;
			}
		}

		public void ReleaseObjects(string name)
		{
			// Only idle pooled instances are destroyed; objects still in use stay alive, and once
			// the pool is gone UnSpawn destroys them instead of pooling them.
			if (m_named_cache.ContainsKey(name))
			{
				var ls = m_named_cache[name];
				foreach (var go in ls)
				{
					Object.Destroy(go);
				}
				m_named_cache.Remove(name);
			}
		}

		public void ReleaseObjects()
		{
			foreach (var kv in m_named_cache)
			{
				var ls = kv.Value;
				foreach (var go in ls)
				{
					Object.Destroy(go);
				}
			}

			m_named_cache.Clear();

			// Also destroys every object handed out by pooled Spawn and clears both tracking
			// structures.
			foreach (var go in m_inusing_list)
			{
				Object.Destroy(go);
			}
			m_inusing_list.Clear();
		}

		#endregion
	}
}
