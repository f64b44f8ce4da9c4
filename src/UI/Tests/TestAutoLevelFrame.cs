/*
 * Plays levels automatically and records the results, driven by a state machine stepped once per
 * Update. The cycle runs Begin, then WaitBegin, then LaserBeamCheck, then Force, then back to
 * WaitBegin, and EndGame takes over whenever the game stops running. The laser sweep steps from
 * MinAngle to MaxAngle by 3 degrees per frame and records the nearest ball hit at each angle. The
 * selected ball is then fired as a bomb at the angle BallAnglesCollection chooses. Each finished
 * level's result is stored in ObscuredPrefs, and "TestLevel" is advanced until LevelCount is
 * reached. OnShowResult pauses the run and lists the stored results.
 */
using Assets.Game.Contracts;
using Assets.Game.Enviroments;
using Assets.Game.Enums;
using Assets.Game.Queue;
using Assets.Game.Tools;
using Assets.Game.UI.Frames;
using Assets.Game.UI.Tests.Contracts;
using Assets.Game.UI.Tests.Enums;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.UI.Tests
{
    public class TestAutoLevelFrame : MonoBehaviour
    {
        private const int RayAngleChangeMs = 2;
        private const int MinAngle = 15;
        private const int MaxAngle = 165;

        private bool _isPaused;
        private int _currentAngle;
        private DateTime _time;
        private AutoState _state;
        private DateTime _waitBegin;
        private BallAnglesCollection _ballAngles = new BallAnglesCollection();
        public LaserBeam Launcher;

        private void Start()
        {
            // Makes the launcher report the nearest ball hit, which OnLaserBeamCheck reads as
            // MinColliderBall.
            Launcher.IsCalcMinCollider = true;
            // Starting from the stored "TestLevel" lets a run continue where it stopped after a
            // restart.
            GamePrefs.SelectedLevel = ObscuredPrefs.GetInt("TestLevel", 0);
            SetState(AutoState.Begin);
        }

        private void Update()
        {
            if (_isPaused == true)
            {
                return;
            }

            switch (_state)
            {
                case AutoState.Begin: OnBegin(); break;
                case AutoState.LaserBeamCheck: OnLaserBeamCheck(); break;
                case AutoState.WaitBegin:
                case AutoState.Wait: OnWait(); break;
                case AutoState.Force: OnForce(); break;
                case AutoState.EndGame: OnGameEnd(); break;
            }

            // Checked after the state handler on every frame. Once the game is no longer running,
            // EndGame is entered and handled on the next frame.
            if (BallContainer.Instanse != null && BallContainer.Instanse.IsGameBegin == false && _state != AutoState.EndGame)
            {
                SetState(AutoState.EndGame);
            }
        }

        public void OnShowResult()
        {
            // Toggles the pause. Pausing also sets IsGameBegin to false, and QueueBoard.SkipClick
            // is set on every toggle.
            _isPaused = !_isPaused;
            BallContainer.Instanse.IsGameBegin = !_isPaused;
            QueueBoard.Instanse.SkipClick = true;

            InputField inputField = gameObject.transform.FindChild("InputField").GetComponent<InputField>();
            inputField.gameObject.SetActive(_isPaused);
            if (_isPaused == true)
            {
                string text = string.Empty;
                // Writes one line per level that has a stored result, as the index, a tab and the
                // result, for example "3\tTrue".
                for (int i = 0; i < GamePrefs.LevelCount; i++)
                {
                    string key = "TestLevel_Win_" + i;
                    if (ObscuredPrefs.HasKey(key) == true)
                    {
                        bool result = ObscuredPrefs.GetBool(key);
                        text += i + "\t" + result + "\r\n";
                    }
                }

                inputField.text = text;
            }
        }

        private void SetState(AutoState state)
        {
            _state = state;

            switch (state)
            {
                case AutoState.LaserBeamCheck:
                    // Every sweep restarts at MinAngle.
                    _currentAngle = MinAngle;
                    break;

                case AutoState.WaitBegin:
                case AutoState.Wait:
                    // Marks the start of the minimum 400 ms wait that OnWait enforces.
                    _waitBegin = DateTime.Now;
                    break;
            }
        }

        private void OnGameEnd()
        {
            int level = ObscuredPrefs.GetInt("TestLevel", 0);
            // Once every level has been played it returns without starting anything, so the state
            // stays EndGame and the run stops.
            if (level >= GamePrefs.LevelCount)
            {
                return;
            }

            FrameCanvasSystem.Instanse.CloseAll();

            // Any star at all counts as a win for this level.
            if (BallContainer.Instanse.PointBar.StarCount > 0)
            {
                ObscuredPrefs.SetBool("TestLevel_Win_" + level, true);
            }
            else
            {
                ObscuredPrefs.SetBool("TestLevel_Win_" + level, false);
            }

            // Stores MaxLineCount and LineIndex separated by a space.
            ObscuredPrefs.SetString("TestLevel_" + level, BallContainer.Instanse.MaxLineCount + " " + BallContainer.Instanse.LineIndex);
            ObscuredPrefs.SetInt("TestLevel", level + 1);
            ObscuredPrefs.Save();

            // OnBegin is called directly, so the next level starts in the same frame and the state
            // becomes WaitBegin.
            OnBegin();
        }

        private void OnForce()
        {
            int typeId = QueueBoard.Instanse.SelectedBall.TypeId;
            float angle = _ballAngles.GetForceAngle(typeId);
            // -1 means the sweep recorded no ball, so a new sweep is started instead of firing.
            if (angle == -1f)
            {
                SetState(AutoState.LaserBeamCheck);
                return;
            }

            Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            // Aims at a point 10 units from the launcher, rotated about the z axis: 0 degrees
            // points right and 90 degrees points straight up. That point is converted to screen
            // coordinates for ForceBall.
            Vector3 targetObject = Launcher.GetWorldPosition() + rotation * Vector3.right * 10;
            QueueBoard.Instanse.SelectedBall.SetSpecState(SpecState.Bomb);
            QueueBoard.Instanse.SelectedBall.IsForseSpecBall = true;
            QueueBoard.Instanse.ForceBall(Camera.main.WorldToScreenPoint(targetObject));
            // Records are cleared after each shot, so the next sweep starts fresh.
            _ballAngles.Clear();
            SetState(AutoState.WaitBegin);
        }

        private void OnBegin()
        {
            if (BallContainer.Instanse == null)
            {
                return;
            }

            GamePrefs.SelectedLevel = ObscuredPrefs.GetInt("TestLevel", 0);
            Text text = gameObject.transform.FindChild("TestLevelIndexText").GetComponent<Text>();
            text.text = "LEVEL:" + GamePrefs.SelectedLevel;

            BallContainer.Instanse.BeginGame(false);
            SetState(AutoState.WaitBegin);
        }

        private void OnWait()
        {
            // Stays in the wait for at least 400 ms after the wait began.
            if ((DateTime.Now - _waitBegin).TotalMilliseconds < 400)
            {
                return;
            }

            // The wait also continues while the camera is moving or while any non-disabled ball
            // has a velocity magnitude above 15.
            if (BallContainer.Instanse.IsCameraPositionChange() == true)
            {
                return;
            }

            Ball[] balls = BallCollection.Balls;
            for (int i = 0; i < balls.Length; i++)
            {
                Ball ball = balls[i];
                if (ball == null || ball.State == BallState.Disabled)
                {
                    continue;
                }

                if (Vector2.Distance(Vector2.zero, ball.GetRbVelocity()) > 15)
                {
                    return;
                }
            }

            // Once everything has settled, Wait moves on to firing and WaitBegin starts a new
            // sweep.
            if (_state == AutoState.Wait)
            {
                SetState(AutoState.Force);
            }
            else
            {
                SetState(AutoState.LaserBeamCheck);
            }
        }

        private void OnLaserBeamCheck()
        {
            // Past MaxAngle the sweep is complete. Starting at 15 with 3-degree steps gives 51
            // angles, one per frame, from 15 to 165.
            if (_currentAngle > MaxAngle)
            {
                Launcher.RayEnd();
                SetState(AutoState.Force);
                return;
            }

            Quaternion rotation = Quaternion.AngleAxis(_currentAngle, Vector3.forward);
            Vector3 targetObject = Launcher.GetWorldPosition() + rotation * Vector3.right * 10;
            Launcher.RayUpdate(Camera.main.WorldToScreenPoint(targetObject));
            // Only an angle whose ray hit a ball is recorded.
            if (Launcher.MinColliderBall != null)
            {
                _ballAngles.CheckAngle(Launcher.MinColliderBall, Launcher.Distanse, _currentAngle);
            }

            _currentAngle += 3;
            _time = DateTime.Now;
        }
    }
}
