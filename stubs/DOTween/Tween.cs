// Stand-in for the DOTween tweening library (namespace DG.Tweening): a small working replacement
// written from what the game's scripts call. A tween waits its delay, then moves its value from the
// start (read when it starts) to the end over the duration with the ease, then calls OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, InQuad, OutBounce }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, complete;
        internal TweenCallback onComplete;

        // Puts the tween at `time` seconds after its creation; fires OnComplete once at the end.
        internal virtual void Goto(float time)
        {
            if (complete || time < delay)
                return;
            if (!started)
            {
                started = true;
                Begin();
            }
            float f = duration <= 0 ? 1f : Mathf.Clamp01((time - delay) / duration);
            Apply(Eased(f));
            if (f >= 1f)
            {
                complete = true;
                if (onComplete != null)
                    onComplete();
            }
        }

        internal virtual void Begin() { }
        internal virtual void Apply(float f) { }

        float Eased(float f)
        {
            switch (ease)
            {
                case Ease.InQuad: return f * f;
                case Ease.OutQuad: return 1f - (1f - f) * (1f - f);
                default: // OutBounce: falls to the end and bounces three times, smaller each time
                    if (f < 1f / 2.75f) return 7.5625f * f * f;
                    if (f < 2f / 2.75f) { f -= 1.5f / 2.75f; return 7.5625f * f * f + 0.75f; }
                    if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return 7.5625f * f * f + 0.9375f; }
                    f -= 2.625f / 2.75f; return 7.5625f * f * f + 0.984375f;
            }
        }
    }

    /// <summary>A tween of one value: `begin` reads the start (relative or not) and gives the setter by eased fraction.</summary>
    public class Tweener : Tween
    {
        readonly Func<bool, Action<float>> _begin;
        Action<float> _set;

        internal Tweener(object target, float duration, Func<bool, Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            _begin = begin;
            TweenDriver.Play(this);
        }

        internal override void Begin() { _set = _begin(relative); }
        internal override void Apply(float f) { _set(f); }
    }

    /// <summary>Plays the tweens inserted into it, each at its own time from the sequence's start.</summary>
    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();

        // A sequence starts when Play is called, once its tweens are inserted.
        internal Sequence() { }

        public Sequence Insert(float atPosition, Tween t)
        {
            TweenDriver.Remove(t);
            _items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            return this;
        }

        internal override void Goto(float time)
        {
            if (complete)
                return;
            foreach (var item in _items)
                item.Value.Goto(time - item.Key);
            if (_items.TrueForAll(item => item.Value.complete))
            {
                complete = true;
                if (onComplete != null)
                    onComplete();
            }
        }
    }
}
