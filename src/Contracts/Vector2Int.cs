/*
 * Integer pair built from a Vector3 by truncating x and y toward zero and dropping z; IsComprare
 * tests a vector the same way, so (2.9, -1.5) matches (2, -1).
 */
using UnityEngine;

namespace Assets.Game.Contracts
{
    public struct Vector2Int
    {
        public int X;
        public int Y;

        public Vector2Int(Vector3 vector)
        {
            X = (int)vector.x;
            Y = (int)vector.y;
        }

        public bool IsComprare(Vector3 vector)
        {
            return X == (int)vector.x && Y == (int)vector.y;
        }

        public static Vector2Int Empty = new Vector2Int();
    }
}
