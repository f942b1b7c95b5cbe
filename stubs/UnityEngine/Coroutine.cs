// Stand-in for the game engine's coroutine types (UnityEngine): Coroutine, YieldInstruction and the
// waits that a script yields (WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate), and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;

        public bool isDone => _isDone;

        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Other }

        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        internal readonly string _methodName;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal Wait _wait;
        internal int _frame;
        internal float _until;
        internal object _waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _root = routine;
            _methodName = methodName;
            _stack.Push(routine);
        }

        // Runs the routine up to its next yield and notes what it waits for.
        internal void Step()
        {
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _done = true;
                    return;
                }
                if (_done) return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) _done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _frame = Time.frameCount;
                _waitFor = y;
                switch (y)
                {
                    case WaitForSeconds w:
                        _wait = Wait.Seconds;
                        _until = Time.time + w._seconds;
                        break;
                    case WaitForEndOfFrame _:
                        _wait = Wait.EndOfFrame;
                        break;
                    case WaitForFixedUpdate _:
                        _wait = Wait.FixedUpdate;
                        break;
                    case Coroutine _:
                    case AsyncOperation _:
                    case WWW _:
                        _wait = Wait.Other;
                        break;
                    default:
                        _wait = Wait.Frame;
                        break;
                }
                return;
            }
        }

        // Whether the routine may go on in the update pass of the current frame.
        internal bool ReadyInUpdate()
        {
            switch (_wait)
            {
                case Wait.Frame: return Time.frameCount > _frame;
                case Wait.Seconds: return Time.frameCount > _frame && Time.time >= _until;
                case Wait.Other:
                    switch (_waitFor)
                    {
                        case Coroutine c: return c._done;
                        case AsyncOperation op: return op.isDone;
                        case WWW www: return www.isDone;
                    }
                    return true;
                default: return false;
            }
        }
    }
}
