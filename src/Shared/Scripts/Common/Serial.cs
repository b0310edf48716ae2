using System;

namespace Shared.Scripts.Common
{
    /// <summary>
    /// The serial number of a mobile or an item; mobiles and items are numbered from two
    /// separate ranges, so a serial tells which of the two it names.
    /// </summary>
    public struct Serial
    {
        private const int MOBILE_FIRST = 0x00000001;
        private const int ITEM_FIRST = 0x40000000;

        private static int m_NextMobile = MOBILE_FIRST;
        private static int m_NextItem = ITEM_FIRST;

        private readonly int m_Value;

        public Serial( int _Value )
        {
            m_Value = _Value;
        }

        public int Value { get { return m_Value; } }

        public static Serial NewMobile { get { return new Serial( m_NextMobile++ ); } }
        public static Serial NewItem { get { return new Serial( m_NextItem++ ); } }

        /// <summary>
        /// Starts both ranges over, as a new battle does.
        /// </summary>
        public static void Reset()
        {
            m_NextMobile = MOBILE_FIRST;
            m_NextItem = ITEM_FIRST;
        }

        public static implicit operator Serial( int _Value ) { return new Serial( _Value ); }
        public static explicit operator int( Serial _Serial ) { return _Serial.m_Value; }

        public override bool Equals( object _Other )
        {
            return _Other is Serial && ((Serial)_Other).m_Value == m_Value;
        }

        public override int GetHashCode()
        {
            return m_Value;
        }

        public override string ToString()
        {
            return String.Format( "0x{0:X8}", m_Value );
        }
    }
}
