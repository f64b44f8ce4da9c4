/*
 * Turns a SaveGameInfo into bytes with a BinaryWriter. Scalars are written in a fixed order, lists
 * as a count followed by their items, and nested RandomInfo and BallInfo records through their own
 * Write overloads. Nothing tags the fields, so the byte layout is defined only by the order of
 * these calls.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Game.Contracts.Serialize;
using UnityEngine;

namespace Assets.Game.Tools
{
    /// <summary>
    /// Writes a save in the fixed binary field order that DeserializeTool reads; both must change
    /// together.
    /// </summary>
    public static class SerializeTool
    {
        private static void Write(BinaryWriter writer, RandomInfo info)
        {
            // A leading zero byte marks a null entry.
            writer.Write((byte)(info == null ? 0 : 1));
            if (info == null)
            {
                return;
            }
            // State is stored as a single byte.
            writer.Write((byte)info.State);
            // GameRandom is written with this same overload. A chain of nested RandomInfo records
            // therefore ends at the first null, and each link costs one marker byte.
            Write(writer, info.GameRandom);
            writer.Write(info.TypeCount);
            writer.Write(info.Seed);
            writer.Write(info.NextCount);
        }

        private static void Write(BinaryWriter writer, BallInfo info)
        {
            // LayerType, State and SpecState each take one byte, and each boolean takes one byte.
            writer.Write((byte)info.LayerType);
            writer.Write(info.IsKinematic);
            writer.Write(info.IsRbKinematic);
            Write(writer, info.Position);
            Write(writer, info.Velocity);
            writer.Write(info.IsBombChecked);
            writer.Write(info.Id);
            writer.Write(info.TypeId);
            writer.Write((byte)info.State);
            writer.Write((byte)info.SpecState);
            writer.Write(info.IsFromQueue);
            writer.Write(info.IsDeadAsElectro);
            // Only x and y of CurrentDirection are written. Position and Velocity go through the
            // three-float overload instead.
            writer.Write(info.CurrentDirection.x);
            writer.Write(info.CurrentDirection.y);
            writer.Write(info.IsForseSpecBall);
        }

        private static void Write(BinaryWriter writer, Vector3 vector)
        {
            // Three 4-byte floats, 12 bytes per vector.
            writer.Write(vector.x);
            writer.Write(vector.y);
            writer.Write(vector.z);
        }

        /// <summary>
        /// Writes the count, -1 for a null list, then each item.
        /// </summary>
        private static void WriteAll<T>(BinaryWriter writer, List<T> items, System.Action<T> write)
        {
            // Writing -1 rather than 0 lets a reader tell a null list from an empty one. A list of
            // two items writes 2, then both items.
            writer.Write(items == null ? -1 : items.Count);
            if (items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                write(item);
            }
        }

        public static byte[] SerializeSaveGame(SaveGameInfo info)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memoryStream))
                {
                    writer.Write(info.LevelIndex);
                    writer.Write(info.CurrentYPosition);
                    // Passing writer.Write picks the BinaryWriter overload that matches the list's
                    // element type.
                    WriteAll(writer, info.PrevLine, writer.Write);
                    WriteAll(writer, info.PrevTypes, writer.Write);
                    WriteAll(writer, info.Randoms, item => Write(writer, item));
                    writer.Write(info.IsSeven);
                    writer.Write(info.BlackBallsCount);
                    writer.Write(info.MaxBlackBallsCount);
                    writer.Write(info.MaxLineCount);
                    writer.Write(info.LineIndex);
                    Write(writer, info.CameraPosition);
                    WriteAll(writer, info.TypesExists, writer.Write);
                    // BallInfo entries get no null marker, unlike RandomInfo entries.
                    WriteAll(writer, info.Balls, item => Write(writer, item));
                    writer.Write(info.Count);
                    writer.Write(info.GameCount);
                    writer.Write(info.MaxScore);
                    writer.Write(info.IsFromLevels);
                    writer.Write(info.BallCount);
                    writer.Write(info.MaxBallCount);
                    writer.Write(info.Score);
                    WriteAll(writer, info.Queue, writer.Write);
                    writer.Write(info.ForceMax);
                    writer.Write(info.BallMax);
                    writer.Write(info.ForceCount);
                    writer.Write(info.SelectedBall);
                    writer.Write(info.IsBallReady);
                }
                // Read after the writer's using block, which flushes and closes it.
                // MemoryStream.ToArray still returns the contents of a closed stream.
                return memoryStream.ToArray();
            }
        }
    }
}
