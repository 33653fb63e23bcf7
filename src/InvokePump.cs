using System;
using System.Collections.Concurrent;

/// <summary>
/// Runs on the main thread, at each Update, the work that the A* scan thread posts to it.
/// </summary>
public class InvokePump
{
    readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

    public void Invoke(Action work)
    {
        pending.Enqueue(work);
    }

    public void Update()
    {
        Action work;
        while (pending.TryDequeue(out work))
        {
            work();
        }
    }
}
