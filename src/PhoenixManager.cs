/*
 * Runs a native console emulator core and draws its output into a UI RawImage. Awake initializes
 * the core, sizes a shared frame buffer and starts a high-priority worker thread. Start loads the
 * ROM from Resources, restores a save if GameSave names one, and sets State to Playing. The worker
 * then steps the core about 60 times a second and copies each frame into _BUFFER, while Update on
 * the main thread copies _BUFFER into a texture under the same lock. Pausing, rewind playback,
 * save states, input forwarding and high-score memory reads all go through the same core.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Phoenix;
using Phoenix.Machine;
using Phoenix.Machine.Genesis;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PhoenixManager : MonoBehaviour
{
  [Inject]
  GameInputController inputController;

  [Inject]
  SaveManager saveManager;

  /// <summary>
  /// Set by PlayReWindVideo; while true, Update shows rewind frames from the core instead of normal
  /// emulation output.
  /// </summary>
  private bool isPlayingRewindVideo;

  public const int TEXTURE_PIXEL_SIZE = 4;
  public const int EMULATOR_WIDTH = 320;
  public const int EMULATOR_HEIGHT = 240;
  public const int Controller_ButtonLayout_3 = 3;
  public const int Controller_ButtonLayout_6 = 6;
  private int numUpdateInput = 0;

  [DllImport("jEnesisDX")]
  private static extern void EnableSixButtonControllJenesis(bool enable);

  [DllImport("jEnesisDX")]
  private static extern void InitJenesis();

  [DllImport("jEnesisDX")]
  private static extern bool StartGameJenesis(byte[] data, int datasize);

  [DllImport("jEnesisDX")]
  private static extern void UpdateJenesis();

  [DllImport("jEnesisDX")]
  private static extern void GetFrameBufferJenesis(byte[] buffer, int width, int height);

  [DllImport("jEnesisDX")]
  private static extern void GetFirstPixelJenesis(byte[] buffer);

  [DllImport("jEnesisDX")]
  private static extern void UpdateInputJenesis(byte[] player1, byte[] player2, int numkey);

  [DllImport("jEnesisDX")]
  private static extern bool SaveGameJenesis(string filepath);

  [DllImport("jEnesisDX")]
  private static extern bool LoadGameJenesis(string filepath, int crc);

  [DllImport("jEnesisDX")]
  private static extern void ShutDownJenesis();

  [DllImport("jEnesisDX")]
  private static extern byte GetByteAtJenesis(uint address);

  [DllImport("jEnesisDX")]
  private static extern int GetValueAtJenesis(uint address, bool isShort = true, bool isDecimal = true);

  [DllImport("jEnesisDX")]
  private static extern void EnableSoundJenesis(bool enable);

  [DllImport("jEnesisDX")]
  private static extern bool GetFrameRewindBufferJenesis(byte[] buffer, int width, int height);

  [DllImport("jEnesisDX")]
  private static extern void LoadGameReWindStateJenesis();

  [DllImport("jEnesisDX")]
  private static extern void SetupGameReWindStateJenesis(int second);

  [DllImport("jEnesisDX")]
  private static extern void UpdateContext(bool focusStatus);

  //num FPS
  private int PHOENIX_TARGET_FPS = 60;

  public void PlayReWindVideo() {
    isPlayingRewindVideo = true;
  }

  public RawImage mainTexture;
  public Text txtFPS;

  public bool isUsingClassicFilter;
  private Texture2D curTexture;

  const int TARGET_FPS_HIGH = 60;
  const int TARGET_FPS_MED = 45;
  const int TARGET_FPS_LOW = 30;
  int WRAPPER_TARGET_FPS = 0;

  public enum ConsoleState { Idle, Initing, Playing, Pausing, Shutdowning }
  public ConsoleState State { get; internal set; }

  /// <summary>
  /// Guards the core and _BUFFER between the worker thread and the main thread; stepping, frame
  /// copies and rewind calls all take it.
  /// </summary>
  private object lockPhoenixObj = new object();

  private byte[] _BUFFER;
  private bool phoenixThreadShouldStop;
  private Thread phoenixThread;
  /// <summary>
  /// Set from application focus and independent of State, so losing focus stops stepping without
  /// changing State.
  /// </summary>
  private bool isPaused;
  private GameManager gameManager;

  /// <summary>
  /// When false, no thread is started and Update steps the core once per rendered frame.
  /// </summary>
  bool usePhoenixThread = true;

  void Awake() {
    State = ConsoleState.Initing;

    if (usePhoenixThread) {
      WRAPPER_TARGET_FPS = GetCappedFPS();
      PhoenixDebug.LogError("TARGET FPS = " + WRAPPER_TARGET_FPS);
      Application.targetFrameRate = WRAPPER_TARGET_FPS;
    }
    else {
      WRAPPER_TARGET_FPS = 65;
      Application.targetFrameRate = 65;
    }

    var config = new Configurator();

    config.SetPlayerKeys(KEY_DEFAULT_A, KEY_DEFAULT_B);
    InitJenesis();

      int width = nextPowerOfTwo(EMULATOR_WIDTH);
      int height = nextPowerOfTwo(EMULATOR_HEIGHT);

    // With 320x240 the padded size is 512x256, so the buffer holds 512 * 4 * 256 = 524288 bytes.
    // Applying nextPowerOfTwo again to values that are already powers of two leaves them
    // unchanged.
    _BUFFER = new byte[nextPowerOfTwo(width) * TEXTURE_PIXEL_SIZE * nextPowerOfTwo(height)];

    phoenixThreadShouldStop = false;

    if (usePhoenixThread) {
      phoenixThread = new Thread(PhoenixUpdate);

      phoenixThread.Priority = System.Threading.ThreadPriority.Highest;
      phoenixThread.Start();
    }

    inputController.enabled = true;
    // Every input change is pushed to the core through CBInputHasChange rather than being polled
    // each frame.
    inputController.SetCBInputHasChange(CBInputHasChange);

    if (InControl.TouchManager.Instance != null) {
      InControl.TouchManager.Instance.enableControlsOnTouch = true;
    }

    gameManager = GameObject.FindObjectOfType<GameManager>();
    saveManager.phoenixManager = this;
  }

  public void CBInputHasChange() {
    // The key count for both players is taken from player 1's array.
    UpdateInputJenesis(inputController.PlayerKeys[0], inputController.PlayerKeys[1], inputController.PlayerKeys[0].Length);

  }

  private int[] KEY_DEFAULT_A = {
                  'a',
                  's',
                  'd',
                  'q',  //A
					         'w',	// B
					         'e',	// C
					         '\r',	// START
					         'm',	// MODE
					         273,	// UP
					         274,	// DOWN
					         276,	// LEFT
					         275	// RIGHT
          };
  private int[] KEY_DEFAULT_B = {
                  127,	//DEL
					        279,	// END
					        281,	// PAGE DOWN 
					        277,	// [-]
					        278,	// HOME
					        280,	// PAGE UP
					        256,	// [0]
					        269,	// [7]
					        264,	// [4]
					        258,	// [2]
					        260,	// [1]
					        262	// [3]
          };
  void OnDestroy() {
    // The flag is read by the thread loop; the core is shut down only after the thread has left
    // its current step and ended.
    phoenixThreadShouldStop = true;
    if (phoenixThread != null) {
      phoenixThread.Join();
    }
    ShutDownJenesis();
  }

  /// <summary>
  /// Worker loop that paces emulation to PHOENIX_TARGET_FPS. Each pass measures its own run time,
  /// sleeps for whatever is left of the frame budget, and carries any overrun into the next pass so
  /// the average rate catches up. It also builds the FPS text that Update shows.
  /// </summary>
  void PhoenixUpdate() {
    try {
      startTime = System.DateTime.UtcNow.Ticks;
      fpsCounter = 0;
      oldFpsCounter = 0;
      // At 60 FPS the budget is 1000 / 60 ≈ 16.67 ms, or 166666 ticks.
      long updateDuration = (long)((1000f / PHOENIX_TARGET_FPS) * TimeSpan.TicksPerMillisecond);
      long slowDownDuration = (long)((1000f / (PHOENIX_TARGET_FPS + 2)) * TimeSpan.TicksPerMillisecond);
      long lastOverTime = 0;
      int continuousOverTime = 0;
      int continuousOnTimeTick = 0;
      bool isRoomForSlowDown = false;

      while (!phoenixThreadShouldStop) {
        fpsCounter++;

        var starttick = System.DateTime.UtcNow.Ticks;

        // The framebuffer is copied only after Update has created curTexture, so frames before
        // that are emulated but not captured. The step holds the lock the main thread takes to
        // read _BUFFER and call the core.
        if (!isPaused && State == ConsoleState.Playing) {
          lock (lockPhoenixObj) {
            UpdateJenesis();
            if (curTexture != null) {
              GetFrameBufferJenesis(_BUFFER, nextPowerOfTwo(EMULATOR_WIDTH),
                nextPowerOfTwo(EMULATOR_HEIGHT));
            }
          }
        }

        var endTick = System.DateTime.UtcNow.Ticks;
        // Subtracting lastOverTime adds the previous overrun. A 20 ms pass leaves lastOverTime at
        // about -3.33 ms, so a following 10 ms pass counts as 13.33 ms and sleeps only about 3.33
        // ms.
        var totalTimer = endTick - starttick - lastOverTime;

        // Sleeps only when at least 1 ms remains; a smaller remainder goes to the else branch and
        // is carried forward like an overrun.
        if (updateDuration - totalTimer >= TimeSpan.TicksPerMillisecond) {
          continuousOverTime = 0;
          System.Threading.Thread.Sleep(new System.TimeSpan(updateDuration - totalTimer));

          lastOverTime = 0;

          continuousOnTimeTick++;
          if (continuousOnTimeTick >= 3) {
            continuousOnTimeTick = 0;
            isRoomForSlowDown = true;
          }
          else {
            isRoomForSlowDown = false;
          }
        }
        else {
          continuousOnTimeTick = 0;
          continuousOverTime++;
          lastOverTime = updateDuration - totalTimer;
          // After more than five overruns in a row the carried time is dropped, so a long slow
          // stretch does not keep shortening the sleeps that follow.
          if (continuousOverTime > 5) {
            lastOverTime = 0;
            continuousOverTime = 0;
          }
          isRoomForSlowDown = lastOverTime < 0;
        }
        tmpFpsMessage = "FrameTime: " + (totalTimer / TimeSpan.TicksPerMillisecond) + "\nCAP: " + WRAPPER_TARGET_FPS + "\n<color=magenta>E-FPS: " + oldFpsCounter + "</color>";
        // Built in a temporary string and assigned in one step, so Update reads either the old
        // message or the new one.
        fpsMessage = tmpFpsMessage;
        // Once a second the pass count becomes the displayed E-FPS and the counter restarts.
        if (new System.TimeSpan(System.DateTime.UtcNow.Ticks - startTime).TotalSeconds >= 1f) {
          startTime = System.DateTime.UtcNow.Ticks;
          oldFpsCounter = fpsCounter;
          fpsCounter = 0;
        }
      }

      // Reached only after the stop flag is set; an exception skips these assignments and is only
      // logged.
      State = ConsoleState.Shutdowning;
      State = ConsoleState.Idle;
    } catch (System.Exception ex) {

      UnityEngine.Debug.LogException(ex);
    }
  }

  void Start() {
    var savedROM = Resources.Load<TextAsset>("RevengeOfShinobi");
    var rom = savedROM.bytes;
    Debug.Log("Data: " + rom.Length);
    StartGameJenesis(rom, rom.Length);

    // The save named by GameSave is loaded after the ROM has started, and the path is then cleared
    // so it is used only once.
    if (!string.IsNullOrEmpty(GameSave.Instance.CurFilePath)) {
      LoadGame(GameSave.Instance.CurFilePath);
      GameSave.Instance.CurFilePath = null;
    }

    PhoenixDebug.Log("PHX - SOUND = " + gameManager.SOUND_ENABLE);
    EnableSoundJenesis(gameManager.SOUND_ENABLE);
    // Enable replay game, ahead of 15 second
    SetupGameReWindStateJenesis(15);

    // Only from here does the worker start stepping and Update start drawing.
    State = ConsoleState.Playing;
  }

  void Update() {
    // While the core keeps returning rewind frames, each one is drawn and the rest of Update is
    // skipped. When the core returns false, the rewind state is loaded and the game is resumed,
    // which takes effect only if State is Pausing.
    if (isPlayingRewindVideo) {
      PhoenixDebug.Log("PhoenixManager:: isPlayingRewindVideo = true");
      lock (lockPhoenixObj) {
        if (GetFrameRewindBufferJenesis(_BUFFER, nextPowerOfTwo(EMULATOR_WIDTH),
                  nextPowerOfTwo(EMULATOR_HEIGHT))) {
          curTexture.LoadRawTextureData(_BUFFER);
          curTexture.Apply();
          return;
        }
        else
          isPlayingRewindVideo = false;
      }

      if (!isPlayingRewindVideo) {
        lock (lockPhoenixObj) {
          LoadGameReWindStateJenesis();
        }
        PhoenixDebug.Log("PhoenixManager:: LoadGameReWindStateJenesis is done !!!");
        ResumeGame();
      }
    }

    // Nothing is drawn outside Playing, so a paused game keeps its last texture.
    if (State != ConsoleState.Playing) return;

    if (Input.GetKeyDown(KeyCode.P)) {
      SetClassicFilterMode(!isUsingClassicFilter);
    }

    if (!usePhoenixThread) {
      long starttick = System.DateTime.UtcNow.Ticks;
      fpsCounter++;
      UpdateJenesis();
      if (curTexture != null) {
        GetFrameBufferJenesis(_BUFFER, nextPowerOfTwo(EMULATOR_WIDTH),
          nextPowerOfTwo(EMULATOR_HEIGHT));

        curTexture.LoadRawTextureData(_BUFFER);
      }

      var totalTimer = System.DateTime.UtcNow.Ticks - starttick;
      fpsMessage = "FrameTime: " + (totalTimer / TimeSpan.TicksPerMillisecond) +
        "\nCAP: " + WRAPPER_TARGET_FPS + "\nE-FPS: " + oldFpsCounter + "</color>";
      if (new System.TimeSpan(System.DateTime.UtcNow.Ticks - startTime).TotalSeconds >= 1f) {
        startTime = System.DateTime.UtcNow.Ticks;
        oldFpsCounter = fpsCounter;
        fpsCounter = 0;
      }
    }

    // The texture is created on the first Playing frame at the padded 512x256 size, and until it
    // exists the worker does not copy frames into _BUFFER. The filter choice comes from
    // PlayerPrefs, where a missing key means point filtering.
    if (curTexture == null) {
      var textureWidth = nextPowerOfTwo(EMULATOR_WIDTH);
      var textureHeight = nextPowerOfTwo(EMULATOR_HEIGHT);
      curTexture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGBA32, false);
      mainTexture.texture = curTexture;
      isUsingClassicFilter = PlayerPrefs.GetInt("key_classic_filter", 1) == 1 ? true : false;
      SetClassicFilterMode(isUsingClassicFilter);
      mainTexture.uvRect = new Rect(mainTexture.uvRect.x, -0.125f,
        mainTexture.uvRect.width, mainTexture.uvRect.height);
    }
    // The copy from _BUFFER runs under the lock so a frame the worker is still writing is not
    // uploaded; Apply runs after the lock is released.
    lock (lockPhoenixObj) {
      curTexture.LoadRawTextureData(_BUFFER);
    }
    curTexture.Apply();
    if (txtFPS.isActiveAndEnabled) {
      txtFPS.text = fpsMessage;
    }
  }

  public void SetInputControllerStatus(bool status) {
    inputController.enabled = status;
  }

  public int GetCappedFPS() {
    return TARGET_FPS_HIGH;
  }

  public void SetFPS(int fps) {
    Application.targetFrameRate = fps;
    PhoenixDebug.Log("PHX - FPS = " + fps);
  }

  public byte[] GetRawImgData() {
    // Sized for the unpadded 320x240 frame: 320 * 240 * 4 = 307200 bytes.
    var pixels = new byte[EMULATOR_WIDTH * EMULATOR_HEIGHT * TEXTURE_PIXEL_SIZE];
    GetFrameBufferJenesis(pixels, EMULATOR_WIDTH, EMULATOR_HEIGHT);
    return pixels;
  }

  /// <summary>
  /// Returns the value itself when it is already a power of two, otherwise the next one up: 320
  /// gives 512, and 240 gives 256.
  /// </summary>
  private int nextPowerOfTwo(int value) {
    if (Mathf.IsPowerOfTwo(value)) {
      return value;
    } else {
      return Mathf.NextPowerOfTwo(value);
    }
  }

  public void SetClassicFilterMode(bool enabled) {
    if (enabled) {
      isUsingClassicFilter = enabled;
      mainTexture.texture.filterMode = FilterMode.Point;
    }
    else {
      isUsingClassicFilter = enabled;
      mainTexture.texture.filterMode = FilterMode.Bilinear;
    }
  }

  /// <summary>
  /// The core's success flag is passed to callback when one is given.
  /// </summary>
  public void SaveGame(string filePath, SaveStateCompleted callback) {
    var status = SaveGameJenesis(filePath);
    if (callback != null) {
      callback(status);
    }
  }

  public void LoadGame(string filePath) {
    var CRC = 0;
    LoadGameJenesis(filePath, CRC);
  }

  /// <summary>
  /// PauseGame and ResumeGame only switch between Playing and Pausing, so calls in any other state
  /// do nothing; resuming also reapplies the sound setting to the core.
  /// </summary>
  public void PauseGame() {
    if (State == ConsoleState.Playing) {
      State = ConsoleState.Pausing;
    }
  }

  public bool IsPauseGame() {
    return (State == ConsoleState.Pausing);
  }

  public void ResumeGame() {
    if (State == ConsoleState.Pausing) {
      State = ConsoleState.Playing;
      PhoenixDebug.Log("PHX - SOUND = " + gameManager.SOUND_ENABLE);
      EnableSoundJenesis(gameManager.SOUND_ENABLE);
    }
  }

  /// <summary>
  /// Get the local genesis high score by accessing memory address.
  /// Currently this function can be called with state Playing & Pausing.
  /// Should not do with other state (Begin, other)
  /// </summary>
  /// <returns>The local genesis high score.</returns>
  public int GetLocalGenesisHighScore() {
    // Returns 0 in any other state, or when the memory read throws.
    if (State == ConsoleState.Playing || State == ConsoleState.Pausing) {
      try {
        return GetValueAtJenesis(GameConfigs.hiScoreAddress, false, GameConfigs.isDecimal);
      }
      catch (System.Exception) {
      }
    }
    return 0;
  }

  public void AudioSessionInterruptionBegan(string empty) {
  }

  public void AudioSessionInterruptionEnd(string empty) {
  }

  private Int64 startTime;
  private int fpsCounter;
  private int oldFpsCounter;
  private string fpsMessage = string.Empty;
  private string tmpFpsMessage = string.Empty;

  void UpdateStartButton() {
    if (!GameConfigs.useDynamicStartButton || GameConfigs.actionModeList == null || GameConfigs.actionModeList.Count == 0)
      return;

    if (State == ConsoleState.Playing) {
      try {
        // The byte at gameModeAddress is looked up in actionModeList; a mode not in the list sets
        // useOnlyMode. Read errors are ignored.
        var gameMode = GetByteAtJenesis(System.Convert.ToUInt32(GameConfigs.gameModeAddress));
        var useOnlyMode = GameConfigs.actionModeList.IndexOf(gameMode) < 0;
        inputController.UpdateStartButton(useOnlyMode);
      }
      catch (System.Exception) {

      }
    }
  }

  private void OnApplicationFocus(bool focusStatus) {
    isPaused = !focusStatus;
  }

  public void SetButtonLayout(int buttonLayout) {
    // A layout of 6 enables the six-button controller; any other value, including 3, disables it.
    EnableSixButtonControllJenesis(buttonLayout == Controller_ButtonLayout_6 ? true : false);
  }
}
