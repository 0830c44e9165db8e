/*
 * Drives a single toast that slides and fades this object in from _hiddenOffset, holds, and slides
 * back out. Show sets the text and, if no animation is running, starts Animate. _animState stays 1
 * from then until Animate ends, so any Show during that time only swaps the text. Tween does the
 * per-frame interpolation of alpha and local position for both Animate and Hide.
 */
using System.Collections;
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI.GUI.CommonWidgets;
using Assets.Scripts.UI.GUI.Dives;
using Assets.Scripts.UI.GUI.LanguageSource;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.CommonUI
{
    public class ToastStatus : MonoBehaviour
    {
        [SerializeField] private GameObject _target;

        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Text _text;
        [SerializeField] private float _animInDuration = 1.0f;
        [SerializeField] private float _animOutDuration = 1.0f;
        [SerializeField] private float _preInShowDelay = 0.2f;

        [SerializeField] private float _onShowDuration = 0.5f;

        [SerializeField] Vector3 _hiddenOffset;
        public string Tag;

        public string Text
        {
            get { return _text.text; }
        }


        public void Start()
        {
            // The toast starts hidden. A zero-length Tween runs to its end inside StartCoroutine,
            // so alpha 0 and the hidden offset apply at once.
            Hide(duration: 0.0f, delay: 0.0f);
        }

        private int _animState;

        public void Show(string text = "", float duration = -1.0f)
        {
            SetText(text);

            // A duration of zero or less, including the default -1, only sets the text. A positive
            // duration only opens this gate; the timings come from the serialized fields.
            if (!(duration > 0.0f) || _animState > 0)
                return;

            _animState = 1;
            StartCoroutine(Animate(inDuration: _animInDuration, outDuration: _animOutDuration, delay: _onShowDuration));
        }

        public void Hide(float duration = 1.0f, float delay = 0.0f)
        {
            StartCoroutine(this.Tween(duration: 0.0f, startPosition: Vector3.zero, targetPosition: _hiddenOffset, startFade: 1.0f, endFade: 0.0f));
        }

        public void SetText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            _text.text = text;
        }

        public IEnumerator Tween(float duration, Vector3 startPosition, Vector3 targetPosition, float startFade, float endFade)
        {
            float startTime = Time.time;
            // Time advances by smoothDeltaTime rather than by rereading Time.time. Example: with
            // duration 1 starting at 10, at time 10.5 normalized is 0.5, so a 0-to-1 fade shows
            // alpha 0.5.
            float endTime = Time.time + duration;
            for (float time = Time.time; time < endTime; time += Time.smoothDeltaTime)
            {
                float normalized = Mathf.InverseLerp(startTime, endTime, time);

                canvasGroup.alpha = Mathf.Lerp(startFade, endFade, normalized);
                transform.localPosition = Vector3.Lerp(startPosition, targetPosition, normalized);

                yield return null;
            }
            // The loop can stop short of normalized 1, so the end values are set here. With
            // duration 0 the loop never runs and only these lines apply.
            canvasGroup.alpha = Mathf.Lerp(startFade, endFade, 1.0f);
            transform.localPosition = Vector3.Lerp(startPosition, targetPosition, 1.0f);
        }

        public IEnumerator Animate(float inDuration, float outDuration, float delay)
        {
            // Waits one frame, then with the field defaults runs a 0.2 s delay, 1 s in, a 0.5 s
            // hold and 1 s out, about 2.7 s in total.
            yield return null;
            yield return new WaitForSeconds(_preInShowDelay);
            yield return StartCoroutine(Tween(duration: inDuration, startPosition: _hiddenOffset, targetPosition: Vector3.zero, startFade: 0.0f, endFade: 1.0f));

            yield return new WaitForSeconds(delay);

            yield return StartCoroutine(Tween(duration: outDuration, startPosition: Vector3.zero, targetPosition: _hiddenOffset, startFade: 1.0f, endFade: 0.0f));

            // The state is reset only after the fade-out, which is what lets the next Show start a
            // new run.
            _animState = 0;
        }
    }
}
