/*
 * Runs decorative trails along point paths. Each child of this object is a column whose own
 * children are the path points. Start hides the point markers and starts the trails. RefreshTrails
 * returns every pooled trail to the pool and starts one trail per column with a random delay and
 * speed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Game.UI.Controls
{
    public class GameFrameColumns : MonoBehaviour
    {

        Transform _parentTr;
        public Sprite Trail1, Trail2;
        List<GameObject> _trails = new List<GameObject>();
        void Start()
        {
            // The point markers are SpriteRenderers under the columns and are hidden so only the
            // trails show. This runs before any trail is created, so trail renderers are not
            // affected.
            SpriteRenderer[] arr = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer r in arr)
                r.enabled = false;

            _parentTr = gameObject.transform.parent;
            RefreshTrails();
        }

        public void RefreshTrails()
        {
            // Deactivates every trail first so GetNextTrail can reuse them all instead of growing
            // the pool.
            for (int i = 0; i < _trails.Count; i++)
                _trails[i].SetActive(false);

            foreach (Transform column in gameObject.transform)
            {
                int maxTrailCount = 1;
                List<Transform> points = new List<Transform>();
                foreach (Transform child in column.transform)
                    points.Add(child);
                for (int i = 0; i < maxTrailCount; i++)
                {
                    GameObject trail = GetNextTrail();
                    trail.SetActive(true);
                    GameFrameTrailBehaviour behaviour = trail.GetComponent<GameFrameTrailBehaviour>();
                    // Each trail gets a delay of 700–1499 ms and a speed of 30–299 units per
                    // second; integer Random.Range excludes the upper bound.
                    behaviour.InitTrail(Trail1, Trail2, points, UnityEngine.Random.Range(700, 1500), UnityEngine.Random.Range(30, 300));
                }
            }
        }

        /// <summary>
        /// Returns the first inactive pooled trail. If none is free, it creates one with a trail
        /// component and a SpriteRenderer, under this object's parent, and keeps it in the pool.
        /// </summary>
        GameObject GetNextTrail()
        {
            for (int i = 0; i < _trails.Count; i++)
                if (!_trails[i].activeSelf)
                    return _trails[i];
            GameObject newgo = new GameObject();
            newgo.AddComponent<GameFrameTrailBehaviour>();
            newgo.AddComponent<SpriteRenderer>();
            newgo.transform.parent = _parentTr;
            _trails.Add(newgo);
            return newgo;
        }
    }
}
