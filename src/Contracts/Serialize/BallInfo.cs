/*
 * Plain data record holding what Ball.Serialize captures and Ball.Deserialize restores: layer,
 * kinematic flags, position, velocity, identity, type, states, direction and special-ball flags.
 */
using Assets.Game.Enums;
using UnityEngine;

namespace Assets.Game.Contracts.Serialize
{
    public class BallInfo
    {
        public LayerType LayerType;

        public bool IsKinematic;
        public bool IsRbKinematic;

        public Vector3 Position;
        public Vector3 Velocity;

        public bool IsBombChecked;

        public int Id;
        public int TypeId;

        public BallState State;
        public SpecState SpecState;

        public bool IsFromQueue;
        public bool IsDeadAsElectro;

        public Vector2 CurrentDirection;

        public bool IsForseSpecBall;
    }
}
