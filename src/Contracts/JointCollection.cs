/*
 * Stores up to six neighbour links per ball as Id + 1, with 0 meaning empty, each slot paired with
 * a spring joint and a saved position. HitJoint walks same-type neighbours breadth-first, using a
 * static BallStack as the queue and a static IdenityCollection as the visited set. SetAsDied
 * reuses the stack that walk filled, adds bomb and electro neighbours and destroys every collected
 * ball. RenderAsDead unlinks a ball from its neighbours and returns it to BallCollection's pool.
 * The stack and set are static, so every instance shares them and only one search runs at a time.
 */
using Assets.Game.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Game.Contracts
{
    /// <summary>
    /// Класс для хранения связей с шариками
    /// </summary>
    public class JointCollection
    {
        /// <summary>
        /// Структура для избежания дублирования Id-ов для поиска шариков
        /// </summary>
        private static IdenityCollection Identies = new IdenityCollection();
        /// <summary>
        /// Стек шариков для поиска шариками для обработки
        /// </summary>
        private static BallStack BallStack = new BallStack();
        /// <summary>
        /// Index-aligned with _joints and _positions: slot i of each describes the same link.
        /// </summary>
        private SpringJoint2D[] _springJoints;

        public int JointCount;

        /// <summary>
        /// 0 marks a free slot; otherwise the value is the neighbour's Id + 1, so Id 0 is stored as
        /// 1.
        /// </summary>
        private int[] _joints = new int[6];
        private Vector2Int[] _positions = new Vector2Int[6];

        private Transform _source;
        private Ball _sourceBall;

        private bool _isDied;

        public JointCollection(Ball sourceBall, Transform source, SpringJoint2D[] joints)
        {
            _sourceBall = sourceBall;
            _source = source;
            _springJoints = joints;
        }

        /// <summary>
        /// Adds up JointCount over the connected group depth-first, with parents serving both as
        /// visited list and size cap. Each link is counted from both ends, so two linked balls give
        /// 2.
        /// </summary>
        public int GetAllJointCount(List<JointCollection> parents, int maxCount)
        {
            // Once the cap is hit it returns the list size rather than a joint count.
            if (maxCount <= parents.Count)
                return parents.Count;
            int count = this.JointCount;
            parents.Add(this);

            for (int i = 0; i < _joints.Length; i++)
            {
                if (_joints[i] == 0)
                    continue;
                var ballId = _joints[i] - 1;
                var ball = BallCollection.Balls[ballId];
                if (ball == null || parents.Contains(ball.Joints))
                    continue;
                count += ball.Joints.GetAllJointCount(parents, maxCount);
            }
            return count;
        }

        /// <summary>
        /// Ищем первое свободное место для ссылки на шарик или на тот же шарик
        /// </summary>
        private int GetFirstPosition(int ballId)
        {
            // Returns the first slot holding exactly this stored value; callers pass 0 to find a
            // free slot or Id + 1 to find an existing link.
            if (_joints[0] == ballId)
                return 0;
            if (_joints[1] == ballId)
                return 1;
            if (_joints[2] == ballId)
                return 2;
            if (_joints[3] == ballId)
                return 3;
            if (_joints[4] == ballId)
                return 4;
            if (_joints[5] == ballId)
                return 5;
            return -1;
        }

        /// <summary>
        /// Lists neighbour Ids in slot order, skipping empty slots; stored values {3, 0, 1} give
        /// "2, 0".
        /// </summary>
        public string GetJointString()
        {
            string val = string.Empty;
            for (var i = 0; i < _joints.Length; i += 1)
            {
                if (_joints[i] == 0)
                    continue;
                if (val.Length > 0)
                    val += ", ";
                var id = _joints[i] - 1;
                if (id != -1)
                    val += id.ToString();
            }
            return val;
        }

        /// <summary>
        /// Стартовое обращение при выстреле
        /// </summary>
        public int HitJoint(bool playHit, SpecState specForceState)
        {
            // Only neighbours of the starting ball's type are followed, even several links away.
            var sourceType = _sourceBall.TypeId;

            /// шарики, которые видели, чтобы не проверить дважды
            Identies.Clear();
            /// шарики для который нужно проверить
            BallStack.Clear();
            BallStack.Push(_sourceBall);
            Identies.TryAppend(_sourceBall.Id);
            var currentTime = DateTime.Now;
            // A read cursor over BallStack, which works as a FIFO queue: new balls are pushed past
            // the cursor and the loop ends when it catches up. The result is the group size; a
            // source with two same-type neighbours, one linked to a third, gives 4.
            int maxBallStackIndex = 0;
            while (maxBallStackIndex < BallStack.Count)
            {
                var sourceBall = BallStack.Balls[maxBallStackIndex];
                if (playHit)
                    sourceBall.PlayHit();
                // Every visited ball gets the same timestamp, which GetMaxUpdateTime later
                // compares.
                sourceBall.UpdatedTime = currentTime;

                for (int i = 0; i < 6; i++)
                {
                    var jointId = sourceBall.Joints._joints[i] - 1;
                    if (jointId == -1)
                        continue;
                    var ball = BallCollection.Balls[jointId];
                    if (ball == null)
                    {
                        Debug.Log("not found " + jointId);
                        continue;
                    }
                    // Balls of another type or kinematic balls stop the walk and are not included.
                    if (ball.TypeId != sourceType || ball.IsKinematic)
                        continue;
                    // TryAppend fails for Ids already seen, so cycles in the link graph do not
                    // re-enqueue balls.
                    if (!Identies.TryAppend(ball.Id))
                        continue;
                    BallStack.Push(ball);
                }
                maxBallStackIndex += 1;
            }
            return maxBallStackIndex;
        }

        public void CheckMaxDistanse()
        {
            var sourcePos = _sourceBall.GetWorldPosition();
            // A link breaks once the centres are more than 1.1 times BallSize apart; only this
            // side's slot is cleared here.
            var maxSize = _sourceBall.BallSize * 1.1f;
            for (int i = 0; i < 6; i++)
            {
                var jointId = _joints[i] - 1;
                if (jointId == -1)
                    continue;
                var ball = BallCollection.Balls[jointId];
                if (ball == null)
                {
                    RemoveJoint(jointId);
                    Debug.Log("not found " + jointId);
                    continue;
                }
                var jointPos = ball.GetWorldPosition();
                if (Vector2.Distance(jointPos, sourcePos) > maxSize)
                    RemoveJoint(jointId);
            }
        }

        public bool ContainsJoint(int ballId)
        {
            // Shifted to match the Id + 1 storage in _joints.
            ballId += 1;
            return _joints[0] == ballId || _joints[1] == ballId || _joints[2] == ballId ||
                    _joints[3] == ballId || _joints[4] == ballId || _joints[5] == ballId;
        }

        /// <summary>
        /// Добавляем к списку связей шарик
        /// </summary>
        public bool AppendJoint(Ball ball, Rigidbody2D ballRb, bool appendBallJoint)
        {
            // Searching for value 0 finds the first free slot; all six taken means no link is
            // added.
            var pos = GetFirstPosition(0);
            if (pos == -1)
                return false;

            // When false only the logical link is recorded and the spring stays untouched.
            if (appendBallJoint)
            {
                var springJoint = _springJoints[pos];
                springJoint.connectedBody = ballRb;
                springJoint.collideConnected = false;
                springJoint.dampingRatio = 1f;
                springJoint.frequency = 15.6f;
                springJoint.distance = ball.BallSize;
                springJoint.enabled = true;
            }

            var worldPos = ball.GetWorldPosition();
            _positions[pos] = new Vector2Int(worldPos); //сохраняем координаты для восстановления

            _joints[pos] = ball.Id + 1;
            JointCount += 1;
            return true;
        }

        public void SetAsNew()
        {
            _isDied = false;
            _sourceBall.IsDeadAsElectro = false;
            _sourceBall.CurrentDirection = Vector2.zero;
        }

        /// <summary>
        /// _isDied makes repeated calls return early, so a ball reached twice through bombs or
        /// electro chains is removed from BallCollection only once.
        /// </summary>
        public void RenderAsDead(SpecState sourceState, bool isNotVisible = false)
        {
            if (_isDied)
                return;

            _isDied = true;
            for (int i = 0; i < _joints.Length; i++)
            {
                var ballId = _joints[i] - 1;
                if (ballId == -1)
                    continue;

                // Removes this ball's Id from each neighbour so no stale Id + 1 remains pointing
                // at a freed slot.
                var ball = BallCollection.Balls[ballId];
                if (ball != null)
                    ball.Joints.RemoveJoint(_sourceBall.Id);
            }

            for (int i = 0; i < 6; i++)
            {
                _springJoints[i].enabled = false;
                _joints[i] = 0;
            }

            // RenderAllAsDead passes true here to clear the field without explosions.
            if (!isNotVisible)
                BallContainer.Instanse.AppendExplosion(_source.position, sourceState);
            _sourceBall.IsForseSpecBall = false;
            // RemoveBall nulls the slot and pools the object; SetAsNew clears _isDied when it is
            // reused.
            BallCollection.RemoveBall(_sourceBall);
            JointCount = 0;
        }

        /// <summary>
        /// Pushes Game-state, non-kinematic neighbours depth-first and recursively, marking each
        /// IsDeadAsElectro so it is pushed once and later rendered as Electro. The limit is
        /// measured from the stack size when the electro ball was handled, so each electro ball
        /// adds about six balls at most.
        /// </summary>
        private void AppendElectroToBallStack(int currentBallStackIndex)
        {
            if (BallStack.Count - currentBallStackIndex >= 7)
                return;
            for (int i = 0; i < _joints.Length; i++)
            {
                var ballId = _joints[i] - 1;
                if (ballId == -1)
                    continue;
                var ball = BallCollection.Balls[ballId];
                if (ball == null || ball.IsKinematic || ball.State != BallState.Game || ball.IsDeadAsElectro)
                    continue;
                BallStack.Push(ball);
                ball.IsDeadAsElectro = true;
                ball.Joints.AppendElectroToBallStack(currentBallStackIndex);
                if (BallStack.Count - currentBallStackIndex >= 6)
                    return;

            }
        }

        /// <summary>
        /// Pushes every non-kinematic neighbour whatever its type or state; SetAsDied's loop then
        /// destroys them along with the group.
        /// </summary>
        private void AppendBombToBallStack()
        {
            for (int i = 0; i < _joints.Length; i++)
            {
                var ballId = _joints[i] - 1;
                if (ballId == -1)
                    continue;
                var ball = BallCollection.Balls[ballId];
                if (ball == null || ball.IsKinematic)
                    continue;
                BallStack.Push(ball);
            }
        }

        /// <summary>
        /// Обращение срабатывании бомбы
        /// </summary>
        public int SetAsDied(out SpecState maxSpecState, out Vector2 middlePoint)
        {
            // Fills BallStack with the connected same-type group; the loop below re-reads
            // BallStack.Count each pass, so balls pushed by bomb and electro handling are
            // destroyed in the same loop.
            HitJoint(false, SpecState.None);

            // Starts at the source's state and rises by enum order as stronger special balls
            // appear in the stack.
            maxSpecState = _sourceBall.SpecState;

            // Bounding box over all destroyed balls.
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < BallStack.Count; i++)
            {
                var ball = BallStack.Balls[i];
                var worldPos = ball.GetWorldPosition();
                minX = Math.Min(minX, worldPos.x);
                minY = Math.Min(minY, worldPos.y);
                maxX = Math.Max(maxX, worldPos.x);
                maxY = Math.Max(maxY, worldPos.y);
                switch (ball.SpecState)
                {
                    case SpecState.Simple:
                        if (ball.IsDeadAsElectro)
                            ball.Joints.RenderAsDead(SpecState.Electro);
                        else
                            ball.Joints.RenderAsDead(SpecState.Simple);
                        break;
                    case SpecState.Bomb:
                        ball.Joints.AppendBombToBallStack();
                        ball.Joints.RenderAsDead(SpecState.Bomb);
                        break;
                    case SpecState.Electro:

                        ball.IsDeadAsElectro = true;
                        ball.Joints.AppendElectroToBallStack(BallStack.Count);
                        ball.Joints.RenderAsDead(SpecState.Electro);
                        break;
                }

                if (ball.SpecState > maxSpecState)
                    maxSpecState = ball.SpecState;
            }

            // The centre of the box: positions (0,0) and (2,4) give (1,2).
            Vector2 leftTop = new Vector2(minX, minY);
            Vector2 rightBottom = new Vector2(maxX, maxY);
            Vector2 middle = rightBottom - leftTop;
            middlePoint = leftTop + middle * 0.5f;

            // Includes balls added by bombs and electro chains, not only the same-type group.
            return BallStack.Count;
        }

        /// <summary>
        /// Удаляем из списка связей шарик
        /// </summary>
        public bool RemoveJoint(int ballId)
        {
            // Looks up the stored Id + 1; returns false when the ball was not linked, so calling
            // it twice is harmless.
            var pos = GetFirstPosition(ballId + 1);
            if (pos == -1)
                return false;

            _joints[pos] = 0;
            _springJoints[pos].enabled = false;
            JointCount -= 1;
            return true;
        }
    }
}
