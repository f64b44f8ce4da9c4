/*
 * Shows tutorial pages one at a time. On the first refresh it collects the direct children whose
 * names start with "frame". Each refresh shows the first page, and buttons named with a number
 * switch to that page. Closing during the first-run tutorial records it as shown and starts a
 * game; otherwise the frame just closes.
 */
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.UI.Frames
{
    public class TutorFrame : FrameBase
    {
        private List<GameObject> _frames;
        public bool IsFirstTutor;

        private void Update()
        {
			if (Input.GetKey(KeyCode.Escape))
			{
                OnClose();
            }
        }

        private void OnClose()
        {
            if (IsFirstTutor == true)
            {
                // The flag is cleared before the game starts, so a later close only closes the
                // frame.
                IsFirstTutor = false;
                GamePrefs.FirstTutorShowed();
                BallContainer.Instanse.BeginGame(false);
            }
            else
            {
                FrameCanvasSystem.Instanse.OnCloseButton();
            }
        }

        public override void OnRefresh()
        {
            if(_frames == null)
            {
                var list = new List<GameObject>();
                // Iterates direct children only, in hierarchy order, so list position is the page
                // number.
                foreach (Transform b in gameObject.transform)
                {
                    if (b.gameObject.name.StartsWith("frame") == false)
                    {
                        continue;
                    }

                    list.Add(b.gameObject);
                }
                _frames = list;
            }

            // Every refresh returns to the first page.
            SetFrameActive(0);
        }

        public override void OnButtonClick(ButtonBehaviour button)
        {
            if (button.Name == "CloseButton")
            {
                OnClose();
                return;
            }

            // The page index is parsed from the button's GameObject name, so a button named "2"
            // shows the third page. Non-numeric or out-of-range names are logged and ignored.
            int index = 0;
            if (int.TryParse(button.name, out index) == false || index >= _frames.Count || index < 0)
            {
                Debug.Log("Index " + index + " not supported");
                return;
            }

            SetFrameActive(index);
        }

        private void SetFrameActive(int index)
        {
            for(int i = 0; i < _frames.Count; i++)
            {
                // All pages are hidden first, so exactly one is visible afterwards. Callers keep
                // index within range.
                _frames[i].SetActive(false);
            }
            _frames[index].SetActive(true);
        }
    }
}
