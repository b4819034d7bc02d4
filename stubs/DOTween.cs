// Stand-in for DOTween (DG.Tweening), which no registry serves here: a float tween that, after
// its duration in real time, sets the end value and runs its OnComplete callback.
using System;
using System.Threading.Tasks;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public class Tweener
    {
        internal TweenCallback onComplete;
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tweener = new Tweener();
            Task.Delay(TimeSpan.FromSeconds(duration)).ContinueWith(_ =>
            {
                setter(endValue);
                tweener.onComplete?.Invoke();
            });
            return tweener;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tweener
        {
            t.onComplete = action;
            return t;
        }
    }
}
