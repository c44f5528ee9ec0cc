// Stands in for DOTween (linear float tweens, run by the engine's frame loop) and namespaces named only in usings.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate void DOSetter<T>(T value);
}

namespace DG.Tweening.Plugins.Options
{
}

namespace Pixelplacement
{
}

namespace UnityEngine.EventSystems
{
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public static class DOTween
    {
        private class Tween
        {
            public DOSetter<float> Setter;
            public float From, To, Duration, Start;
        }

        private static readonly List<Tween> running = new List<Tween>();

        static DOTween()
        {
            Engine.FrameStarted += Advance;
            Engine.Resetting += running.Clear;
        }

        public static void To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            setter(startValue);
            if (duration <= 0f)
            {
                setter(endValue);
                return;
            }
            running.Add(new Tween { Setter = setter, From = startValue, To = endValue, Duration = duration, Start = Time.time });
        }

        private static void Advance()
        {
            foreach (Tween tween in running.ToArray())
            {
                float elapsed = Time.time - tween.Start;
                if (elapsed >= tween.Duration)
                {
                    running.Remove(tween);
                    tween.Setter(tween.To);
                }
                else
                {
                    tween.Setter(tween.From + (tween.To - tween.From) * (elapsed / tween.Duration));
                }
            }
        }
    }
}
