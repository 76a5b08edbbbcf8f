/*
 * Keeps released objects on a stack for reuse. Get pops the most recently released object, or
 * builds one with new T() when the stack is empty, then runs the optional get action on it.
 * Release runs the optional release action and pushes the object back; either action may be null.
 * ReleasePool only empties the stack, so objects already handed out stay valid and can be released
 * into it later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace QUALEREX.Usefully
{
    /// <summary>
    /// 任意のオブジェクトを自作プールからGET/RELEASEできるように
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObjectPool<T> where T : new()
    {
        /// <summary>
        /// T型を格納するStack
        /// </summary>
        private readonly Stack<T> m_stack = new Stack<T>();

        /// <summary>
        /// GET時に毎回実行したい処理があるなら
        /// </summary>
        private readonly UnityEngine.Events.UnityAction<T> m_getAction;

        /// <summary>
        /// RELEASE時に毎回実行したい処理があるなら
        /// </summary>
        private readonly UnityEngine.Events.UnityAction<T> m_releaseAction;

        /// <summary>
        /// 自作コンストラクタ
        /// </summary>
        /// <param name="get_action">GET時に毎回実行したい処理</param>
        /// <param name="relase_action">RELEASE時に毎回実行したい処理</param>
        public ObjectPool(UnityEngine.Events.UnityAction<T> get_action, UnityEngine.Events.UnityAction<T> relase_action)
        {
            m_getAction = get_action;
            m_releaseAction = relase_action;
        }


        /// <summary>
        /// プールからT型を取ってくる
        /// </summary>
        /// <returns>プール済みのT型のなにか</returns>
        public T Get()
        {
            var ele = GetElement();
            m_getAction?.Invoke(ele);
            return ele;
        }

        /// <summary>
        /// 要素が空ならnewして返す。プールにあるなら、それ返す
        /// </summary>
        /// <returns></returns>
        private T GetElement()
        {
            if (m_stack.Any())
            {
                return m_stack.Pop();
            }

            return new T();
        }


        /// <summary>
        /// プールに返却する
        /// </summary>
        /// <param name="ele">今GETしてきたT型</param>
        public void Release(T ele)
        {
            // The duplicate check compares only with the top of the stack. Releasing the same
            // object twice in a row is ignored, and its release action does not run a second time.
            if (m_stack.Any() && ReferenceEquals(m_stack.Peek(), ele))
            {
                Debug.Log("既に返却済み");
                return;
            }

            // The release action runs before the push, so an object is already reset when a later
            // Get returns it.
            m_releaseAction?.Invoke(ele);
            m_stack.Push(ele);
        }


        /// <summary>
        /// Poolに今入ってるオブジェクトを全て削除する
        /// </summary>
        public void ReleasePool()
        {
            m_stack.Clear();
        }


    }
}
