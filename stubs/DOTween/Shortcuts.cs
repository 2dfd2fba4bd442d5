// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Transform, Camera and the UI components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Tweener.Vector(target, duration, () => target.localScale, v => target.localScale = v, s => endValue);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => Tweener.Vector(target, duration, () => target.localScale, v => target.localScale = v,
                s => new Vector3(s.x, endValue, s.z));

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Move(target, false, s => endValue, duration, snapping);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Move(target, false, s => new Vector3(endValue, s.y, s.z), duration, snapping);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Move(target, false, s => new Vector3(s.x, endValue, s.z), duration, snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Move(target, true, s => endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Move(target, true, s => new Vector3(endValue, s.y, s.z), duration, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Move(target, true, s => new Vector3(s.x, endValue, s.z), duration, snapping);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => Move(target, true, s => new Vector3(s.x, s.y, endValue), duration, snapping);

        static Tweener Move(Transform t, bool local, Func<Vector3, Vector3> end, float duration, bool snapping)
            => local
                ? Tweener.Vector(t, duration, () => t.localPosition, v => t.localPosition = v, end, snapping)
                : Tweener.Vector(t, duration, () => t.position, v => t.position = v, end, snapping);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Tweener.Vector(target, duration, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v),
                s => RotationEnd(s, endValue, mode));

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Tweener.Vector(target, duration, () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v),
                s => RotationEnd(s, endValue, mode));

        // Fast takes the short way round on each axis; FastBeyond360 turns by the full difference.
        static Vector3 RotationEnd(Vector3 from, Vector3 end, RotateMode mode)
        {
            if (mode == RotateMode.FastBeyond360) return end;
            Vector3 d = end - from;
            return from + new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
        }

        static float Wrap(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f;
            else if (a < -180f) a += 360f;
            return a;
        }

        /// <summary>
        /// DOTween's DOJump returns a Sequence, not a Tweener as in this stub.
        /// </summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
            => Jump(target, false, endValue, jumpPower, numJumps, duration, snapping);

        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
            => Jump(target, true, endValue, jumpPower, numJumps, duration, snapping);

        static Tweener Jump(Transform t, bool local, Vector3 end, float power, int jumps, float duration, bool snapping)
        {
            Vector3 from = new Vector3();
            var tw = new Tweener(t, duration);
            tw.begin = () => from = local ? t.localPosition : t.position;
            tw.apply = (p, n) =>
            {
                float h = p >= 1f ? 0f : power * MathF.Abs(MathF.Sin(MathF.PI * jumps * p));
                Vector3 v = from + (end - from) * p + Vector3.up * h;
                if (snapping) v = Tweener.Round(v);
                if (local) t.localPosition = v; else t.position = v;
            };
            return TweenRunner.Add(tw);
        }

        /// <summary>
        /// strength, vibrato, randomness and fadeOut are ignored by these shakes, and the target is
        /// only held in place. DOTween's shakes instead move the target by random offsets shaped by
        /// these arguments.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
            => Tweener.Hold(target, duration, () => target.localPosition, v => target.localPosition = v);

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
            => Tweener.Hold(target, duration, () => target.localRotation, q => target.localRotation = q);

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
            => Tweener.Hold(target, duration, () => target.localScale, v => target.localScale = v);

        public static Tweener DOShakeRotation(this Camera target, float duration, float strength = 90, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
            => Tweener.Hold(target, duration, () => target.transform.localRotation, q => target.transform.localRotation = q);

        // Kills the tweens whose target is this component, completing them first when asked.
        public static int DOKill(this Component target, bool complete = false) => TweenRunner.ForTarget(target, complete, true);

        // Sends the tweens whose target is this component to their end, firing OnComplete.
        public static int DOComplete(this Component target, bool withCallbacks = false) => TweenRunner.ForTarget(target, true, false);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Tweener.Float(target, duration, () => target.alpha, a => target.alpha = a, endValue);

        public static Tweener DOFade(this Image target, float endValue, float duration)
            => Tweener.Float(target, duration, () => target.color.a, a =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue);

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
            => Tweener.Float(target, duration, () => target.value, v => target.value = v, endValue, snapping);

        // Types the new text in from the left over the duration.
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true,
            ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled, scrambleMode and scrambleChars are ignored, so tags count as plain
            // characters and no scramble shows. The text also starts from empty, whereas DOTween
            // starts from the current text and replaces it character by character.
            string end = endValue ?? "";
            return Tweener.Float(target, duration, () => 0f,
                p => target.text = p >= 1f ? end : end.Substring(0, (int)(end.Length * Math.Clamp(p, 0f, 1f))), 1f);
        }
    }
}
