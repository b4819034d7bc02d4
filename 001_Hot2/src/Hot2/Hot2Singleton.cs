/*
 * Lazily creates one instance per T on the first read of Instance, through the nested class's
 * static initializer, and accepts a non-public constructor.
 */
using System;
using UnityEngine;

namespace Hot2
{
    // 不继承mono
    public abstract class Hot2Singleton<T> where T : class
    {
        private static T instance;

        public static T Instance
        {
            get { return Nested.instance; }
        }
        protected Hot2Singleton() { }
        class Nested
        {
            public Nested() { }
            internal static readonly T instance = Activator.CreateInstance(typeof(T), true) as T;
        }
    }
}
