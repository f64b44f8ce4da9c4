/*
 * Keeps every live ball in a fixed array of 250 slots indexed by ball Id, together with a total
 * counter, a game-end counter and a pool of deactivated balls that creation reuses. Create takes a
 * pooled or newly instantiated ball, gives it the first free slot as its Id and bumps the
 * counters. RemoveBall reverses that: it frees the slot, deactivates the object and puts it back
 * in the pool. Linear scans over the array drive freezing, special-ball checks, random picking and
 * the type check used when the next ball type is chosen. SerializeTo and Deserialize move
 * counters, type flags and live balls to and from a SaveGameInfo, and Deserialize first clears the
 * field through RenderAllAsDead.
 */
using Assets.Game.Contracts.Serialize;
using Assets.Game.Enums;
using Assets.Game.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Contracts
{
    public static class BallCollection
    {
        /// <summary>
        /// Also sizes the BallStack and IdenityCollection buffers, so a field can never hold more
        /// balls than those buffers can track.
        /// </summary>
        public const int MaxBallCount = 250;

        /// <summary>
        /// Slot index equals Ball.Id and null means free; JointCollection stores neighbours as Id +
        /// 1 and resolves them through this array, so a linked ball must stay in its slot.
        /// </summary>
        public static Ball[] Balls = new Ball[MaxBallCount];

        private static GameObject _ballPrefub;
        private static bool _isInited;
        private static bool[] _typesExists = new bool[7];
        /// <summary>
        /// Общее число всех шаров
        /// </summary>
        public static int Count;
        /// <summary>
        /// Число шаров на поле + число шаров который были убиты(для проверки конца игры)
        /// </summary>
        public static int GameCount;

        /// <summary>
        /// Остановилась ли игра для обучения
        /// </summary>
        public static bool IsFreeze;
        /// <summary>
        /// Сколько раз сделана попытка инициализации
        /// </summary>
        private static int _initCount = 0;
        /// <summary>
        /// Filled by RemoveBall and drained last-in-first-out by InstanceBall when fromDeads is
        /// true, so GameObjects are reused instead of destroyed.
        /// </summary>
        private static List<Ball> _deadBalls = new List<Ball>();

        /// <summary>
        /// Максимальное число типов среди шариков, которые остались
        /// </summary>
        public static int MaxLastTypeIdCount = 3;

        /// <summary>
        /// Returns the lowest null slot: with slots 0 and 1 taken and 2 free it returns 2; when all
        /// 250 are occupied it logs and returns -1.
        /// </summary>
        private static int GetNextId()
        {
            for (int i = 0; i < MaxBallCount; i++)
            {
                if (Balls[i] == null)
                    return i;
            }
            Debug.Log("Это невозможно");
            return -1;
        }

        /// <summary>
        /// Counts only occupied slots, so with balls in slots 0, 3 and 7, index 1 yields the ball
        /// in slot 3; an index past the last occupied slot yields null.
        /// </summary>
        private static Ball GetBall(int index)
        {
            int position = 0;
            for (int i = 0; i < Balls.Length; i++)
            {
                var ball = Balls[i];
                if (ball != null)
                {
                    if (position == index)
                        return ball;
                    position += 1;
                }
            }
            return null;
        }

        public static void Deserialize(SaveGameInfo info, Transform parent, int ballSize)
        {
            // Sends every current ball back to the pool without explosions, so InstanceBall(true)
            // below reuses those objects; it also zeroes both counters.
            RenderAllAsDead();

            for (var i = 0; i < _typesExists.Length; i++)
            {
                _typesExists[i] = info.TypesExists[i];
            }

            for (var i = 0; i < info.Balls.Count; i += 1)
            {
                // The array slot comes from newBall.Id after Ball.Deserialize has run, not from
                // GetNextId as in Create.
                var newBall = InstanceBall(true);
                newBall.Deserialize(parent, info.Balls[i], ballSize);
                Balls[newBall.Id] = newBall;
            }
            // Counters are restored from the save instead of being incremented per ball the way
            // Create does it.
            Count = info.Count;
            GameCount = info.GameCount;
            IsFreeze = false;
        }

        public static void SerializeTo(SaveGameInfo info)
        {
            // Copies the flags into a new list, so later changes to _typesExists do not alter the
            // saved info.
            info.TypesExists = new List<bool>(_typesExists);
            info.Count = Count;
            info.GameCount = GameCount;

            var balls = new List<BallInfo>();
            for (var i = 0; i < Balls.Length; i += 1)
            {
                var ball = Balls[i];
                if (ball == null)
                    continue;
                // Only occupied slots are written, in slot order; empty slots are skipped, so a
                // ball's position in the list is not its Id.
                balls.Add(ball.Serialize());
            }
            info.Balls = balls;
        }

        public static void SetFreeze(bool isFreeze)
        {
            // The flag is stored for everyone, but only balls currently in Game state are told to
            // freeze or unfreeze.
            IsFreeze = isFreeze;
            for (int i = 0; i < Balls.Length; i++)
            {
                if (Balls[i] != null && Balls[i].State == BallState.Game)
                    Balls[i].SetFreeze(isFreeze);
            }
        }

        /// <summary>
        /// Among Dead balls still in the array, picks the one with the latest UpdatedTime, which
        /// HitJoint stamps on every ball it visits; returns null if none are Dead.
        /// </summary>
        public static Ball GetMaxUpdateTime()
        {
            var maxTime = DateTime.MinValue;
            Ball endBall = null;
            for (int i = 0; i < Balls.Length; i++)
            {
                var ball = Balls[i];
                if (ball != null && ball.State == BallState.Dead && ball.UpdatedTime > maxTime)
                {
                    endBall = ball;
                    maxTime = ball.UpdatedTime;
                }
            }
            return endBall;
        }

        /// <summary>
        /// Marks every non-kinematic special ball as Dead without removing it from the array; uses
        /// the same filter as HasSpecBalls.
        /// </summary>
        public static void AppendAllSpecBallsToDestroy()
        {
            for (int i = 0; i < Balls.Length; i++)
            {
                var ball = Balls[i];
                if (ball == null || ball.SpecState == SpecState.Simple || ball.IsKinematic)
                    continue;
                ball.State = BallState.Dead;
            }
        }

        public static void RenderAllAsDead()
        {
            for (int i = 0; i < Balls.Length; i++)
            {
                var ball = Balls[i];
                if (ball == null)
                    continue;
                // With isNotVisible true no explosion is spawned; RenderAsDead calls RemoveBall,
                // which nulls this very slot while the loop moves on.
                ball.Joints.RenderAsDead(ball.SpecState, true);
            }
            // Set outright to zero, overriding whatever decrements RemoveBall made during the
            // loop.
            Count = 0;
            GameCount = 0;
        }

        /// <summary>
        /// True when no ball is in Game state, which includes a completely empty array.
        /// </summary>
        public static bool IsBallNotFound()
        {
            for (int i = 0; i < Balls.Length; i++)
            {
                var ball = Balls[i];
                if (ball == null || ball.State != BallState.Game)
                    continue;
                return false;
            }
            return true;
        }

        public static bool HasSpecBalls()
        {
            for (int i = 0; i < Balls.Length; i++)
            {
                var ball = Balls[i];
                if (ball == null || ball.SpecState == SpecState.Simple || ball.IsKinematic)
                    continue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls CheckState on every non-simple ball whatever its state or kinematic flag, and
        /// plays the tick sound once if at least one was found.
        /// </summary>
        public static void SpecBallCheck()
        {
            bool isSpecBallSearch = false;
            for (int i = 0; i < Balls.Length; i++)
            {
                var ball = Balls[i];
                if (ball != null && ball.SpecState != SpecState.Simple)
                {
                    Balls[i].CheckState();
                    isSpecBallSearch = true;
                }
            }
            if (isSpecBallSearch)
            {
                AudioHelper.PlaySound(SoundType.BombTick);
            }
        }

        public static Ball GetRandomBall()
        {
            // The integer Range excludes Count, so positions 0..Count-1 map through GetBall onto
            // occupied slots; an empty field gives null.
            var rndPosition = UnityEngine.Random.Range(0, Count);
            return GetBall(rndPosition);
        }

        /// <summary>
        /// Проверяет, есть ли такое число на поле или
        /// этот тип встречался меньше, чем min - иначе way нет
        /// </summary>
        public static bool TypeExistInGame(int typeId)
        {
            // Eight entries, so every TypeId must lie in 0..7.
            var typeExists = new bool[8];
            var lastTypeExists = new bool[8];

            int nonDeadTypeCount = 0;
            for (int i = 0; i < Balls.Length; i++)
            {
                var ball = Balls[i];
                if (ball == null)
                    continue;
                if (ball.State == BallState.Game)
                {
                    typeExists[ball.TypeId] = true;
                    lastTypeExists[ball.TypeId] = true;
                }
                else if (ball.State == BallState.Dark)
                {
                    lastTypeExists[ball.TypeId] = true;
                }
            }
            // A type already on a Game ball is always allowed; a typeId of -1 skips this and goes
            // straight to the distinct-type limit.
            if (typeId > -1 && typeExists[typeId])
                return true;
            // Counts distinct types among Game and Dark balls plus the requested one. Example:
            // Game types {0, 2}, Dark {5}, request 4 gives 4 types, more than the default 3, so
            // false.
            for (int i = 0; i < lastTypeExists.Length; i++)
            {
                if (lastTypeExists[i] || typeId == i)
                    nonDeadTypeCount += 1;
            }
            return nonDeadTypeCount <= MaxLastTypeIdCount;
        }

        /// <summary>
        /// Each call creates 20 Dark balls as fresh instances and removes them at once, adding 20
        /// objects to the pool. After the sixth call (120 pooled objects) it does nothing. Dark
        /// state leaves GameCount untouched both ways.
        /// </summary>
        public static void NextInit()
        {
            if (_isInited)
                return;
            int maxCount = 20;
            for (int i = 0; i < maxCount; i++)
            {
                var ball = Create(BallState.Dark, false);
                RemoveBall(ball);
            }
            _initCount += 1;
            _isInited = _initCount >= 6;
        }


        public static void DebugLog()
        {
            Debug.Log(GameCount + " " + Count);
        }

        /// <summary>
        /// fromDeads true reuses the newest pooled ball, reactivating it and resetting its joint
        /// flags through SetAsNew; false always instantiates, which lets NextInit grow the pool.
        /// The prefab is fetched once from BallContainer.
        /// </summary>
        private static Ball InstanceBall(bool fromDeads)
        {
            if (_ballPrefub == null)
                _ballPrefub = BallContainer.Instanse.BallPrefub;
            
            Ball ball = null;
            if (fromDeads)
            {
                if (_deadBalls.Count > 0)
                {
                    ball = _deadBalls[_deadBalls.Count - 1];

                    ball.gameObject.SetActive(true);
                    ball.Joints.SetAsNew();

                    _deadBalls.RemoveAt(_deadBalls.Count - 1);
                }
                else
                {
                    var go = UnityEngine.GameObject.Instantiate(_ballPrefub) as GameObject;
                    ball = go.GetComponent<Ball>();
                }
            }
            else
            {
                var go = UnityEngine.GameObject.Instantiate(_ballPrefub) as GameObject;
                ball = go.GetComponent<Ball>();
            }
            return ball;
        }

        /// <summary>
        /// Создание не мертвого шарика
        /// </summary>
        public static Ball Create(BallState state, bool fromDeads = true)
        {
            // Count always grows, but GameCount only for balls created in Game state, matching the
            // check in RemoveBall.
            var newBall = InstanceBall(fromDeads);
            newBall.Id = GetNextId();
            newBall.name = newBall.Id.ToString();
            newBall.State = state;
            newBall.SetAsKinematic(false);
            newBall.SetLayer(LayerType.Balls);

            Balls[newBall.Id] = newBall;
            if (newBall.State == BallState.Game)
                AppendGameCount();
            Count += 1;
            return newBall;
        }

        /// <summary>
        /// Create calls this for Game-state balls; other callers can use it to count a ball toward
        /// game end separately.
        /// </summary>
        public static void AppendGameCount()
        {
            GameCount += 1;
        }

        public static void RemoveBall(Ball ball)
        {
            // Game and Dead balls decrement GameCount, Dark balls do not, mirroring Create; the
            // state is forced to Dead only after this check.
            if (ball.State == BallState.Game || ball.State == BallState.Dead)
                GameCount -= 1;
            
            // Frees the slot first so GetNextId can hand the Id out again; the object is kept
            // under the container and pooled.
            Balls[ball.Id] = null;
            ball.State = BallState.Dead;
            ball.gameObject.SetActive(false);
            ball.transform.parent = BallContainer.Instanse.transform; //не уничтожаем - взрывы мы пересоздаем в другом месте 
            _deadBalls.Add(ball);
            Count -= 1;
        }
    }
}
