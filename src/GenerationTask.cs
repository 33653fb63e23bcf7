/*
 * Runs a generation step, one yield per PerformStep call, from an enumerator that the ExternalTask
 * delegate creates. A yielded IEnumerator is pushed on the Nested stack and run to its end before
 * the outer enumerator resumes. When the outer enumerator ends, each Finished subscriber is
 * invoked and running is cleared. Reset drops the enumerator, so the next PerformStep starts the
 * step over. setLevel is a console command that stores a parsed integer in
 * LevelGenManager.forcedLevel.
 */
using System;
using System.Collections;
using UnityEngine;
public class GenerationTask
{
    public GenerationTask(string stepname, LevelGenManager.ExternalTask externaltask)
    {
        StepName = stepname;
        ExternalTask = externaltask;
    }

    public bool running { get; protected set; }

    public string StepName { get; protected set; }

    protected IEnumerator Task;
    protected LevelGenManager.ExternalTask ExternalTask;
    public LevelGenManager.ManagerDelegate Finished;

    [Tilde.ConsoleCommand(null, "Sets the level starting level to be loaded - note requires restart, even numbers will cause ship collision -1 will return to default")]
    public static void setLevel(string[] args)
    {
        if (args.Length == 0)
        {
            Debug.Log("Input number to set level");
            return;
        }
        int lev = -1;
        // A non-numeric argument leaves forcedLevel unchanged.
        if (int.TryParse(args[0], out lev))
        {
            LevelGenManager.forcedLevel = lev;
        }
        else
        {
            Debug.Log("invalid arg");
        }
    }

    public bool PerformStep()
    {
        // Without a delegate this returns false, the same as a finished step, but Finished is not
        // invoked.
        if (ExternalTask == null)
            return false;
        if (Task == null)
        {
            Task = ExternalTask();
            running = true;
            // Clearing here discards nested enumerators left by an earlier run that Reset
            // abandoned.
            Nested.Clear();
        }
        if (Advance())
            return true;

        // Each subscriber is invoked separately, so one that throws is logged and the rest still
        // run.
        if (Finished != null)
            foreach (var i in Finished.GetInvocationList())
                try
                {
                    i.DynamicInvoke();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
        running = false;
        return false;
    }

    // An IEnumerator the step yields (Complex's MakeLaserTower) runs to its end before the step goes on, as a Unity
    // coroutine runs a nested one.
    protected System.Collections.Generic.Stack<IEnumerator> Nested = new System.Collections.Generic.Stack<IEnumerator>();

    /// <summary>
    /// Returns true after one non-IEnumerator value, null included, is yielded. It returns false
    /// only when the outer Task is exhausted. Example: Task yields X, and X yields null twice. The
    /// first call pushes X and returns true on X's first null; the next call returns true on X's
    /// second null; the third call pops X and moves Task on.
    /// </summary>
    bool Advance()
    {
        while (true)
        {
            IEnumerator top = Nested.Count > 0 ? Nested.Peek() : Task;
            if (!top.MoveNext())
            {
                if (Nested.Count == 0) return false;
                Nested.Pop();
                continue;
            }
            IEnumerator inner = top.Current as IEnumerator;
            if (inner == null) return true;
            Nested.Push(inner);
        }
    }

    public void Reset()
    {
        Task = null;
        running = false;
    }
}
