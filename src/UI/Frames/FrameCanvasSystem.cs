/*
 * Frame manager singleton. It finds eleven frames as children named after the FrameTypes values,
 * shows one at a time, and sets the cameras, the canvas and the shared background, bars and waves
 * for each. Every show passes through ShowForm, which closes all frames, logs the frame and, for
 * four types, pushes it on a back stack that OnCloseButton pops to decide what to reopen. Other
 * classes reach it through Instanse, which is set in Start.
 */
using System.Collections.Generic;
using Assets.Game.Contracts;
using Assets.Game.Enums;
using Assets.Game.Helpers;
using Assets.Game.Machines;
using Assets.Game.Queue;
using Assets.Game.Tools;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames.Base;
using TMPro;
using UnityEngine;
using SmartLocalization;

namespace Assets.Game.UI.Frames
{
    public class FrameCanvasSystem : MonoBehaviour
    {
        public static FrameCanvasSystem Instanse;
        private FrameBase[] _frames;
        public Camera GameCamera;
        public Camera UiCamera;
        public Canvas GameCanvas;
        public GameObject WavesObject;
        public GameObject BackGround;
        public GameObject BottomFrame;
        public GameObject TopFrame;

        /// <summary>
        /// Holds FrameTypes values as ints; ShowForm pushes only the Win, Lose, Splash and Settings
        /// frames, and ShowShopFromGame pushes GameFrame.
        /// </summary>
        private Stack<int> _prevStack = new Stack<int>();

    

        private void Start()
        {
            Instanse = this;
            GameObject test = gameObject.transform.FindChild("TestFrame").gameObject;
            if (this._frames == null)
            {
                // Each frame sits at the index equal to its FrameTypes value; ShowFormFromIndex
                // and the index that CloseAll returns both rely on this.
                FrameBase[] frames = new FrameBase[11];
                for (byte i = 0; i < 11; i++)
                {
                    frames[i] = this.gameObject.transform.FindChild(((FrameTypes)i).ToString()).GetComponent<FrameBase>();
                }

                this._frames = frames;
            }

            // With TestFrame active in the scene its developer frame drives the game, so no frame
            // is shown here; the frame list is still built for it, and the sounds are loaded, as
            // PegiFrame does otherwise.
            if (test.activeSelf)
            {
                AudioHelper.Init();
                return;
            }

            // Translations are applied to every frame before the first one is shown.
            this.OnLanguageChanged();
            this.ShowForm(FrameTypes.PegiFrame);
        }

        public void OnLanguageChanged()
        {
            for (int index = 0; index < this._frames.Length; index++)
            {
                TranslateHelper.Translate(this._frames[index].gameObject, true);
            }
        }

        private void OnShowShopFromGameFrame()
        {
            // Runs after ShowForm has given the shop the default UI camera and bars. It switches
            // back to the game camera with the background shown and the bars and waves hidden, the
            // same setup as GameFrame.
            this.GameCamera.enabled = true;
            this.UiCamera.enabled = false;
            this.WavesObject.SetActive(false);
            this.GameCanvas.worldCamera = this.GameCamera;
            this.BackGround.SetActive(true);
            this.BottomFrame.SetActive(false);
            this.TopFrame.SetActive(false);
        }

        private void OnShowForm(FrameTypes type)
        {
            // Pegi, Game and Tutor frames use the game camera with the bars and waves hidden, and
            // only GameFrame shows the background. All other frames use the UI camera with the
            // bars and waves shown.
            this.GameCanvas.renderMode = RenderMode.WorldSpace;
            switch (type)
            {
                case FrameTypes.PegiFrame:
                    this.GameCamera.enabled = true;
                    this.UiCamera.enabled = false;
                    this.WavesObject.SetActive(false);
                    this.GameCanvas.worldCamera = this.GameCamera;
                    this.BackGround.SetActive(false);
                    this.BottomFrame.SetActive(false);
                    this.TopFrame.SetActive(false);
                    break;

                case FrameTypes.GameFrame:
                    this.GameCamera.enabled = true;
                    this.UiCamera.enabled = false;
                    this.WavesObject.SetActive(false);
                    this.GameCanvas.worldCamera = this.GameCamera;
                    this.BackGround.SetActive(true);
                    this.BottomFrame.SetActive(false);
                    this.TopFrame.SetActive(false);
                    break;

                case FrameTypes.TutorFrame:
                    this.GameCamera.enabled = true;
                    this.UiCamera.enabled = false;
                    this.WavesObject.SetActive(false);
                    this.GameCanvas.worldCamera = this.GameCamera;
                    this.BackGround.SetActive(false);
                    this.BottomFrame.SetActive(false);
                    this.TopFrame.SetActive(false);
                    break;

                default:
                    this.GameCamera.enabled = false;
                    this.UiCamera.enabled = true;
                    this.WavesObject.SetActive(true);
                    this.GameCanvas.worldCamera = this.UiCamera;
                    this.BackGround.SetActive(false);
                    this.BottomFrame.SetActive(true);
                    this.TopFrame.SetActive(true);
                    break;
            }
        }

