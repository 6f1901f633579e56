using UnityEngine;

/// <summary>
/// A simple time helper class, allows counting time.
/// </summary>
public class CountdownTimer
{

    /// <summary>
    /// timeLeft only changes in Update, so HasElapsed and GetRemainingTime lag until Update is
    /// called.
    /// </summary>
    private float duration;
    private float timeLeft;
    private float nextActionTime;
    private bool paused;
    private bool ignoreTimeScale;

    /// <summary>
    /// Initializes a new instance of the <see cref="CountdownTimer"/> class.
    /// </summary>
    /// <param name="duration">The amount of time to count down.</param>
    public CountdownTimer(float duration, bool ignoreTimeScale = false)
    {
        this.duration = duration;
        paused = false;
        this.ignoreTimeScale = ignoreTimeScale;
        Reset();
    }

    /// <summary>
    /// Updates the time left according to the duration.  If it does not have elapsed yet,
    /// the <see cref="HasElapsed"/> method will return <code>False</code>.
    /// </summary>
    public void Update()
    {
        // Once elapsed, Update stops, so timeLeft holds its last value, which is zero or a little
        // below, until Reset.
        if (paused || HasElapsed())
            return;
        // Real time keeps running during pause or slow motion; Time.time follows the time scale.
        if (ignoreTimeScale)
            timeLeft = nextActionTime - Time.realtimeSinceStartup;
        else
            timeLeft = nextActionTime - Time.time;

    }

    /// <summary>
    /// Resets the current time left so that the next call <see cref="HasElapsed"/> will return False.
    /// </summary>
    public void Reset()
    {
        timeLeft = duration;
        if (ignoreTimeScale)
            nextActionTime = Time.realtimeSinceStartup + timeLeft;
        else
            nextActionTime = Time.time + timeLeft;
    }

    public void Reset(float newDuration)
    {
        duration = newDuration;
        Reset();
    }

    /// <summary>
    /// The amount of time elapsed since the start of the timer.
    /// </summary>
    /// <returns>The elapsed time in seconds.</returns>
    public float TimeElapsed()
    {
        return duration - timeLeft;
    }

    /// <summary>
    /// Gets the amount of time left before the end of the timer, even if past-due.
    /// </summary>
    /// <returns>The remaining time in seconds.</returns>
    public float GetRemainingTime()
    {
        return timeLeft;
    }

    /// <summary>
    /// Gets the Duration of the timer.
    /// </summary>
    /// <returns>The duration in seconds.</returns>
    public float GetDuration() { return duration; }

    /// <summary>
    /// Determines whether the timer has expired.
    /// </summary>
    /// <returns><code>True</code> if the specified amount of time has elapsed. Otherwise, false.</returns>
    public bool HasElapsed()
    {
        return timeLeft <= 0; 
    }

    public void Pause()
    {
        paused = true;
    }

    public void Resume()
    {
        // Rebuilds the deadline from the time left, so the time spent paused is not counted.
        if (ignoreTimeScale)
            nextActionTime = Time.realtimeSinceStartup + timeLeft;
        else
            nextActionTime = Time.time + timeLeft;
        paused = false;
    }
}
