using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// 다른 스레드1 
/// 싱글톤
/// </summary>
public class HH_OtherThread
{
    private static HH_OtherThread instance;
    private static readonly object instanceLock = new object();
    Thread myThread;
    private int sleepTime = 100;
    private Queue<Action> tasks = new Queue<Action>();

    /// <summary>
    /// 생성자: 작업 스레드를 시작한다.
    /// </summary>
    public HH_OtherThread()
    {
        // Each constructed instance starts its own worker thread, in the background so that it does
        // not keep the process alive.
        this.myThread = new Thread(Main);
        myThread.IsBackground = true;
        myThread.Start();
    }

    /// <summary>
    /// 싱글톤
    /// </summary>
    public static HH_OtherThread Instance
    {
        get
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new HH_OtherThread();
                }
                return instance;
            }
        }
    }

    /// <summary>
    /// 메인 함수
    /// </summary>
    private void Main()
    {
        // The loop has no exit of its own; only Release ends it.
        while (myThread != null)
        {
            Action currentAction = null;

            lock (tasks) // lock 을 걸지 않고 작동시 버전에 따라 오류 발생
            {
                if (tasks.Count > 0)
                {
                    currentAction = tasks.Dequeue();
                }
            }

            // A queued null is dequeued and handled like an empty queue, so it only adds a 100 ms
            // sleep.
            if (currentAction == null)
            {
                // sleep비용을 줄이기 위해 체크하는 시간간격 늘림
                Thread.Sleep(sleepTime);
            }
            else
            {
                // The action runs outside the lock, so Enqueue callers are not blocked while it
                // runs. Jobs run one at a time, in queue order; a job that throws is logged and the
                // next one still runs.
                try
                {
                    currentAction();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }
    /// <summary>
    /// 이 스레드에 일을 넘길수 있다.
    /// 해당 정보는 Main에서 받아서 처리한다.
    /// </summary>
    public void Enqueue(Action action)
    {
        lock (tasks) // lock 을 걸지 않고 작동시 버전에 따라 오류 발생
        {
            tasks.Enqueue(action);
        }
    }

    /// <summary>
    /// 스레드 제거 함수
    /// </summary>
    public void Release()
    {

        if (myThread != null)
        {
            myThread = null;
        }

    }
    /// <summary>
    /// public으로 스레드 제거 함수
    /// </summary>
    public static void ReleaseInstance()
    {
        if (instance != null)
        {
            instance.Release();
            instance = null;
        }

    }

}
