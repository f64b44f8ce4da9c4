/*
 * Holds level layouts as lists of byte rows, seven cells each, and converts them to and from one
 * flat byte stream. In that stream each level is a single byte giving its row count, followed by
 * that many rows of seven bytes. SaveToResource writes the stream to a local file, and
 * ReadFromResources parses the Levels/Shema text asset in the same layout until the stream ends.
 * BallCount counts cells equal to 1, and ToString prints a staggered text grid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.Game.Contracts
{
    public class LevelContract
    {
        public List<byte[]> Rows;

        public LevelContract()
        {
        }

        /// <summary>
        /// Compares the row counts, then every cell by index over the lengths of this level's rows.
        /// </summary>
        public bool IsEqual(LevelContract l2)
        {
            if (Rows.Count != l2.Rows.Count)
            {
                return false;
            }

            for (int i = 0; i < Rows.Count; i++)
            {
                for (int j = 0; j < Rows[i].Length; j++)
                {
                    if (Rows[i][j] != l2.Rows[i][j])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static void SaveToResource(List<LevelContract> levels)
        {
            List<byte> data = new List<byte>();
            foreach (var item in levels)
            {
                // The row count is stored in one byte, so only 0 to 255 rows round-trip.
                data.Add((byte)item.Rows.Count);
                foreach (var row in item.Rows)
                {
                    foreach (var ball in row)
                    {
                        // Rows are written at their full length, while the reader takes exactly
                        // seven bytes per row.
                        data.Add(ball);
                    }
                }
            }

            File.WriteAllBytes("C:\\tmp\\Shema.bytes", data.ToArray());
        }

        public static List<LevelContract> ReadFromResources()
        {
            List<LevelContract> ret = new List<LevelContract>();

            using (var ms = new MemoryStream(Resources.Load<TextAsset>("Levels/Shema").bytes))
            {
                int maxRow = 0;
                // Levels are read back to back until the stream is used up; a level with two rows
                // takes 1 + 14 = 15 bytes.
                while (ms.Position < ms.Length)
                {
                    int rowsCount = ms.ReadByte();
                    if (rowsCount > maxRow)
                    {
                        maxRow = rowsCount;
                    }

                    var rows = new List<byte[]>();
                    for (int j = 0; j < rowsCount; j++)
                    {
                        var row = new byte[7];
                        for (int i = 0; i < 7; i++)
                        {
                            row[i] = (byte)ms.ReadByte();
                        }

                        rows.Add(row);
                    }

                    ret.Add(new LevelContract() { Rows = rows });
                }

                ms.Close();
                ms.Dispose();
            }

            return ret;
        }

        public int BallCount
        {
            get
            {
                int ret = 0;
                for (int i = 0; i < Rows.Count; i++)
                {
                    for (int j = 0; j < Rows[i].Length; j++)
                    {
                        if (Rows[i][j] == 1)
                        {
                            ret++;
                        }
                    }
                }

                return ret;
            }
        }

        public override string ToString()
        {
            string ret = string.Empty;
            bool isOffsetted = false;
            // Each cell prints as its digit followed by 0, and every second row starts with an
            // extra 0: a row beginning 1,0,1 prints 100010, and the next row is shifted by one
            // character.
            foreach (var row in Rows)
            {
                if (isOffsetted)
                {
                    ret += "0";
                }

                for (int i = 0; i < 7; i++)
                {
                    ret += row[i].ToString() + "0";
                }

                ret += "\r\n";
                isOffsetted = !isOffsetted;
            }

            return ret;
        }
    }
}
