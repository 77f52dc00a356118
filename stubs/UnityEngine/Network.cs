// Stand-in for the Unity engine (not Unity's code): legacy networking with no server.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class NetworkView : Behaviour
    {
        private bool m_isMine = true;

        /// <summary>
        /// Here isMine starts true and has a setter; in Unity it is read-only and tells whether the
        /// local peer owns the view.
        /// </summary>
        public bool isMine { get { return m_isMine; } set { m_isMine = value; } }
    }

    public static class Network
    {
        private static bool s_isClient;
        private static bool s_isServer;

        public static bool isClient { get { return s_isClient; } set { s_isClient = value; } }
        public static bool isServer { get { return s_isServer; } set { s_isServer = value; } }

        /// <summary>
        /// Only queues a local destroy here; Unity's Network.Destroy also removes the object on the
        /// connected peers.
        /// </summary>
        public static void Destroy(Object target) { Object.Destroy(target); }
    }

    public struct NetworkMessageInfo
    {
        public double timestamp;
    }

    // Writes values to its buffer in order, or reads them back in the same order.
    public class BitStream
    {
        private readonly List<object> m_buffer;
        private readonly bool m_isWriting;
        private int m_readIndex;

        public BitStream(bool isWriting)
        {
            m_isWriting = isWriting;
            m_buffer = new List<object>();
        }

        // A reading stream over what another stream wrote.
        public BitStream(BitStream written)
        {
            m_isWriting = false;
            m_buffer = new List<object>(written.m_buffer);
        }

        public bool isWriting { get { return m_isWriting; } }
        public bool isReading { get { return !m_isWriting; } }

        public void Serialize(ref bool value) { Transfer(ref value); }
        public void Serialize(ref char value) { Transfer(ref value); }
        public void Serialize(ref int value) { Transfer(ref value); }
        public void Serialize(ref float value) { Transfer(ref value); }
        public void Serialize(ref Vector3 value) { Transfer(ref value); }

        private void Transfer<T>(ref T value)
        {
            if (m_isWriting)
            {
                m_buffer.Add(value);
                return;
            }
            if (m_readIndex >= m_buffer.Count || !(m_buffer[m_readIndex] is T))
            {
                throw new InvalidOperationException("BitStream: no " + typeof(T).Name + " to read at position " + m_readIndex);
            }
            value = (T)m_buffer[m_readIndex++];
        }
    }
}
