/*
 * Runs a round of the ball game. It starts or restores the round, builds rows of balls one line at
 * a time, eases the camera up after the newest row and settles results when the round ends. Start
 * must run first: it sets the static Instanse and creates the two machines that Update ticks each
 * frame. BeginGame or Deserialize then fills _randoms, _prevLine and _prevTypes, which AppendLine
 * and CreateBall read and update as each row is built. Serialize and Deserialize carry the same
 * fields, so a restored round keeps its row parity, line count and dark-ball quota.
 */
using Assets.Game.Contracts;
using Assets.Game.Enums;
using Assets.Game.Enviroments;
using Assets.Game.Queue;
using System;
using System.Collections.Generic;
using Assets.Game.Contracts.Serialize;
using Assets.Game.Machines;
using Assets.Game.Machines.Base;
using Assets.Game.Tools;
using Assets.Game.UI;
using Assets.Game.UI.Animations;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames;
using UnityEngine;
using Random = UnityEngine.Random;

public class BallContainer : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it points at the most recently started container.
    /// </summary>
    public static BallContainer Instanse;

    private Transform _tr;
    private bool _isGameBegin;

    public static Color[] InnerColor = new[]
    {
        new Color(25F / 255, 34F / 255, 0 / 255),
        new Color(9F / 255, 0 / 255, 79F / 255),
        new Color(45F / 255, 20F / 255, 0 / 255),
        new Color(62F / 255, 0 / 255, 0 / 255),
        new Color(47F / 255, 1F / 255, 45F / 255),
        new Color(32F / 255, 30F / 255, 8F / 255),
        new Color(32F / 255, 32F / 255, 32F / 255),
        Color.black
    };

    /// <summary>
    /// Y of the newest row, set by IncrementYPosition. It stays -1 until the first row is placed,
    /// and the camera-follow logic reads it.
    /// </summary>
    private float _currentYPosition = -1;
    /// <summary>
    /// The balls of the last row built; at most seven of the eight slots are used.
    /// </summary>
    private Ball[] _prevLine = new Ball[8];
    /// <summary>
    /// TypeIds of the last row built, with 7 (the type CreateBall gives dark balls) where a slot is
    /// empty; passed to NextTypeId for a level's opening rows.
    /// </summary>
    private int[] _prevTypes = new int[8];

    /// <summary>
    /// Index 0 generates Queue balls and index 1 Game balls. CreateBall indexes this array by
    /// (byte)state, so the order must match the BallState values; Dark balls never reach it.
    /// </summary>
    private RandomBalls[] _randoms;
    
    private List<MachineBase> _machines = new List<MachineBase>();
    private SpecBallMachine _specBallTickMachine;
    private DestroyBallMachine _destroyBallMachine; 

    /// <summary>
    /// Whether the next row holds seven balls instead of six; AppendLine flips it after every row,
    /// so rows alternate.
    /// </summary>
    private bool _isSeven;
    private int _blackBallsCount;
    private int _maxBlackBallsCount;

    /// <summary>
    /// Returns true when every non-null ball either came from the queue or has TypeId 7, so a board
    /// holding only dark balls counts as empty.
    /// </summary>
    public static bool IsBallsEmpty()
    {
        for (int i = 0; i < BallCollection.Balls.Length; i++)
        {
            var ball = BallCollection.Balls[i];
            if (ball != null && !ball.IsFromQueue && ball.TypeId != 7)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsGameBegin
    {
        // Reads false while BallCollection is frozen even after the round has begun; the setter
        // stores only the raw flag.
        get { return _isGameBegin && !BallCollection.IsFreeze; }
        set { _isGameBegin = value; }
    }

    public int MaxLineCount = 12;
    public int LineIndex = 0;

    public GameObject BallPrefub;
    public float StartY;
    public int BallSize;
    public float CameraSpeed;
    public ExplosionContainer Explosions;
    public Material[] BallMaterials;
    public Material BombCheck, BombUncheck;
    public Material ElectroCheck, ElectroUncheck;
    public Mesh SimpleMesh, SpecialMesh;

    public Transform CameraTr;
    public PointBar PointBar;
    public Canvas Canv;

    public Sprite[] BallSprites;
    public Sprite BombSpriteOn, BombSpriteOff;
    public Sprite ElectoSpriteOn, ElectoSpriteOff;

    public Color[] Colors = new[]
    {
        Color.green,
        new Color(69F / 255, 69F / 255, 1F),
        new Color(1, 140F / 255, 0/ 255),
        Color.red,
        Color.magenta,
        Color.yellow,
        Color.white,
        Color.black,
        Color.gray,
        new Color( 159F / 255, 121F / 255, 238F / 255),
        Color.gray
    };
    public Color[] ShadowColors = new[]
    {
        Color.green,
        new Color(69F / 255, 69F / 255, 1F),
        new Color(1, 140F / 255, 0/ 255),
        Color.red,
        Color.magenta,
        Color.yellow,
        Color.white,
        Color.black,
        Color.gray,
        new Color( 159F / 255, 121F / 255, 238F / 255),
        Color.gray
    };

    /// <summary>
    /// The order in which the machines are added sets the order Update ticks them: the spec-ball
    /// machine first, then destruction.
    /// </summary>
    private void Start()
    {
        Instanse = this;
        GamePrefs.Init();
        AdHelper.Init();
        _tr = gameObject.transform;

        _machines.Clear();
        _specBallTickMachine = new SpecBallMachine();
        _destroyBallMachine = new DestroyBallMachine();

        _machines.Add(_specBallTickMachine);
        _machines.Add(_destroyBallMachine);
        IsGameBegin = false;
    }

    public void Deserialize(SaveGameInfo info)
    {
        CameraTr.position = info.CameraPosition;
        // PrevLine entries are ids into BallCollection.Balls, with -1 for an empty slot, so the
        // balls must be restored before the loop below resolves them.
        BallCollection.Deserialize(info, _tr, BallSize);
        _currentYPosition = info.CurrentYPosition;
        _isSeven = info.IsSeven;
        _blackBallsCount = info.BlackBallsCount;
        _maxBlackBallsCount = info.MaxBlackBallsCount;
        MaxLineCount = info.MaxLineCount;
        LineIndex = info.LineIndex;
        GamePrefs.SelectedLevel = info.LevelIndex;

        for (var i = 0; i < _prevTypes.Length; i++)
        {
            _prevTypes[i] = info.PrevTypes[i];
        }
        for (int i = 0; i < _prevLine.Length; i++)
        {
            _prevLine[i] = info.PrevLine[i] == -1 ? null : BallCollection.Balls[info.PrevLine[i]];
        }

        // Always sized 2; only as many entries as the save holds are filled.
        _randoms = new RandomBalls[2];
        for (var i = 0; i < info.Randoms.Count; i++)
        {
            _randoms[i] = RandomBalls.Deserialize(info.Randoms[i]);
        }
        PointBar.Deserialize(info);
        QueueBoard.Instanse.Deserialize(info);

        QueueBoard.Instanse.SkipClick = true;
        FrameCanvasSystem.Instanse.ShowGameForm();
        GameFrame.Instanse.RefreshLevelIndex();
        AdHelper.ShowInterstetial();
        IsGameBegin = true;
    }

    /// <summary>
    /// Mirrors Deserialize, storing ball references as Id or -1. _randoms must already be set by
    /// BeginGame or Deserialize, because every entry is serialized.
    /// </summary>
    public SaveGameInfo Serialize()
    {
        var info = new SaveGameInfo
        {
            CurrentYPosition = _currentYPosition,
            PrevTypes = new List<int>(_prevTypes),
            IsSeven = _isSeven,
            BlackBallsCount = _blackBallsCount,
            MaxBlackBallsCount = _maxBlackBallsCount,
            MaxLineCount = MaxLineCount,
            LineIndex = LineIndex,
            CameraPosition = CameraTr.position,
            LevelIndex = GamePrefs.SelectedLevel
        };

        info.PrevLine = new List<int>();
        for (var i = 0; i < _prevLine.Length; i++)
        {
            info.PrevLine.Add(_prevLine[i] == null ? -1 : _prevLine[i].Id);
        }

        info.Randoms = new List<RandomInfo>();
        for (var i = 0; i < _randoms.Length; i++)
        {
            info.Randoms.Add(_randoms[i].Serialize());
        }

        BallCollection.SerializeTo(info);
        PointBar.SerializeTo(info);
        QueueBoard.Instanse.SerializeTo(info);

        return info;
    }

    public void BeginGame(bool isFromLevels = false)
    {
        IsGameBegin = true;
        // Random.Range(0, 10) yields 0..9. Past level 14 with more than four wins, there is a
        // 5-in-10 chance of a limit of 4. Otherwise levels below 3, or a 2-in-10 roll, give 2, and
        // anything else gives 3. A start from the level list then has a further 5-in-10 chance of
        // being forced to 2.
        if (GamePrefs.SelectedLevel > 14 && GamePrefs.WinCount > 4 && Random.Range(0, 10) < 5)
        {
            BallCollection.MaxLastTypeIdCount = 4;
        }
        else if (GamePrefs.SelectedLevel < 3 || Random.Range(0, 10) < 2)
        {
            BallCollection.MaxLastTypeIdCount = 2;
        }
        else
        {
            BallCollection.MaxLastTypeIdCount = 3;
        }
        if (isFromLevels && Random.Range(0, 10) < 5)
        {
            BallCollection.MaxLastTypeIdCount = 2;
        }

        if (_destroyBallMachine != null)
        {
            _destroyBallMachine.OnStartGame();
        }

        Physics2D.gravity = new Vector2(0, 26);

        // Type 7 in every slot makes the first row see only empty neighbours.
        for (int i = 0; i < _prevLine.Length; i++)
        {
            _prevLine[i] = null;
            _prevTypes[i] = 7;
        }

        FrameCanvasSystem.Instanse.ShowGameForm();
        var levelId = GamePrefs.SelectedLevel;

        _randoms = new RandomBalls[2];
        _randoms[1] = new RandomBalls(levelId, BallState.Game, null);
        _randoms[0] = new RandomBalls(levelId, BallState.Queue, new RandomBalls(levelId, BallState.Game, null));
        _currentYPosition = -1;
        LineIndex = 0; 
        var level = GamePrefs.GetLevel(levelId);
        // Seeding with levelId makes the count repeatable per level. Next(11, 17) gives 11..16, so
        // a level with 5 rows gets 16 to 21 lines; levels below 14 are fixed at 10.
        MaxLineCount = new System.Random(levelId).Next(11, 17) + level.Rows.Count;
        if (levelId < 14)
        {
            MaxLineCount = 10;
        }
        
        // With rows alternating from this start, the last preset row always has seven balls. With
        // 3 rows the widths run 7,6,7; with 2 rows they run 6,7.
        _isSeven = level.Rows.Count % 2 == 1;

        for (int i = 0; i < level.Rows.Count; i++)
        {
            AppendLine(true, level.Rows[i]);
        }

        CameraTr.position = new Vector3(0, 0, -100);

        // Treats the rows still to come as half six-ball and half seven-ball rows. For example,
        // with 10 lines and 4 preset rows, rowMid is 3 and the maximum is 18 + 21 + BallCount.
        var rowMid = (MaxLineCount - level.Rows.Count) / 2F;
        var scoreMax = Convert.ToInt32(rowMid * 6) + Convert.ToInt32(rowMid * 7) + level.BallCount;
        _blackBallsCount = 0;
        _maxBlackBallsCount = Convert.ToInt32(GamePrefs.CurrentBlackBallCount);
        PointBar.BeginGame(scoreMax, isFromLevels);
        QueueBoard.Instanse.InitQueue();
        GameFrame.Instanse.RefreshLevelIndex();
        GamePrefs.DeleteSavedGame();
        AdHelper.ShowInterstetial();
    }

    public void OnGameEnd()
    {
        BallCollection.RenderAllAsDead();
        if (QueueBoard.Instanse != null)
        {
            QueueBoard.Instanse.Launcher.RayEnd();
        }
        if(ComboBehaviour.Instanse != null)
        {
            ComboBehaviour.Instanse.Stop();
        }
        if(Modifier.Instanse != null)
        {
            Modifier.Instanse.Stop();
        }
    }

    public void EndGame(bool isLose = false)
    {       
        OnGameEnd();
        IsGameBegin = false;
        GamePrefs.DeleteSavedGame();

        // A loss, or a finish with no stars, raises CurrentForceMax by 1 and lowers the black-ball
        // count by 0.5 (a roll of 5..9, half the time) or else by 0.2.
        if (isLose || PointBar.StarCount == 0)
        {
            GamePrefs.CurrentForceMax++;
            if(Random.Range(0, 10) > 4)
            {
                GamePrefs.CurrentBlackBallCount -= 0.5f;
            }
            else
            {
                GamePrefs.CurrentBlackBallCount -= 0.2f;
            }
            FadeAnimation.Instanse.ShowLoseForm();
        }
        else
        {
            // The fraction is score over MaxBallCount; the score is cast to float so it is not
            // truncated by integer division.
            GamePrefs.AppendResult(GamePrefs.SelectedLevel, PointBar.ScoreModifier, (float)PointBar.Score / PointBar.MaxBallCount);
            // A three-star win extends the WinCount streak that BeginGame checks; any other win
            // resets it.
            GamePrefs.CurrentBlackBallCount += 0.2f;
            if (PointBar.StarCount == 3)
            {
                GamePrefs.WinCount++;
            }
            else
            {
                GamePrefs.WinCount = 0;
            }
            // Past level 14, three stars have a 6-in-10 chance of lowering CurrentForceMax by 0.7,
            // and fewer stars raise it by 0.25.
            if (GamePrefs.SelectedLevel > 14)
            {
                if (PointBar.StarCount == 3)
                {
                    if (Random.Range(0, 10) < 6)
                    {
                        GamePrefs.CurrentForceMax -= 0.7f;
                    }
                }
                else
                {
                    GamePrefs.CurrentForceMax += 0.25F;
                }
            }
            FadeAnimation.Instanse.ShowWinForm();
        }
    }

    /// <summary>
    /// False while the main shaker is shaking; otherwise true once the newest row's Y reaches the
    /// camera's Y plus StartY.
    /// </summary>
    public bool IsCameraPositionChange()
    {
        if (CameraShake.CameraShaker.IsShake)
        {
            return false;
        }
        return _currentYPosition >= CameraTr.position.y + StartY;
    }

    private void SetCameraPosition(bool isLerp)
    {
        if (IsCameraPositionChange())
        {
            var pos = CameraTr.position;
            // Moves a CameraSpeed * deltaTime fraction of the remaining distance each frame, so
            // the camera eases toward a point two ball sizes above the row's offset height.
            CameraTr.position = Vector3.Lerp(CameraTr.position, new Vector3(pos.x, _currentYPosition - StartY + BallSize * 2, pos.z),
                CameraSpeed * Time.deltaTime);
        }
    }

	private void FixedUpdate()
	{
        if(QueueBoard.Instanse.IsBallReady)
		{
            // The acceleration is normalized, so its x lies in -1..1 and the sideways gravity in
            // -26..26, while the vertical part stays at 26.
            float gravityX = Input.acceleration.normalized.x * 26f;
            Physics2D.gravity = new Vector2(gravityX, 26);
		}
	}

    private void Update()
    {
        try
        {
            BallCollection.NextInit();
            SetCameraPosition(true);

            // Read once so every machine sees the same time this frame.
            var date = DateTime.Now;
            for (int i = 0; i < _machines.Count; i++)
            {
                _machines[i].OnUpdate(date);
            }
        }
        catch (Exception exc)
        {
            Debug.Log(exc.Message);
        }
    }

    public void TryAppendToDelete(int count, Ball ball)
    {
        // Only groups of three or more queue the ball for destruction.
        if (count > 2)
        {
            _destroyBallMachine.AppendToDestroy(ball);
        }
    }

    public void AppendExplosion(Vector3 pos, SpecState spec)
    {
        Explosions.Explosion(spec, pos);
    }

    public bool IsPressVisible()
    {
        // Once true, AppendLine makes every new ball dark, and CreateBall passes the flag to
        // NextTypeId.
        return LineIndex >= MaxLineCount;
    }

    public void AppendLine(bool isBegin = false, byte[] row = null)
    {
        IncrementYPosition();
        var maxCount = _isSeven ? 7 : 6;
        // Centres the row on x = 0. For seven balls of size 2 the first x is -7 + 1 = -6, giving
        // -6..6. BallSize / 2 is integer division.
        float posX = maxCount * BallSize / -2F + BallSize / 2;
        // Every previous-row ball is released from kinematic before any of them runs
        // CheckKineticBalls, so each check sees the whole row already released.
        for (int i = 0; i < _prevLine.Length; i++)
        {
            if (_prevLine[i] != null)
            {
                _prevLine[i].SetAsKinematic(false, false);
            }            
        }
        for (int i = 0; i < _prevLine.Length; i++)
        {
            if (_prevLine[i] != null)
            {
                _prevLine[i].CheckKineticBalls();
            }            
            _prevLine[i] = null;
        }

        for (int i = 0; i < maxCount; i++)
        {
            if (i > 0)
            {
                // Slot i-1 already holds this row's new ball, so before ball i is created the
                // generator sees its new left neighbour, while slots from i on still hold the
                // previous row's types.
                if (_prevLine[i-1] != null)
                {
                    _prevTypes[i-1] = _prevLine[i-1].TypeId;
                }
                else
                {
                    _prevTypes[i-1] = 7;
                }
            }
            // In normal play row is null and every slot gets a ball; a level row places one only
            // where its byte is 1, and it needs at least maxCount entries.
            if (row == null || row[i] == 1)
            {
                var state = BallState.Game;
                if (LineIndex >= MaxLineCount)
                {
                    state = BallState.Dark;
                }
                // This random dark ball needs quota left, LineIndex * 2.5 above MaxLineCount (with
                // 20 lines that starts at index 9) and a 1-in-9 roll.
                if (_blackBallsCount < _maxBlackBallsCount && LineIndex * 2.5F > MaxLineCount && Random.Range(0, 9) == 5)
                {
                    state = BallState.Dark;
                    _blackBallsCount++;
                }
                var ball = CreateBallInContainer(new Vector3(posX, _currentYPosition, 0), state, SpecState.Simple, isBegin ? _prevTypes : null, i);
                ball.SetAsKinematic(true, false);
                _prevLine[i] = ball;
            }
            else
            {
                _prevLine[i] = null;
            }

            posX += BallSize;
        }

        // The loop records only slot i-1, so the last slot is stored here.
        if (_prevLine[maxCount-1] != null)
        {
            _prevTypes[maxCount-1] = _prevLine[maxCount-1].TypeId;
        }
        else
        {
            _prevTypes[maxCount-1] = 7;
        }

        _isSeven = !_isSeven;
    }

    public Ball CreateBallInContainer(Vector3 pos, BallState state, SpecState specState, int[] types, int index)
    {
        return CreateBall(pos, _tr, state, specState,types, index);
    }

    public Ball CreateBall(Vector3 pos, Transform parent, BallState state, SpecState specState, int[] types, int index)
    {
        var ball = BallCollection.Create(state, true);
        // Dark balls get type 7 without consulting any generator. Each TypeId indexes
        // BallMaterials, Colors and ShadowColors, so every type produced needs an entry in all
        // three.
        if (state == BallState.Dark)
        {
            ball.TypeId = 7;
        }
        else
        {
            ball.TypeId = _randoms[(byte) state].NextTypeId(IsPressVisible(), types, index);
        }
        ball.SetPosition(parent, pos, BallSize, BallMaterials[ball.TypeId], Colors[ball.TypeId], ShadowColors[ball.TypeId], specState);
        return ball;
    }

    private void IncrementYPosition()
    {
        // The row step is the height of an equilateral triangle of side BallSize, giving hexagonal
        // packing: size 2 yields sqrt(4 - 1) ≈ 1.73. LineIndex is read before the increment, so
        // the first row sits at StartY.
        _currentYPosition = (float)Math.Sqrt(Math.Pow(BallSize, 2) - Math.Pow(BallSize / 2, 2)) * LineIndex + StartY;
        LineIndex++;
    }
}
