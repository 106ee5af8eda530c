// Stand-in for the LeanTween tweening plug-in: tweens of a y position or a colour that run in game
// time (Engine.Step), end on their end value (a punch returns to where it started) and then call
// onComplete. Eases other than punch run linearly.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeOutQuart,
    easeOutExpo,
    punch
}

public class LTDescr
{
    internal GameObject target;
    internal Func<Color> read;
    internal Action<Color> write;
    internal Color from;
    internal Color to;
    internal bool started;
    internal float time;
    internal float delay;
    internal float passed;
    internal LeanTweenType ease;
    internal Action onComplete;
    internal Action<Color> onUpdate;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    public LTDescr setOnComplete(Action action)
    {
        onComplete = action;
        return this;
    }

    public LTDescr setOnUpdate(Action<Color> action)
    {
        onUpdate = action;
        return this;
    }
}

public static class LeanTween
{
    static List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return add(gameObject, () => new Color(t.position.x, t.position.y, t.position.z), c => t.position = new Vector3(c.r, c.g, c.b), to, time);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return add(gameObject, () => new Color(t.localPosition.x, t.localPosition.y, t.localPosition.z), c => t.localPosition = new Vector3(c.r, c.g, c.b), to, time);
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr tween = new LTDescr { target = gameObject, from = from, to = to, time = time, started = true };
        tweens.Add(tween);
        return tween;
    }

    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(t => t.target == gameObject);
    }

    // A position tween keeps its x and z and moves y from where it is when its delay has passed.
    static LTDescr add(GameObject gameObject, Func<Color> read, Action<Color> write, float toY, float time)
    {
        LTDescr tween = new LTDescr { target = gameObject, read = read, write = write, time = time };
        tween.to.g = toY;
        tweens.Add(tween);
        return tween;
    }

    internal static void reset()
    {
        tweens.Clear();
    }

    /// <summary>
    /// Tweens advance only when this is called with elapsed game seconds; the real plug-in advances
    /// them each frame from its own component.
    /// </summary>
    internal static void update(float seconds)
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween))
            {
                continue;
            }
            float step = seconds;
            if (tween.delay > 0)
            {
                tween.delay -= step;
                if (tween.delay > 0)
                {
                    continue;
                }
                step = -tween.delay;
            }
            if (!tween.started)
            {
                tween.started = true;
                tween.from = tween.read();
                tween.to = new Color(tween.from.r, tween.to.g, tween.from.b);
            }
            tween.passed += step;
            float progress = tween.time <= 0 ? 1 : Mathf.Clamp(tween.passed / tween.time, 0, 1);
            if (tween.ease == LeanTweenType.punch)
            {
                // A punch here is one half sine wave out to the end value and back, where the real
                // punch ease shakes past its value several times.
                progress = (float)Math.Sin(Math.PI * progress);
            }
            Color now = Color.Lerp(tween.from, tween.to, progress);
            tween.write?.Invoke(now);
            tween.onUpdate?.Invoke(now);
            if (tween.passed >= tween.time)
            {
                tweens.Remove(tween);
                tween.onComplete?.Invoke();
            }
        }
    }
}
