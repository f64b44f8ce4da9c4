/*
 * Runs one fade coroutine at a time on this object's Image: a win or lose request opens the
 * matching frame through FrameCanvasSystem, then drives the image's alpha from 0 up to 1 and back
 * down to 0. A new request restarts the fade from alpha 0. Start must run before any request,
 * because it sets Instanse and the Image that SetAlpha writes to.
 */
using System;
using System.Collections;
using Assets.Game.UI.Frames;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.UI.Animations
{
    /// <summary>
    /// Opens the win or lose frame at once (the automatic level tester closes it on its next
    /// update), then fades the screen through this object's Image and back.
    /// </summary>
    public class FadeAnimation : MonoBehaviour
    {
        private const float FadeSeconds = 0.3f;

        public static FadeAnimation Instanse;

        private Image _image;

        private void Start()
        {
            Instanse = this;
            _image = gameObject.GetComponent<Image>();
            SetAlpha(0);
        }

        public void ShowWinForm()
        {
            Show(FrameCanvasSystem.Instanse.ShowWinForm);
        }

        public void ShowLoseForm()
        {
            Show(FrameCanvasSystem.Instanse.ShowLoseForm);
        }

        private void Show(Action showForm)
        {
            // Without this, a second request would leave two coroutines writing the alpha at the
            // same time.
            StopAllCoroutines();
            StartCoroutine(Fade(showForm));
        }

        private IEnumerator Fade(Action showForm)
        {
            showForm();
            // Alpha is time / FadeSeconds, so after 0.15 s it is 0.5; the loop stops once 0.3 s
            // have passed, so no frame is certain to land exactly on 1.
            for (float time = 0; time < FadeSeconds; time += Time.deltaTime)
            {
                SetAlpha(time / FadeSeconds);
                yield return null;
            }

            SetAlpha(1);

            for (float time = 0; time < FadeSeconds; time += Time.deltaTime)
            {
                SetAlpha(1 - time / FadeSeconds);
                yield return null;
            }

            SetAlpha(0);
        }

        private void SetAlpha(float alpha)
        {
            Color color = _image.color;
            color.a = alpha;
            _image.color = color;
        }
    }
}