        public int CloseAll()
        {
            // Returns the index of the active frame, or -1 when none was active; if several were
            // active, the highest index is returned.
            int index = -1;
            for (int i = 0; i < this._frames.Length; i++)
            {
                if (this._frames[i].gameObject.activeSelf)
                {
                    this._frames[i].gameObject.SetActive(false);
                    index = i;
                }
            }

            return index;
        }

        private FrameBase ShowForm(FrameTypes type)
        {
            this.CloseAll();

            GooglePlayAnalitics.ShowFrame(type);

            switch (type)
            {

                case FrameTypes.WinFrame:
                case FrameTypes.LoseFrame:
                case FrameTypes.SplashFrame:
                case FrameTypes.SettingsFrame:
                    this._prevStack.Push((int)type);
                    break;
            }

            return this.ShowFormFromIndex((int)type);
        }

        private FrameBase ShowFormFromIndex(int formIndex)
        {
            FrameBase form = this._frames[formIndex];
            // The frame is activated and refreshed before the cameras and shared objects are set
            // for it.
            form.gameObject.SetActive(true);
            form.OnRefresh();
            this.OnShowForm((FrameTypes)formIndex);
            return form;
        }

        public void ClearStackWithoutFirst()
        {
            // Pops down to the bottom entry, so a stack of Splash then Settings becomes just
            // Splash.
            while (this._prevStack.Count > 1)
            {
                this._prevStack.Pop();
            }
        }

        public void OnCloseButton()
        {
            int closedFrameIndex = CloseAll();
            if (this._prevStack.Count > 0)
            {
                // The closed frame is dropped only when it is on top; then the entry beneath it is
                // popped and reopened, and ShowForm pushes it again if it is a tracked type. With
                // Splash then Settings and Settings open, Settings is dropped and Splash is
                // reopened. With an empty stack, every frame simply closes.
                if (closedFrameIndex == this._prevStack.Peek())
                {
                    this._prevStack.Pop();
                }

                if (this._prevStack.Count > 0)
                {
                    this.ShowForm((FrameTypes)this._prevStack.Pop());
                }
            }

            // Closing any frame also lifts a ball freeze and sets QueueBoard's SkipClick, as the
            // GameFrame actions do before they touch the board.
            if (BallCollection.IsFreeze)
            {
                BallCollection.SetFreeze(false);
                QueueBoard.Instanse.SkipClick = true;
            }
        }

        public void ShowSplash()
        {
            // These four shows start a fresh history, so the stack then holds only the shown
            // frame, or nothing in the case of GameFrame.
            this._prevStack.Clear();
            this.ShowForm(FrameTypes.SplashFrame);
        }

        public void ShowLoseForm()
        {
            this._prevStack.Clear();
            this.ShowForm(FrameTypes.LoseFrame);

            GooglePlayAnalitics.LogGameLose(GamePrefs.SelectedLevel);
        }

        public void ShowGameForm()
        {
            this._prevStack.Clear();

            this.ShowForm(FrameTypes.GameFrame);
        }

        public void ShowWinForm()
        {
            this._prevStack.Clear();
            // Set before ShowForm so that the flag is already true when WinFrame.OnRefresh is
            // called.
            WinFrame.IsBegin = true;
            this.ShowForm(FrameTypes.WinFrame);
        }

        public void ShowShopFromGame()
        {
            // GameFrame goes under the shop. Closing the shop then finds a frame that is not on
            // top, so it pops GameFrame and reopens it.
            this._prevStack.Push((int)FrameTypes.GameFrame);
            (this.ShowForm(FrameTypes.ShopFrame) as ShopFrame).ShowShadow();
            // Must follow ShowForm, because it overrides that call's camera setup.
            this.OnShowShopFromGameFrame();
        }

        public void ShowShop()
        {
            this.ShowForm(FrameTypes.ShopFrame);
        }

        public void ShowLanguageForm()
        {
            // Neither clears nor pushes the stack. From Settings the stack stays Splash then
            // Settings, so closing this frame pops Settings, reopens it and pushes it back.
            this.ShowForm(FrameTypes.LanguageFrame);
        }

        public TutorFrame ShowTutor()
        {
            // Tutor, levels and settings first trim the history to its bottom entry, so going back
            // from them returns there.
            this.ClearStackWithoutFirst();
            return this.ShowForm(FrameTypes.TutorFrame) as TutorFrame;
        }

        public void ShowLevels()
        {
            this.ClearStackWithoutFirst();
            this.ShowForm(FrameTypes.LevelsFrame);
        }

        public void ShowSettings()
        {
            this.ClearStackWithoutFirst();
            this.ShowForm(FrameTypes.SettingsFrame);
        }
    }
}
