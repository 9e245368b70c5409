/*
 * Runs one play session. Awake and Start set up the cameras, analytics, HUD buttons and a
 * prewarmed pool, and on the non-augmented path Start invokes StartGame to spawn the ship under a
 * lazily created PlayField. CreateNextWave turns the wave number into an asteroid budget and
 * splits that budget across five asteroid levels. Update counts down the wave timer only while
 * asteroids remain. The last asteroid reported through DeactivateAsteroid brings up the score
 * screen, while a timer reaching zero explodes the ship and ends the game. The Score and Credits
 * setters also add to per-wave totals, which CreateNextWave resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainGameController : MonoBehaviour
{
    public GameObject _spaceShipPrefab;
    /// <summary>
    /// Jagged array indexed by asteroid level 0–4, filled in Start from the five inspector arrays.
    /// The level number also names the pool, "Asteroid" plus the level.
    /// </summary>
    private GameObject[][] _asteroidPrefabs;
    public GameObject[] _asteroidPrefabsLevel0, _asteroidPrefabsLevel1, _asteroidPrefabsLevel2, _asteroidPrefabsLevel3, _asteroidPrefabsLevel4;
    public GameObject _creditPrefab;
    public GameObject _regularCamPrefab;
    public GameObject _cameraPos;
    public GameObject _laserBeamPrefab, _rocketPrefab, _dronePrefab;
    public GameObject _wormHole;
    public GameObject _wormHoleParticles;
    public ImageTargetBehaviour _imageTargetBehaviour;
    public InterLevelScreenMediator _interLevelScreenMediator;
    public GameOverScreenMediator _gameOverScreenMediator;

    private GameObject _spaceShip;
    private GameObject _playField;
    /// <summary>
    /// Holds the score minus 13, so the starting value of -13 makes Score read 0. Score's getter
    /// and setter remove and reapply the offset.
    /// </summary>
    private int _score = -13;
    /// <summary>
    /// Per-wave totals, reset by CreateNextWave and passed to the score screen by ShowScoreResults.
    /// </summary>
    private int _levelScore, _levelCredits;
    /// <summary>
    /// Counts the waves created so far. It is incremented only after a wave's asteroids are
    /// generated, so those asteroids see the previous count.
    /// </summary>
    private int _wave = 0;
    private float _startSpeedMultiplier = 1.5f;
    /// <summary>
    /// Asteroids currently in play. The countdown only ticks while this list is non-empty, and
    /// emptying it in DeactivateAsteroid ends the wave.
    /// </summary>
    private LinkedList<GameObject> _activeAsteroids = new LinkedList<GameObject>();
    /// <summary>
    /// Full time per wave, loaded into the countdown on every respawn and every new wave.
    /// </summary>
    private TimeSpan _waveTime = TimeSpan.FromSeconds(120);
    private Observable<TimeSpan> _countdown = new Observable<TimeSpan>(TimeSpan.Zero);

    private Vector2 deleteme;

    // Singleton
    private static MainGameController _instance;

    public DateTime StartTime { get; private set; }

    public int WaveGroupSize {get{return 5;}} /// Number of waves in one wavegroup. eg: after X waves, new asteroids get born and the existing ones wax in strength
    /// <summary>
    /// C# integer division truncates toward zero, so _wave 0 gives (-1)/5 = 0 and group 1. Waves
    /// 1–5 give group 1, and waves 6–10 give group 2.
    /// </summary>
    public int WaveGroup {get{return ((_wave -1) / WaveGroupSize) + 1; }} // starts with one

    public int Score
    {
        get
        {
            return _score + 13;
        }
        set
        {
            // Adds only the change to the per-wave total. With Score at 100, setting 150 adds 50
            // to _levelScore and stores 137.
            _levelScore += value - Score;
            _score = value - 13;
        }
    }

    private void PauseButton_GotClicked()
    {
        Pause();
        MenuManager.Instance.GoToWindow(MenuManager.WindowType.SettingsWindow, true);
    }

    private void CloseButton_GotClicked()
    {
        Pause();
        MenuManager.Instance.ShowMessage("End Game", "Self-Destruct?", true, SelfDestruct, "Okay..", CancelSelfDestruct, "Wait what? No!");
    }

    private void SelfDestruct()
    {
        Resume();
        MenuManager.Instance.CloseMessage();
        if (_activeAsteroids.Count == 0)
        {
            CreateNextWave();
        }

        // Update only decrements while asteroids remain, so a wave is created first if none are
        // active. The tiny remaining time then runs out within a frame or so, exploding the ship
        // and calling GameOver(true).
        CountDown.Value = TimeSpan.FromSeconds(0.05f);
    }

    private void CancelSelfDestruct()
    {
        Resume();
        MenuManager.Instance.CloseMessage();
    }

    public void Pause()
    {
        // Pausing uses a time scale of 0.001 rather than 0, and Update's back-button check
        // recognises this state through timeScale < .1f. The guard keeps the HUD from fading out
        // again when already paused.
        if (Time.timeScale != 0.001f)
        {
            Time.timeScale = 0.001f;
            HUD.FadeOutHud(true, true);
        }
    }

    public void Resume()
    {
        HUD.FadeInHud();

        if (Time.timeScale != 1)
        {
            Time.timeScale = 1;
        }
    }

    public int Credits
    {
        get
        {
            return UserManager.Credits;
        }
        set
        {
            // Records the change in credits for the wave summary before storing the new value, and
            // plays a coin sound on every assignment.
            _levelCredits += value - UserManager.Credits;
            UserManager.Credits = value;
            SoundManager.Instance.PlayOneShot(SoundManager.SoundEffect.Coin);
        }
    }

    public int Wave { get { return _wave; } }
    public LinkedList<GameObject> ActiveAsteroids { get { return _activeAsteroids; } }

    public Observable<TimeSpan> CountDown { get { return _countdown; } }

    public static MainGameController Instance { get { return _instance; } }

    public GameObject SpaceShip { get {
        // Returns null both when the ship is missing or destroyed and when it is merely
        // deactivated.
        if(_spaceShip == null || _spaceShip.activeSelf == false)
        {
            return null;
        }
            
            return _spaceShip;
        } }
    public GameObject PlayField
    {
        get
        {
            // Created on first access, so GenerateAsteroid, RespawnSpaceship and other callers all
            // get the same object in any call order.
            if (_playField == null)
            {
                _playField = new GameObject();
                _playField.name = "PlayField";
                _playField.AddComponent<PlayField>();
            }

            return _playField;
        }
    }

    // Use this for initialization
    void Awake()
    {
        AdManager.Instance.BannerVisible = false;


        // The singleton is set first because other components read Instance.
        _instance = this;
        StartTime = DateTime.Now;

        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            {"totalInGamePlayTime", UserManager.PlayTimeTotal.ToString()},
            {"currentCredits", UserManager.Credits.ToString()},
            {"currentUpgrades", UserManager.GetCurrentUpgradesString()},
            {"unlockedUpgrades", UserManager.GetUnlockedUpgradesString()},
            { "appVersion", new TrackedBundleVersion().current.ToString() },
        };
        // Starts a timed analytics event carrying the player's totals at session start.
        FlurryAnalytics.Instance().LogTimedEvent(Analytics.PlaySessionEvent, parameters);

        // Without augmentation, a regular camera prefab is created and the main camera is attached
        // to _cameraPos at zero offset. The augmented path does the reverse in
        // InitializeVuforiaCamAsync.
        if (!ApplicationState.useAugmentation)
        {
            Instantiate(_regularCamPrefab);
            Camera.main.transform.parent = _cameraPos.transform;
            Camera.main.transform.localPosition = Vector3.zero;
            Camera.main.transform.localRotation = Quaternion.identity;
            Camera.main.clearFlags = CameraClearFlags.Color;
        }
    }
	
    public void RespawnSpaceship(bool makeInvincible=true)
    {
        Resume();
        if (_spaceShip == null)
        {
            // The first spawn instantiates the prefab and adds keyboard and touch input. Later
            // spawns reuse the same object through ActivateAndInitialize.
            _spaceShip = (GameObject) Instantiate(_spaceShipPrefab);
            _spaceShip.name = "SpaceShip";
            _spaceShip.AddComponent<KeyboardInputController>();
            _spaceShip.AddComponent<TouchInputController>();
        }
        else
        {
            _spaceShip.GetComponent<SpaceShip>().ActivateAndInitialize();
        }

        if (makeInvincible)
        {
            // Four seconds of invincibility. StartGame passes false, so the first spawn gets none.
            _spaceShip.GetComponent<SpaceShip>().InvincibilityTime = 4f;
        }

        // The SpaceShip property is null for an inactive ship, so these lines depend on the ship
        // being active after the branch above.
        SpaceShip.transform.parent = PlayField.transform;
        SpaceShip.transform.localPosition = Vector3.zero;

        _countdown.Value = _waveTime;

        if (SoundManager.Instance.PlayingTrack != SoundManager.MusicTrack.MainGameMusic)
        {
            SoundManager.Instance.PlayTrack(SoundManager.MusicTrack.MainGameMusic, 3.0f, 0, true);
        }
    }

    public void GameOver(bool timeUp=false)
    {
        // Zeroing the countdown stops Update from ticking it any further.
        _countdown.Value = TimeSpan.Zero;
        SoundManager.Instance.PlayOneShot(SoundManager.SoundEffect.FarThunder);
        SoundManager.Instance.PlayTrack(SoundManager.MusicTrack.GameOver, .25f, 0, false);
        HUD.FadeOutHud(false, true);
        _gameOverScreenMediator.ShowGameOver(timeUp);
    }

	// Use this for initialization
	void Start ()
	{
	    QualitySettings.shadowDistance = 30;

        ApplicationState.firstLaunch = false;
        ApplicationState.invitedFacebookUsers = new string[0];  // So that we ask again

        _wormHole.SetActive(ApplicationState.useAugmentation);

        // This must run before PreWarmPool and before any wave is generated, since both of those
        // index _asteroidPrefabs.
        _asteroidPrefabs = new GameObject[5][];
        _asteroidPrefabs[0] = _asteroidPrefabsLevel0;
        _asteroidPrefabs[1] = _asteroidPrefabsLevel1;
        _asteroidPrefabs[2] = _asteroidPrefabsLevel2;
        _asteroidPrefabs[3] = _asteroidPrefabsLevel3;
        _asteroidPrefabs[4] = _asteroidPrefabsLevel4;

	    if (!ApplicationState.useAugmentation)
	    {
	        // StartGame is invoked by name after 0.2 s, so renaming it breaks this call.
	        Invoke("StartGame", .2f);
	    }
	    else
	    {
            StartCoroutine(InitializeVuforiaCamAsync());
	    }

	    EventDelegate.Add(HUD.PauseButton.GetComponent<UIButton>().onClick, PauseButton_GotClicked);
	    EventDelegate.Add(HUD.CloseButton.GetComponent<UIButton>().onClick, CloseButton_GotClicked);
        HUD.SetFlipControls(UserManager.FlipControls);

        PreWarmPool();
	}

    IEnumerator InitializeVuforiaCamAsync()
    {
        // Waits frame by frame until a main camera exists, then attaches _cameraPos to it.
        while (Camera.main == null)
        {
            yield return null;
        }

        _cameraPos.transform.parent = Camera.main.transform;
        _cameraPos.transform.localPosition = Vector3.zero;
        _cameraPos.transform.localRotation = Quaternion.identity;
        Camera.main.clearFlags = CameraClearFlags.Color;
        Camera.main.GetComponent<WebCamBehaviour>().enabled = false;
    }

    void PreWarmPool()
    {
        for (int i=0; i < _asteroidPrefabs.Length; i++)
        {
            // The middle loop runs i+1 times, so level i gets i+1 pooled copies of every prefab:
            // one each for level 0, up to five each for level 4.
            for (int j = i+1; j > 0; j--)
            {
                for (int k=0; k < _asteroidPrefabs[i].Length; k++)
                {
                    Pool.Allocate(_asteroidPrefabs[i][k], "Asteroid" + i, 1);
                }    
            }
            
        }

        Pool.Allocate(_creditPrefab, "Credit", 8);
        Pool.Allocate(_laserBeamPrefab, "LaserBeam", 50);
        Pool.Allocate(_rocketPrefab, "Rocket", 12);
        Pool.Allocate(_dronePrefab, "Drone", 4);
        Pool.PreheatAllocatedMaterials();
    }

    public void StartGame()
    {
        _wormHoleParticles.SetActive(true);

        RespawnSpaceship(false);
    }

	
	// Update is called once per frame
	void Update () {

	    // The timer only runs while a wave has asteroids and time left. When it reaches zero it is
	    // clamped, the ship explodes and a time-up game over is reported.
	    if (_activeAsteroids.Count > 0 && _countdown.Value > TimeSpan.Zero)
	    {
	        _countdown.Value -= TimeSpan.FromSeconds(Time.deltaTime);
	        if (_countdown.Value <= TimeSpan.Zero)
	        {
                _countdown.Value = TimeSpan.Zero;
	            SpaceShip.GetComponent<SpaceShip>().JustExplode();
	            GameOver(true);
	        }
	    }

        // Back button
        if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Escape))
        {
            // The menu manager handles the back key first. If it doesn't, during play with the HUD
            // showing the key pauses, and while paused at 0.001 it goes back one window and
            // resumes.
            if (!MenuManager.Instance.HandleBackButton())
            {
                if (HUD.Visible && Time.timeScale == 1)
                {
                    PauseButton_GotClicked();
                }
                else
                {
                    if (Time.timeScale < .1f) // Hack for optimizing
                    {
                        MenuManager.Instance.GoBack(false);
                        Resume();
                    }
                }
            }
        }
	}

    public void CreateNextWave()
    {
        Resume();

        _levelScore = 0;
        _levelCredits = 0;
        _countdown.Value = _waveTime;

	    // The wave count is capped at 10 for sizing, and n = 16 + 240*units/19 uses integer
	    // division. Wave 0 gives 16, and wave 10 gives 16 + 126 = 142.
	    int units = Mathf.Min(_wave, 10);
        int n = 16 + (240 * units / 19);

	    // Easier tutorial
        if (UserManager.MaxWaveCompleted < 2)
        {
            n /= 3;
        }
        else if (UserManager.MaxWaveCompleted < 5)
        {
            n /= 2;
        }

        GenerateAsteroids(n);

        // Incremented after generation, so the first wave's asteroids are created with _wave 0 and
        // WaveGroup 1.
        _wave++;

        if (SoundManager.Instance.PlayingTrack != SoundManager.MusicTrack.MainGameMusic)
        {
            SoundManager.Instance.PlayTrack(SoundManager.MusicTrack.MainGameMusic, 3.0f, 0, true);
        }
    }

    public void DeactivateAsteroid(GameObject asteroid)
    {
        _activeAsteroids.Remove(asteroid);

        // Results are shown only if the ship exists and is active when the last asteroid goes.
        if (_activeAsteroids.Count == 0 && _spaceShip != null && _spaceShip.activeSelf)
        {
            // Generate wave results screen
            ShowScoreResults();
        }

    }

    public void ShowScoreResults(bool gameOver=false)
    {
        HUD.FadeOutHud(false, false);
        if(gameOver)
        {
            HUD.FadeInHeader();
        }
        // Score - _levelScore is the score before this wave. It is passed along with the time left
        // on the countdown.
        _interLevelScreenMediator.ShowScore(_levelScore, _levelCredits, Score - _levelScore, _countdown.Value, gameOver);
        if(gameOver)
        {
            if(SoundManager.Instance.PlayingTrack != SoundManager.MusicTrack.Fanfare)
            {
                SoundManager.Instance.PlayTrack(SoundManager.MusicTrack.Fanfare, 1);
            }
        }

        if (!gameOver)
        {
            SoundManager.Instance.PlayOneShot(SoundManager.SoundEffect.Victory);
        }
    }

    public void GenerateCredit(Vector3 worldPos)
    {
        // Spawns one credit per wave group, capped at five, each flying off in a random direction
        // at speed 5.
        for (int i = 0; i < Mathf.Min(WaveGroup, 5); i++)
        {
            GameObject creditGO = Pool.Get(_creditPrefab, "Credit");
            creditGO.transform.position = worldPos;

            Credit credit = creditGO.GetComponent<Credit>();
            credit.Velocity = UnityEngine.Random.onUnitSphere * 5;
        }
    }

    public GameObject GenerateAsteroid(int level)
    {
        int rand = ((int) (UnityEngine.Random.value*_asteroidPrefabs[level].Length));
        // All prefabs of a level share one pool name, so Pool.Get returns whichever pooled
        // instance of that level is on top. The chosen prefab only matters when that pool is
        // empty.
        GameObject asteroidGO = Pool.Get(_asteroidPrefabs[level][rand], "Asteroid" + level);
        asteroidGO.transform.parent = PlayField.transform;

        Asteroid asteroid = asteroidGO.GetComponent<Asteroid>();
        // Life scales with the wave group: ×1 in group 1, ×1.5 in group 2, ×2 in group 3.
        asteroid.Life *= 1 + ((WaveGroup -1)* 0.5f);

        // Registering the asteroid here lets DeactivateAsteroid later detect the end of the wave.
        _activeAsteroids.AddLast(asteroidGO);
        asteroid.DoWarp = true;
        return asteroidGO;
    }

    /// <summary>
    /// Spends the unit budget greedily from the costliest level down, where level L costs 4^(4−L)
    /// units: 256, 64, 16, 4, 1. A budget of 142 yields two level-1, three level-3 and two level-4
    /// asteroids. A budget of 16 yields a single level-2 asteroid.
    /// </summary>
    private void GenerateAsteroids(int smallAsteroidUnits)
    {
        int permitedUnits = smallAsteroidUnits;

        for (int level=0; level < 5; level++)
        {
            int units = (int)Mathf.Pow(4, 4-level);

            // The count is fixed from the budget on entering the loop. The budget shrinks per
            // asteroid, so the next level works with the remainder.
            for (int n = permitedUnits/units; n > 0; n--)
            {
                GameObject go = GenerateAsteroid(level);
                Vector3 rotSpeed = UnityEngine.Random.onUnitSphere;
                float scale = UnityEngine.Random.value;

                go.rigidbody.AddTorque(rotSpeed*scale, ForceMode.VelocityChange);
                // Tries up to 200 random spots on the outer ring until a sphere around the
                // asteroid's combined bounds overlaps no collider. If every try overlaps, the last
                // spot is kept.
                for (int tries = 0; tries < 200; tries++)
                {
                    go.transform.position = PlayField.GetComponent<PlayField>().GetRandomPositionInVicinity();
                    Bounds b = getHierarchyBounds(go).Value;

                    if (!Physics.CheckSphere(b.center, b.extents.magnitude))
                    {
                        break;
                    }
                }

                Vector3 randomTarget = PlayField.GetComponent<PlayField>().GetRandomPositionInField(.5f);
                // Aims at a random point within half the inner radius, at a speed between 0.75 and
                // 2.25 (a random 0.5–1.5, times 1.5).
                Vector3 speed = (randomTarget - go.transform.position).normalized * (UnityEngine.Random.value + .5f) * _startSpeedMultiplier;
                go.rigidbody.velocity = speed;



                permitedUnits -= units;
            }
        }
    }

    /// <summary>
    /// Merges the renderer bounds of the object and all its descendants recursively, returning null
    /// when none of them has a renderer.
    /// </summary>
    private Bounds? getHierarchyBounds(GameObject go)
    {

        Bounds? bounds = null;

        if (go.renderer != null)
        {
            bounds = go.renderer.bounds;
        }

        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            Bounds? childBound = getHierarchyBounds(child);
            if(childBound.HasValue)
            {
                if (!bounds.HasValue)
                {
                    bounds = childBound;
                }
                else
                {
                    // Encapsulate child bounds
                    Bounds b = bounds.Value;
                    // Encapsulating the child's min and max corners grows the box to cover the
                    // whole child box.
                    b.Encapsulate(childBound.Value.min);
                    b.Encapsulate(childBound.Value.max);
                    bounds = b;
                }
            }
            
        }
        return bounds;

    }

}
