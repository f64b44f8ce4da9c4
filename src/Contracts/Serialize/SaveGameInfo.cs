/*
 * Plain data record for a saved game, holding level and line progress, camera position, random
 * states, ball snapshots as BallInfo, counters, score and the queue. Only TypesExists starts as an
 * empty list and CurrentYPosition as -1; the other lists stay null until assigned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Contracts.Serialize
{
    public class SaveGameInfo
    {
        public int LevelIndex;
        public List<int> PrevLine;
        public List<int> PrevTypes;

        public List<RandomInfo> Randoms;

        public List<bool> TypesExists = new List<bool>();
        public bool IsSeven;

        public int BlackBallsCount;
        public int MaxBlackBallsCount;

        public int MaxLineCount;
        public int LineIndex;
        public Vector3 CameraPosition;

        public float CurrentYPosition = -1;

        public List<BallInfo> Balls;

        public int Count;
        public int GameCount;
        public float MaxScore;
        public bool IsFromLevels;
        public int BallCount;
        public int MaxBallCount;
        public int Score;
        public List<int> Queue;
        public int ForceMax;
        public int BallMax;
        public int ForceCount;
        public int SelectedBall;
        public bool IsBallReady;
    }
}
