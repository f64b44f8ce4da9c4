/*
 * Holds the shooter: the selected ball at BallSource and a queue of upcoming balls on the Poses
 * slots. Update waits for the game to start and calls OnCheckBallReady each frame until the queue
 * has settled. After that it drives Launcher's beam while the button is held and fires on release
 * through ForceBall. ForceBall spends specials, takes the next ball with NextQueueBall and adds a
 * board line every _forceMax shots. DestroyBallMachine calls RemoveNextFromQueue and then
 * RefreshAfterDelete, and saving stores balls by id with -1 for none.
 */
using Assets.Game.Contracts;
using Assets.Game.Contracts.Serialize;
using Assets.Game.Enums;
using Assets.Game.Enviroments;
using Assets.Game.Tools;
using Assets.Game.UI;
using static Assets.Game.UI.Controls.BombButton;
using Assets.Game.UI.Frames;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Queue
{
    public class QueueBoard : MonoBehaviour
    {
        public static QueueBoard Instanse;

        /// <summary>
        /// Time of the latest shot, used for the minimum gap between shots and for counting rapid
        /// shots.
        /// </summary>
        private DateTime _prevFire;

        private int _forceMax;

        /// <summary>
        /// Set to 0 by InitQueue and otherwise only saved and restored.
        /// </summary>
        private int _ballMax;

        private DateTime _prevEmptyCheckTime;

        /// <summary>
        /// Counts releases within 1 s of the last shot while a Force-type ball is in play; a higher
        /// count lengthens the fire delay.
        /// </summary>
        private int _rapidShotCount;

        public int ForceCount;

        public Ball SelectedBall;

        /// <summary>
        /// Upcoming balls, front first. Entries can be null after a purge or a load until
        /// RefreshPositions removes them.
        /// </summary>
        public List<Ball> _queue = new List<Ball>();

        /// <summary>
        /// When set, it consumes the next release that would otherwise fire.
        /// </summary>
        public bool SkipClick;

        void Start()
        {
            Instanse = this;
        }

        public LaserBeam Launcher;

        public Transform BallSource;

        /// <summary>
        /// BallCollection must already hold the saved balls, because ids index
        /// BallCollection.Balls. If no ball was selected, the front of the queue is promoted.
        /// </summary>
        public void Deserialize(SaveGameInfo info)
        {
            _forceMax = info.ForceMax;
            _ballMax = info.BallMax;

            ForceCount = info.ForceCount;

            SelectedBall = info.SelectedBall == -1 ? null : BallCollection.Balls[info.SelectedBall];

            IsBallReady = info.IsBallReady;

            _queue.Clear();
            for(int i = 0; i < info.Queue.Count; i++)
            {
                int queueId = info.Queue[i];
                _queue.Add(queueId == -1 ? null : BallCollection.Balls[queueId]);
            }

            if (SelectedBall == null)
            {
                NextQueueBall();
            }
        }

        public void SerializeTo(SaveGameInfo info)
        {
            info.ForceMax = _forceMax;
            info.BallMax = _ballMax;
            info.ForceCount = ForceCount;
            info.SelectedBall = SelectedBall == null ? -1 : SelectedBall.Id;
            info.IsBallReady = IsBallReady;
            info.Queue = new List<int>();
            for (int i = 0; i < _queue.Count; i++)
            {
                info.Queue.Add(_queue[i] == null ? -1 : _queue[i].Id);
            }
        }

        void Update()
        {
            if (!BallContainer.Instanse.IsGameBegin) {
                return;
            }

            // No aiming or firing happens until the queue balls have reached their slots.
            if (!IsBallReady)
            {
                OnCheckBallReady();
                return;
            }

            DateTime now = DateTime.Now;

            if (Input.GetMouseButton(0))
            {
                Launcher.RayUpdate(Input.mousePosition);
            }

            if (Input.GetMouseButtonUp(0))
            {
                Launcher.RayEnd();

                // Minimum gap between shots. With IsPressVisible and a Force-type ball in play,
                // more than 3 rapid shots raise it to 350 ms, more than 5 to 500 ms and more than
                // 7 to 600 ms.
                int fireDelayMs = 150;

                if(BallContainer.Instanse.IsPressVisible() && BallCollection.TypeExistInGame((int)SpecState.Force))
                {
                    // Counted on every release, including ones that do not fire, because _prevFire
                    // changes only on a shot.
                    if((now - _prevFire).TotalMilliseconds < 1000)
                    {
                        _rapidShotCount++;
                    }
                    else
                    {
                        _rapidShotCount = 0;
                    }

                    if(_rapidShotCount > 3)
                    {
                        fireDelayMs = 350;
                    }

                    if(_rapidShotCount > 5)
                    {
                        fireDelayMs = 500;
                    }

                    if(_rapidShotCount > 7)
                    {
                        fireDelayMs = 600;
                    }
                }

                if ((now - _prevFire).TotalMilliseconds > fireDelayMs && SelectedBall != null)
                {
                    // The swallowed release leaves _prevFire unchanged.
                    if (SkipClick)
                    {
                        SkipClick = false;
                        return;
                    }

                    ForceBall(Input.mousePosition);

                    _prevFire = now;
                }
            }
        }

        public Camera GameCamera;

        public void ForceBall(Vector2 screenPos)
        {
            // Nothing changes if the ball does not launch. A special ball decrements its count in
            // GamePrefs before the selection is cleared.
            if (!SelectedBall.Force(GameCamera, screenPos))
            {
                return;
            }

            switch(SelectedBall.SpecState)
            {
                case SpecState.Bomb:
                    {
                        GamePrefs.BombCount--;
                        FireButton.RefreshCount();
                        break;
                    }
                case SpecState.Electro:
                    {
                        GamePrefs.ElectroCount--;
                        ElectroButton.RefreshCount();
                        break;
                    }
            }

            GameFrame.Instanse.HideCancelButton();

            BallContainer.Instanse.PointBar.OnForceBall();

            SelectedBall = null;
            NextQueueBall();

            // Adds a line on every _forceMax-th shot. For example, with _forceMax 3, ForceCount 2,
            // 5 and 8 match, which are the third, sixth and ninth shots.
            if (ForceCount % _forceMax == _forceMax - 1)
            {
                BallContainer.Instanse.AppendLine(false);
            }

            ForceCount++;
        }

        public void SetCurrentSpecType(SpecState state) {
            if(SelectedBall == null)
            {
                return;
            }

            SelectedBall.SetSpecState(state);
            SelectedBall.IsForseSpecBall = !(state == SpecState.Simple);
        }

        /// <summary>
        /// Renders every queued ball of typeId as dead and nulls its slot, and drops the selected
        /// ball too if it matches. RefreshAfterDelete must follow to compact and refill the queue.
        /// </summary>
        public void RemoveNextFromQueue(int typeId)
        {
            for (int i = 0; i < _queue.Count; i++)
            {
                Ball ball = _queue[i];

                if (ball != null && ball.TypeId != typeId)
                {
                    continue;
                }

                if (ball != null)
                {
                    ball.Joints.RenderAsDead(SpecState.Simple, false);
                }

                _queue[i] = null;
            }

            if (SelectedBall != null && SelectedBall.TypeId == typeId)
            {
                SelectedBall.Joints.RenderAsDead(SpecState.Simple, false);
                SelectedBall = null;
            }
        }

        public void RefreshAfterDelete()
        {
            RefreshPositions();

            if (SelectedBall == null)
            {
                NextQueueBall();
            }
        }

        public void InitQueue()
        {
            SelectedBall = null;
            _forceMax = Convert.ToInt32(UnityEngine.Random.Range(GamePrefs.CurrentForceMax, GamePrefs.CurrentForceMax + 2));
            _ballMax = 0;
            ForceCount = 0;

            IsBallReady = false;

            _queue.Clear();

            // The first selected ball starts at BallSource. The four queue balls start at
            // BeginPoses and slide to Poses while IsBallReady is false.
            SelectedBall = BallContainer.Instanse.CreateBall(Instanse.BallSource.position, gameObject.transform, BallState.Queue, SpecState.Simple, null, 0);
            SelectedBall.SetLayer(LayerType.Queued);

            for (int i = 0; i < 4; i++)
            {
                AppendNextToQueue(BeginPoses[i].position);
            }
        }

        public Transform[] Poses;

        public Transform[] BeginPoses;

        public bool IsBallReady;

        public void OnCheckBallReady()
        {
            for (int i = 0; i < _queue.Count; i++)
            {
                // Moves each queue ball up to 200 units per second toward its slot and sets its
                // rotation from its x position.
                Vector3 nextPos = Vector3.MoveTowards(_queue[i].GetWorldPosition(), Poses[i].position, Time.deltaTime * 200);

                _queue[i].SetPosition(nextPos);

                _queue[i].SetRotation(Quaternion.AngleAxis(nextPos.x * -Mathf.PI / 1.5f, Vector3.forward));
            }

            // Ready only when every ball is within 0.1 units of its slot, and an empty queue
            // counts as ready.
            for (int i = 0; i < _queue.Count; i++)
            {
                if (Vector3.Distance(_queue[i].GetWorldPosition(), Poses[i].position) > 0.1f)
                {
                    return;
                }
            }

            RefreshPositions();

            IsBallReady = true;
        }

        public void NextQueueBall()
        {
            // Pops the front into SelectedBall. RefreshPositions drops null entries and refills to
            // four, so the loop ends once a real ball reaches the front.
            while(SelectedBall == null)
            {
                Ball nextBall = _queue[0];

                if (nextBall != null) { 
                    nextBall.SetLayer(LayerType.Queued);
                    nextBall.SetPosition(Instanse.BallSource.position);
                }

                SelectedBall = nextBall;
                _queue.RemoveAt(0);
                RefreshPositions();
            }
        }

        private void RefreshPositions()
        {
            for(int i = 0; i < _queue.Count; i++)
            {
                // Removes nulls and balls that are no longer in the Queue state. Stepping i back
                // after each removal keeps the next entry from being skipped.
                if(_queue[i] == null || _queue[i].State != BallState.Queue)
                {
                    _queue.RemoveAt(i);
                    i--;
                }
            }

            while (_queue.Count < 4)
            {
                // New balls are created at the world origin and then placed straight on their
                // slots below.
                AppendNextToQueue(Vector3.zero);
            }

            for (int i = 0; i < _queue.Count; i++)
            {
                // Slots are taken from Poses by index, so Poses needs as many entries as the queue
                // holds.
                _queue[i].SetPosition(Poses[i].position);
            }
        }

        private void AppendNextToQueue(Vector3 pos)
        {
            Ball ball = BallContainer.Instanse.CreateBall(pos, gameObject.transform, BallState.Queue, SpecState.Simple, null, 0);
            ball.SetLayer(LayerType.Queue);
            _queue.Add(ball);
        }
    }
}
