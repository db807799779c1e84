// Stand-in for the DOTween tweening library (namespace DG.Tweening): the static entry points and the
// behaviour that advances every tween on engine frames (made on first use).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        /// <summary>Jumps every running tween of `targetOrId` to its end (OnComplete fires); returns how many.</summary>
        public static int Complete(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in TweenDriver.Running())
            {
                if (!t.complete && t.target != null && ReferenceEquals(t.target, targetOrId))
                {
                    t.Goto(float.MaxValue);
                    count++;
                }
            }
            return count;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            return new Tweener(null, 0f, rel => f => { }) { delay = delay, onComplete = callback };
        }
    }

    internal class TweenDriver : MonoBehaviour
    {
        static TweenDriver _driver;
        readonly List<Tween> _tweens = new List<Tween>();

        static TweenDriver Driver
        {
            get
            {
                if (_driver == null)
                {
                    GameObject go = new GameObject("DOTween");
                    Object.DontDestroyOnLoad(go);
                    _driver = go.AddComponent<TweenDriver>();
                }
                return _driver;
            }
        }

        internal static void Remove(Tween t) { Driver._tweens.Remove(t); }
        internal static void Play(Tween t) { if (!t.complete && !Driver._tweens.Contains(t)) Driver._tweens.Add(t); }
        internal static List<Tween> Running() { return new List<Tween>(Driver._tweens); }

        void Update()
        {
            foreach (Tween t in _tweens.ToArray())
            {
                t.elapsed += Time.deltaTime;
                t.Goto(t.elapsed);
            }
            _tweens.RemoveAll(t => t.complete);
        }
    }
}
