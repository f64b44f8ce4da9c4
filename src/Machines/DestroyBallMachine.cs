/*
 * Every 150 ms while a game is running, takes the ball returned by BallCollection.GetMaxUpdateTime
 * and, once 270 ms have passed since its UpdatedTime, destroys its joined group. Each group is
 * scored with a combo bonus for groups within ComboStepMs of each other, or a group-size bonus if
 * that is larger. The score updates Modifier, ComboBehaviour, the point bar and DigitContainer,
 * and the step then awards special balls and purges the queue. While IsPressVisible holds, an
 * empty board starts an EndMs wait before EndGame; otherwise the board is refilled to 28 balls.
 */
using Assets.Game.Contracts;
using Assets.Game.Enums;
using Assets.Game.Enviroments;
using static Assets.Game.Enviroments.CameraShake;
using Assets.Game.Helpers;
using Assets.Game.Machines.Base;
using Assets.Game.Queue;
using Assets.Game.Tools;
using Assets.Game.UI;
using static Assets.Game.UI.Controls.BombButton;
using Assets.Game.UI.Frames;
using System;
using UnityEngine;

namespace Assets.Game.Machines
{
    public class DestroyBallMachine : MachineBase
    {
        /// <summary>
        /// Longest gap between two destroyed groups that still counts as a combo. Modifier hides
        /// its text after the same time.
        /// </summary>
        public const int ComboStepMs = 2300;

        public const int EndMs = 700;

        public static DestroyBallMachine Instanse;

        /// <summary>
        /// Time of the latest destroyed group, used to decide whether the next group continues the
        /// combo.
        /// </summary>
        private DateTime _prevCombo;

        private int _currentCombo;

        /// <summary>
        /// Each combo reward is given at most once per combo, and these flags reset when the combo
        /// lapses.
        /// </summary>
        private bool _isComboBombAppended = false,
                     _isComboElectroAppended = false,
                     _isComboBoomAppended = false;

        private DateTime _endTime;

        /// <summary>
        /// While set, OnUpdate only waits for EndMs to pass and then calls EndGame. OnStartGame
        /// clears it.
        /// </summary>
        private bool _endGameBegin;

        public DestroyBallMachine() : base(150)
        {
            Instanse = this;
        }

        /// <summary>
        /// Turns a random ball that is in play, not kinematic and simple into the given special. It
        /// gives up after 31 redraws, and in that case nothing changes.
        /// </summary>
        public void AppendRandomBall(SpecState state)
        {
            int countIter = 0;

            Ball ball = BallCollection.GetRandomBall();

            while(ball == null || ball.State != BallState.Game || ball.IsKinematic || ball.SpecState != SpecState.Simple)
            {
                ball = BallCollection.GetRandomBall();

                countIter++;
                
                if(countIter > 30)
                {
                    Debug.Log("Аварийный выход RandomBalls");
                    return;
                }
            }

            ball.SetSpecState(state);
        }

        /// <summary>
        /// Only marks the ball Dead. Bombs, kinematic balls and dark balls are logged but still
        /// marked.
        /// </summary>
        public void AppendToDestroy(Ball ball)
        {
            if (ball.TypeId == (int)SpecState.Bomb || ball.IsKinematic || ball.State == BallState.Dark)
            {
                Debug.Log("Error appended to destroy" + ball.TypeId + " " + ball.IsKinematic + " " + ball.State);
            }

            ball.State = BallState.Dead;
        }

        public void OnStartGame()
        {
            _endGameBegin = false;
        }


