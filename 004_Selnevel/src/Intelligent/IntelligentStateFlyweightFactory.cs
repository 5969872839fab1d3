/*
 * Hands out one cached state object per allowed state type, creating it on first request with the
 * given MainPage as its constructor argument and reusing it afterwards. Only
 * IntelligentStateRunning and IntelligentStateRebooting are accepted. The cache is accessed under
 * lockObject.
 */
using System;
using System.Collections.Generic;

namespace Selnevel.Intelligent
{
    class IntelligentStateFlyweightFactory
    {
        private static IntelligentStateFlyweightFactory instance;
        private Dictionary<Type, MainPage.AbstractIntelligentState> dictionary;
        // ロック用のオブジェクト
        private object lockObject;

        internal static IntelligentStateFlyweightFactory GetInstance()
        {
            if(null == instance)
            {
                instance = new IntelligentStateFlyweightFactory();
            }
            return instance;
        }
        
        private IntelligentStateFlyweightFactory()
        {
            this.dictionary = new Dictionary<Type, MainPage.AbstractIntelligentState>();
            this.lockObject = new object();
        }

        internal MainPage.AbstractIntelligentState GetIntelligentState(Type t, MainPage mainPage)
        {
            lock (this.lockObject)
            {
                this.checkParam(t);
                MainPage.AbstractIntelligentState state = null;
                if (!(this.dictionary.TryGetValue(t, out state)))
                {
                    // The MainPage is used only at creation: later requests for the same type
                    // return the state built with the first MainPage passed in.
                    state = (MainPage.AbstractIntelligentState)Activator.CreateInstance(t, mainPage);
                    this.dictionary.Add(t, state);
                }
                return state;
            }
        }
        
        /// <summary>
        /// Throws ArgumentOutOfRangeException for any other type, before the cache is consulted.
        /// </summary>
        protected void checkParam(Type t)
        {
            // 生成可能な状態の型かどうかのチェック
            if (!typeof(MainPage.IntelligentStateRunning).Equals(t) && !typeof(MainPage.IntelligentStateRebooting).Equals(t))
            {
                // 上記以外の型を使用した場合は、ArgumentOutOfRangeExceptionを投げる(FlyweigtPatternの特性)
                throw new ArgumentOutOfRangeException(string.Format("T is invalid type({0}).", t.ToString()));
            }
        }
    }
}
