/*
 * Rebuilds a saved game from a byte array in a fixed binary layout, reading every field in strict
 * sequence with BinaryReader. DeserializeSaveGame reads the top-level fields and calls the list
 * helpers. Each helper reads an int count and then that many items, with -1 standing for a null
 * list. Nothing in the stream names a field, so any change to the order or types here must be
 * matched by the code that writes the data, or every later field is misread.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Game.Contracts.Serialize;
using Assets.Game.Enums;
using UnityEngine;

namespace Assets.Game.Tools
{
    public static class DeserializeTool
    {
        private static RandomInfo DeserializeRandomInfo(BinaryReader reader)
        {
            // A leading byte of 0 marks a null entry; any other value means a record follows.
            if (reader.ReadByte() == 0)
            {
                return null;
            }
            // Initializer expressions run top to bottom, so this order is the byte order: the
            // state byte, then a nested RandomInfo in the same format (the recursion stops at a 0
            // byte), then type count, seed and next count as 4-byte ints.
            return new RandomInfo
            {
                State = (BallState)reader.ReadByte(),
                GameRandom = DeserializeRandomInfo(reader),
                TypeCount = reader.ReadInt32(),
                Seed = reader.ReadInt32(),
                NextCount = reader.ReadInt32()
            };
        }

        private static BallInfo DeserializeBallInfo(BinaryReader reader)
        {
            // Each ball has no null marker and takes a fixed 49 bytes: 5 single-byte enums and
            // bools at the start, 24 for two vectors, 1 bool, 8 for two ints, 4 more bytes and
            // bools, 8 for the direction and a final bool.
            return new BallInfo
            {
                LayerType = (LayerType)reader.ReadByte(),
                IsKinematic = reader.ReadBoolean(),
                IsRbKinematic = reader.ReadBoolean(),
                Position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
                Velocity = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
                IsBombChecked = reader.ReadBoolean(),
                Id = reader.ReadInt32(),
                TypeId = reader.ReadInt32(),
                State = (BallState) reader.ReadByte(),
                SpecState = (SpecState) reader.ReadByte(),
                IsFromQueue = reader.ReadBoolean(),
                IsDeadAsElectro = reader.ReadBoolean(),
                CurrentDirection = new Vector2(reader.ReadSingle(), reader.ReadSingle()),
                IsForseSpecBall = reader.ReadBoolean()
            };
        }

        private static List<BallInfo> ReadAllBall(BinaryReader reader)
        {
            // A count of -1 gives null and 0 gives an empty list, which keeps the two cases apart;
            // any other negative count skips the loop and also gives an empty list.
            var count = reader.ReadInt32();
            if (count == -1)
            {
                return null;
            }
            var result = new List<BallInfo>();
            for (var i = 0; i < count; i++)
            {
                result.Add(DeserializeBallInfo(reader));
            }
            return result;
        }

        private static List<RandomInfo> ReadAllRandom(BinaryReader reader)
        {
            var count = reader.ReadInt32();
            if (count == -1)
            {
                return null;
            }
            var result = new List<RandomInfo>();
            for (var i = 0; i < count; i++)
            {
                result.Add(DeserializeRandomInfo(reader));
            }
            return result;
        }

        private static List<bool> ReadAllBool(BinaryReader reader)
        {
            var count = reader.ReadInt32();
            if (count == -1)
            {
                return null;
            }
            var result = new List<bool>();
            for (var i = 0; i < count; i++)
            {
                result.Add(reader.ReadBoolean());
            }
            return result;
        }

        /// <summary>
        /// Same count-prefixed layout: a count of 2 followed by two ints takes 12 bytes.
        /// </summary>
        private static List<int> ReadAllInt(BinaryReader reader)
        {
            var count = reader.ReadInt32();
            if (count == -1)
            {
                return null;
            }
            var result = new List<int>();
            for (var i = 0; i < count; i++)
            {
                result.Add(reader.ReadInt32());
            }
            return result;
        }

        public static SaveGameInfo DeserializeSaveGame(byte[] bytes)
        {
            var result = new SaveGameInfo();

            using (var memoryStream = new MemoryStream(bytes))
            {
                memoryStream.Position = 0;
                // BinaryReader reads little-endian values and one byte per bool; disposing it also
                // closes the stream.
                using (var reader = new BinaryReader(memoryStream))
                {
                    // From here on the statement order is the file layout, so a field can be added
                    // or moved only together with the writer.
                    result.LevelIndex = reader.ReadInt32();
                    result.CurrentYPosition = reader.ReadSingle();
                    result.PrevLine = ReadAllInt(reader);
                    result.PrevTypes = ReadAllInt(reader);
                    result.Randoms = ReadAllRandom(reader);
                    result.IsSeven = reader.ReadBoolean();
                    result.BlackBallsCount = reader.ReadInt32();
                    result.MaxBlackBallsCount = reader.ReadInt32();
                    result.MaxLineCount = reader.ReadInt32();
                    result.LineIndex = reader.ReadInt32();
                    // Three singles, 12 bytes, read as x, y, z.
                    result.CameraPosition = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                    result.TypesExists = ReadAllBool(reader);
                    result.Balls = ReadAllBall(reader);
                    result.Count = reader.ReadInt32();
                    result.GameCount = reader.ReadInt32();
                    result.MaxScore = reader.ReadSingle();
                    result.IsFromLevels = reader.ReadBoolean();
                    result.BallCount = reader.ReadInt32();
                    result.MaxBallCount = reader.ReadInt32();
                    result.Score = reader.ReadInt32();
                    result.Queue = ReadAllInt(reader);
                    result.ForceMax = reader.ReadInt32();
                    result.BallMax = reader.ReadInt32();
                    result.ForceCount = reader.ReadInt32();
                    result.SelectedBall = reader.ReadInt32();
                    result.IsBallReady = reader.ReadBoolean();
                    // Returning inside the using blocks still disposes the reader and stream; any
                    // bytes after IsBallReady are ignored, and data that ends too early makes a
                    // read throw EndOfStreamException.
                    return result;
                }
            }
        }
    }
}
