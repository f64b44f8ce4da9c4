/*
 * A level editor for building level layouts. The first Update that finds BallContainer loads level
 * 0 and lays it out with play stopped. A right-mouse release removes the ball nearest the cursor,
 * and a left-mouse release adds a ball at the cursor. Public button handlers create, switch, clear
 * and extend levels. OnSaveButton converts ball positions into 7-wide byte rows, stores them and
 * saves through GamePrefs, and RefreshExistsLevel shows whether the current level duplicates
 * another.
 */
using Assets.Game.Contracts;
using Assets.Game.Enums;
using Assets.Game.Tools;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.UI.Tests
{
    public class TestLevelFrame : MonoBehaviour
    {
        private bool _isTestStarted;
        /// <summary>
        /// Every button handler sets this flag so that the left release of the click on that button
        /// does not also place a ball. The next left release clears it.
        /// </summary>
        private bool _skipMouseUp;
        private LevelContract _level;

        private void Update()
        {
            if (_isTestStarted == false && BallContainer.Instanse != null)
            {
                GamePrefs.SelectedLevel = 0;
                _level = GamePrefs.GetLevel(0);

                BallContainer.Instanse.BeginGame(false);
                // BeginGame lays out the level, and clearing IsGameBegin right after keeps the
                // board still for editing.
                BallContainer.Instanse.IsGameBegin = false;
                _isTestStarted = true;
            }

            //удаление пузырей
            if (Input.GetMouseButtonUp(1))
            {
                Vector3 touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(0, 0, -100);
                // Only hits whose collider name parses as an integer are taken as ball Ids into
                // BallCollection.Balls.
                RaycastHit2D[] hits = Physics2D.RaycastAll(Vector2.zero, touchPosition, 1000);
                if (hits.Length > 0)
                {
                    List<Ball> balls = new List<Ball>();
                    foreach (RaycastHit2D hit in hits)
                    {
                        int id;
                        if (int.TryParse(hit.collider.name, out id) == true)
                        {
                            Ball ball = BallCollection.Balls[id];
                            if (ball != null)
                            {
                                balls.Add(ball);
                            }
                        }
                    }

                    if (balls.Count > 0)
                    {
                        // Among the hit balls, the one whose world position is nearest the cursor
                        // point is chosen.
                        Ball b = balls[0];
                        for (int i = 1; i < balls.Count; i++)
                        {
                            //ищем ближайший bubblevector
                            if (Vector2.Distance(balls[i].GetWorldPosition(), touchPosition) < Vector2.Distance(b.GetWorldPosition(), touchPosition))
                            {
                                b = balls[i];
                            }
                        }

                        b.Joints.RenderAsDead(SpecState.Simple, true);
                    }
                }
            }

            //добавление пузырей
            if (Input.GetMouseButtonUp(0))
            {
                if (_skipMouseUp == false)
                {
                    Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(0, 0, -100);
                    // Skipped for the release that ended a button click, as marked by
                    // _skipMouseUp.
                    BallContainer.Instanse.CreateBallInContainer(p, BallState.Game, SpecState.Simple, null, 0);
                }

                _skipMouseUp = false;
            }
        }

        public void Clear()
        {
            // Resets the current level to a single row of seven 1s and lays the board out again
            // with play stopped.
            _level.Rows = new List<byte[]>();
            _level.Rows.Add(new byte[] { 1, 1, 1, 1, 1, 1, 1 });
            BallCollection.RenderAllAsDead();
            
            BallContainer.Instanse.BeginGame(false);
            BallContainer.Instanse.IsGameBegin = false;
            RefreshExistsLevel();

            _skipMouseUp = true;
        }

        private void AddNewEmptyLevel()
        {
            _level = new LevelContract();
            _level.Rows = new List<byte[]>();
            _level.Rows.Add(new byte[] { 1, 1, 1, 1, 1, 1, 1 });

            // AppendLevel returns the new level's index, and that index becomes the selected
            // level.
            GamePrefs.SelectedLevel = GamePrefs.AppendLevel(_level);
            RefreshExistsLevel();
        }

        private void ChangeLevelIndex(int pos)
        {
            int newIndex = GamePrefs.SelectedLevel + pos;
            // Steps outside the range 0 to SchemaCount-1 are ignored, so Left on level 0 does
            // nothing.
            if (newIndex < 0 || newIndex >= GamePrefs.SchemaCount)
            {
                return;
            }

            GamePrefs.SelectedLevel = newIndex;
            _level = GamePrefs.GetLevel(newIndex);
            BallCollection.RenderAllAsDead();

            BallContainer.Instanse.BeginGame(false);
            BallContainer.Instanse.IsGameBegin = false;
            RefreshExistsLevel();
        }

        public void OnAdd()
        {
            AddNewEmptyLevel();

            _skipMouseUp = true;
            BallCollection.RenderAllAsDead();

            BallContainer.Instanse.BeginGame(false);
            BallContainer.Instanse.IsGameBegin = false;
        }

        public void OnAppendLine()
        {            
            // Each press appends two lines.
            BallContainer.Instanse.AppendLine(false, null);
            BallContainer.Instanse.AppendLine(false, null);

            _skipMouseUp = true;
        }

        public void OnLeftLevel()
        {
            ChangeLevelIndex(-1);
            _skipMouseUp = true;
        }

        public void OnRightLevel()
        {
            ChangeLevelIndex(1);
            _skipMouseUp = true;
        }

        /// <summary>
        /// Compares the current level with every other level using IsEqual. The "LevelExists"
        /// marker is shown on the first match, so it is hidden only when the level is unique.
        /// </summary>
        private void RefreshExistsLevel()
        {
            //ищем такой же уровень
            gameObject.transform.FindChild("LevelExists").gameObject.SetActive(false);
            int currentLevel = GamePrefs.SelectedLevel;
            LevelContract current = GamePrefs.GetLevel(currentLevel);
            for (int i = 0; i < GamePrefs.SchemaCount; i++)
            {
                if (i == currentLevel)
                {
                    continue;
                }

                LevelContract other = GamePrefs.GetLevel(i);
                if (other.IsEqual(current))
                {
                    gameObject.transform.FindChild("LevelExists").gameObject.SetActive(true);
                    break;
                }
            }

            Text text = gameObject.transform.FindChild("TestTextLevel").GetComponent<Text>();
            text.text = "LEVEL:" + currentLevel;
        }

        public void OnSaveButton()
        {
            int ballSize = BallContainer.Instanse.BallSize;
            // half uses integer division, so for an odd ballSize it rounds down before being
            // multiplied by 7.
            var half = ballSize / 2;

            List<Vector2> vectors = new List<Vector2>();
            for (int i = 0; i < BallCollection.Balls.Length; i++)
            {
                Ball b = BallCollection.Balls[i];
                if (b == null || b.State == BallState.Disabled || b.State == BallState.Queue)
                {
                    continue;
                }

                // Converts a world position into grid cells. Example with ballSize 2: a ball at
                // (0,0) gives x = 7/2 - 0.40 = 3.1, rounded after subtracting 0.25 to column 3,
                // the middle of seven. It gives y = 0.1, so the row key is round(0.2 - 0.5) = 0.
                var p = (b.GetWorldPosition() + new Vector3(half * 7, 0)) / ballSize + new Vector3(-0.40f, 0.1f);
                vectors.Add(new Vector2((int)System.Math.Round(p.x - 0.25f), (int)System.Math.Round(p.y * 2 - 0.5f)));
            }

            //сохраняем данные
            List<byte[]> rows = new List<byte[]>();

            // Balls are grouped by row key in ascending order, one 7-byte row per distinct key, so
            // keys with no balls leave no empty row. A column outside 0 to 6 would throw on the
            // row index.
            foreach (IGrouping<float, Vector2> v in vectors.GroupBy(p => p.y).OrderBy(p => p.Key))
            {
                byte[] row = new byte[7];
                foreach (Vector2 p in v)
                {
                    row[(int)p.x] = 1;
                }

                rows.Add(row);
            }

            // The computed rows replace those of _level before SaveLevels writes the levels and
            // the duplicate marker is refreshed.
            _level.Rows = rows;
            GamePrefs.SaveLevels();

            RefreshExistsLevel();
            Debug.Log(GamePrefs.SchemaCount);
            _skipMouseUp = true;
        }
    }
}
