// Stands in for the engine's MonoBehaviour: coroutines (StartCoroutine/StopCoroutine, the yields), Invoke and
// CancelInvoke on simulated time. The life-cycle messages are sent by Engine (Loop.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName, null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name); return null; }
            var e = m.GetParameters().Length == 0 ? m.Invoke(this, null) as IEnumerator : null;
            return e == null ? null : StartCoroutine(e, methodName);
        }
        internal Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (destroyed || go == null || !go.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            Engine.coroutines.Add(co);
            co.Step();   // runs up to its first yield at once, as the engine does
            return co;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Engine.coroutines) if (c.owner == this && c.methodName == methodName) c.done = true;
        }

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);

    }

    // A running coroutine: an iterator stack (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;           // null: the next frame
        float until;
        int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator e, string methodName)
        {
            this.owner = owner; this.methodName = methodName; stack.Push(e);
        }
        internal WWW WaitsOn => wait as WWW;

        internal bool Ready
        {
            get
            {
                if (done) return false;
                if (wait is Coroutine c) return c.done;
                if (Time.frameCount <= frame) return false;   // as in the engine, other yields resume in a later frame
                switch (wait)
                {
                    case WaitForSeconds _: return Time.time >= until - 1e-5f;
                    case AsyncOperation a: return a.isDone;
                    case WWW w: return w.isDone;
                    default: return true;
                }
            }
        }

        internal void Step()
        {
            while (!done)
            {
                if (Object.Dead(owner)) { done = true; return; }
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;   // the nested iterator ended: the outer one goes on in this same step
                }
                object y = e.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = y; frame = Time.frameCount;
                if (y is WaitForSeconds ws) until = Time.time + ws.seconds;
                return;
            }
        }
    }
}
