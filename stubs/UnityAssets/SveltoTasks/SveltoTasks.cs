// Stand-in for the Svelto.Tasks package: TaskRunner runs routines as coroutines of the engine's frame
// loop (on a runner object of its own), SerialTaskCollection runs routines one after the other.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskRunner
{
    private static TaskRunner _instance;
    private MonoRunner _runner;

    public static TaskRunner Instance
    {
        get { return _instance ?? (_instance = new TaskRunner()); }
    }

    /// <summary>Starts the routine on the frame loop; it runs to its first yield at once.</summary>
    public void Run(IEnumerator task)
    {
        if (_runner == null) _runner = new GameObject("TaskRunner").AddComponent<MonoRunner>();
        _runner.StartCoroutine(task);
    }

    /// <summary>isSimple: the task holds no nested task collections; here both kinds run alike.</summary>
    public void Run(IEnumerator task, bool isSimple)
    {
        Run(task);
    }

    private class MonoRunner : MonoBehaviour
    {
    }
}

namespace Svelto.Tasks
{
    /// <summary>Routines run in the order added, each to its end before the next starts.</summary>
    public class SerialTaskCollection : IEnumerable
    {
        private readonly List<IEnumerator> _tasks = new List<IEnumerator>();

        public void Add(IEnumerator task)
        {
            _tasks.Add(task);
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var task in _tasks) yield return task;
        }
    }
}
