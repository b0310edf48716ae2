/*
 * Static store of numbered commands that runs them strictly in ID order. Add files a command under
 * its index. Process runs the command whose index is next, and the index advances only when that
 * command is present.
 */
using System;
using UnityEngine;
using Shared.Scripts.Network;
using System.Collections.Generic;

namespace Command
{
    public class Buffer
    {
        private static Dictionary<int, ICommand> m_Buffer = new Dictionary<int, ICommand>();

		/// <summary>
		/// Index of the last command handed out; starting at -1 makes the first expected ID 0.
		/// </summary>
		private static int m_Index = -1;

		/// <summary>
		/// Returns null without advancing while the next ID is absent, so a gap holds back every
		/// later command.
		/// </summary>
		public static ICommand PopCommand
        {
			get {
				ICommand cmd = null;
				if(m_Buffer.TryGetValue(CommandID, out cmd))
					++m_Index;

				return cmd;
			}
        }
        public static int CommandID
        {
			get { return (m_Index+1); }
        }

		public static void Reset()
		{
			m_Buffer.Clear ();
			m_Index = -1;
		}

        /// <summary>
        /// A duplicate index makes Dictionary.Add throw, and the exception is dropped, so the first
        /// command under an index is kept.
        /// </summary>
        public static void Add(int _Index, ICommand _Command)
        {
			try{
				m_Buffer.Add(_Index, _Command);
			}catch (System.Exception e) {}
        }

        /// <summary>
        /// Returns the command's own result, or false when the next one hasn't arrived; the index
        /// has advanced even if the command returns false.
        /// </summary>
        public static bool Process(PlayerBase _Player)
        {
			ICommand next = PopCommand;
			if(next != null)
				return next.Process(_Player);
			
			return false;
        }
    }
}
