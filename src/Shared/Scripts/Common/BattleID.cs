/*
 * Identifies a battle by its ordered player ids and an Int64 start time. Equality compares both by
 * value, and the hash is cached in m_HashCode by RecalcHash. The players-and-time constructor
 * computes the hash. The setters and the parameterless constructor do not compute it, so
 * RecalcHash must be called after them. INVALID_ID, with no players and long.MaxValue, is the
 * value IsValid tests against.
 */
using System;
using System.Text;


namespace Shared.Scripts.Common
{
    public class BattleID
    {
        private int[] m_Players;
        private long m_StartTime;
        /// <summary>
        /// Cached result of RecalcHash, returned as is by GetHashCode.
        /// </summary>
        private int m_HashCode;

        public static BattleID INVALID_ID = new BattleID( new int[0], long.MaxValue );

        public BattleID()
        {
        }

        public BattleID( int[] _Players, long _StartTime )
        {
            m_Players = _Players;
            m_StartTime = _StartTime;
            RecalcHash();
        }

        public int[] Players
        {
            get { return m_Players; }
            set { m_Players = value; }
        }

        public long StartTime
        {
            get { return m_StartTime; }
            set { m_StartTime = value; }
        }

        public override bool Equals( object _other )
        {
            if (!(_other is BattleID))
            {
                return false;
            }

            BattleID testedBattleID = (BattleID)_other;
            // Null or non-BattleID input fails the type check above. Players must then match in
            // the same order, so [1,2] and [2,1] differ.
            if (testedBattleID.m_StartTime != m_StartTime || testedBattleID.m_Players.Length != m_Players.Length)
            {
                return false;
            }

            for (int i = 0; i < m_Players.Length; ++i)
            {
                if (m_Players[i] != testedBattleID.m_Players[i])
                {
                    return false;
                }
            }

            return true;
        }

        public bool IsValid()
        {
            return !Equals( INVALID_ID );
        }

        public override int GetHashCode()
        {
            return m_HashCode;
        }

        /// <summary>
        /// Joins player ids and the start time with underscores, e.g. players [1,2] at 500 give
        /// "1_2_500". With no players only the time is written.
        /// </summary>
        public string ToFileName()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var playerID in Players)
            {
                sb.Append( playerID ).Append( "_" );
            }
            sb.Append( m_StartTime );

            return sb.ToString();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append( "BattleID[" );
            foreach (var player in m_Players)
            {
                sb.Append( "P:" + player );
            }
            // The start time is read as DateTime ticks; the invalid id's time is none.
            sb.Append( "] Time " ).Append( IsValid() ? new DateTime( m_StartTime ).ToLongTimeString() : "none" );

            return sb.ToString();
        }

        public void RecalcHash()
        {
            // Each step is hash = hash*32 + id, wrapping in the default unchecked context. For
            // players [1,2] and time 0, the steps give 1, then 34, then 34*31+0 = 1054. The cast
            // keeps only the low 32 bits of the time.
            int hashCode = 0;
            for (int i = 0; i < m_Players.Length; ++i)
            {
                hashCode += (hashCode * 31 + m_Players[i]);
            }
            m_HashCode = hashCode * 31 + (int)m_StartTime;
        }
    }
}