        protected override void OnUpdate()
        {
            if (!BallContainer.Instanse.IsGameBegin)
            {
                return;
            }

            if (_endGameBegin)
            {
                if ((DateTime.Now - _endTime).TotalMilliseconds > EndMs)
                {
                    BallContainer.Instanse.EndGame(false);
                }

                return;
            }

            Ball ball = BallCollection.GetMaxUpdateTime();
            if (ball == null)
            {
                return;
            }

            if((DateTime.Now - ball.UpdatedTime).TotalMilliseconds < 270)
            {
                return;
            }

            if (ball.State == BallState.Dark || ball.TypeId == (int)SpecState.Bomb)
            {
                Debug.Log("Appended to delete dark");
            }

            SpecState newState;
            Vector2 digitPos;
            // SetAsDied returns how many balls died and also gives the group's special state and
            // where to show the score digit.
            int countDied = ball.Joints.SetAsDied(out newState, out digitPos);

            if(newState == SpecState.Bomb)
            {
                CameraShaker.Shake(_currentCombo);
            }

            var now = DateTime.Now;
            // A group after a gap longer than ComboStepMs resets the combo to 0, and any sooner
            // group raises it by one.
            if ((now - _prevCombo).TotalMilliseconds > ComboStepMs)
            {
                _currentCombo = 0;

                _isComboBombAppended = false;
                _isComboElectroAppended = false;
                _isComboBoomAppended = false;
            }

            else
            {
                _currentCombo++;

                ComboBehaviour.Instanse.PlayCombo(_currentCombo);
            }

            // Both bonuses are capped at 1 and the larger one wins, so the multiplier ranges from
            // 1 to 2. For example, combo 3 gives min(1.5, 1) = 1, a group of 5 gives 0.5, the
            // multiplier is 2, and the group scores 10.
            float multiply = Math.Min(Modifier.Instanse.SetModifier(_currentCombo), 1);
            float sizeMultiply = Math.Min(Math.Max(0f, (countDied - 3) * 0.25f), 1);

            multiply = 1 + Math.Max(multiply, sizeMultiply);

            if(BallContainer.Instanse.IsPressVisible() && BallCollection.IsBallNotFound())
            {
                // A group that empties the board while IsPressVisible holds scores with no bonus.
                multiply = 1;
            }

            // Convert.ToInt32 rounds to the nearest integer, with ties going to the even number.
            // For example, 3 balls times 1.5 is 4.5, which becomes 4.
            int currentScore = Convert.ToInt32(countDied * multiply);

            BallContainer.Instanse.PointBar.AppendScore(currentScore, countDied);
            DigitContainer.Instanse.AppendDigit(digitPos, currentScore, ball.ShadowColor);

            // Set only after the combo check, so the next group measures its gap from this one.
            _prevCombo = now;

            if (newState == SpecState.Simple)
            {
                AudioHelper.PlaySound(SoundType.Boom);
            }
            else if (newState == SpecState.Bomb) { 
                AudioHelper.PlaySound(SoundType.BombBoom);
            }
            else if (newState == SpecState.Electro)
            {
                AudioHelper.PlaySound(SoundType.ElectroBoom);
            }

            // A group of 4 earns a bomb, and a group of 5 or more earns an electro ball. For 6 or
            // more, ShowBoomButton is called as well, and an electro ball is added whatever it
            // returns.
            if (newState == SpecState.Simple)
            {
                // The biggest group is checked first, so each size gets its own award.
                if (countDied > 5 && !GameFrame.Instanse.ShowBoomButton()) 
                {
                    AppendRandomBall(SpecState.Electro);
                }
                else if (countDied > 4)
                {
                    AppendRandomBall(SpecState.Electro);
                }
                else if (countDied > 3)
                {
                    AppendRandomBall(SpecState.Bomb);
                }
            }

            // Only one combo reward is checked per group, in this order. Because the combo climbs
            // by one, combo 3 adds a bomb and combo 5 adds an electro ball. Combo 7 calls
            // ShowBoomButton and adds an electro ball only when that returns false.
            if (_currentCombo > 2 && !_isComboBombAppended)
            {
                AppendRandomBall(SpecState.Bomb);
                _isComboBombAppended = true;
            } else if (_currentCombo > 4 && !_isComboElectroAppended) {
                AppendRandomBall(SpecState.Electro);
                _isComboElectroAppended = true;
            } else if (_currentCombo > 6 && !_isComboBoomAppended) {
                if (!GameFrame.Instanse.ShowBoomButton())
                {
                    AppendRandomBall(SpecState.Electro);
                }
                _isComboBoomAppended = true;
            }

            // An empty board starts the end-game wait. Otherwise, types with no ball left in play
            // are purged from the queue: only the destroyed type after a simple group, or every
            // type from 0 to 6 after a special group.
            if (BallContainer.Instanse.IsPressVisible())
            {
                if (BallCollection.IsBallNotFound())
                {
                    _endGameBegin = true;
                    _endTime = DateTime.Now;
                    return;
                }

                if (newState == SpecState.Simple)
                {
                    if (!BallCollection.TypeExistInGame(ball.TypeId))
                    {
                        QueueBoard.Instanse.RemoveNextFromQueue(ball.TypeId);
                        QueueBoard.Instanse.RefreshAfterDelete();
                    }
                }
                else
                {
                    for (int i = 0; i < 7; i++)
                    {
                        if (!BallCollection.TypeExistInGame(i))
                        {
                            QueueBoard.Instanse.RemoveNextFromQueue(i);
                        }
                    }

                    QueueBoard.Instanse.RefreshAfterDelete();
                }
            }

            // Appends lines until at least 28 balls are in play.
            while (!BallContainer.Instanse.IsPressVisible() && BallCollection.Count < 28)
            {
                BallContainer.Instanse.AppendLine(false);
            }
        }
    }
}
