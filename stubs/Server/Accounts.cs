// Stand-in for the game server: the accounts, kept in memory and, with --accounts FILE, in that file.
using System;
using System.IO;
using System.Collections.Generic;
using LitJson;

namespace ServerStandIn
{
	public class Account
	{
		public int Id;
		public string Name;
		public string Mail;
		public string Password;
		public int Wins;
		public int Losses;

		/// <summary>
		/// Names of the friends.
		/// </summary>
		public List<string> Friends = new List<string>();

		/// <summary>
		/// Names of the accounts this one has invited and that have not answered.
		/// </summary>
		public List<string> Invited = new List<string>();

		/// <summary>
		/// The connection the account is logged in on, or null when offline.
		/// </summary>
		public Connection Connection;

		/// <summary>
		/// The battle the account takes part in and has not closed, or null.
		/// </summary>
		public Battle Battle;

		public bool Online { get { return Connection != null; } }

		/// <summary>
		/// The share of won battles in percent.
		/// </summary>
		public float Rank { get { return Wins + Losses > 0 ? 100f * Wins / (Wins + Losses) : 0f; } }
	}

	public class AccountStore
	{
		private List<Account> m_Accounts = new List<Account>();
		private string m_File;

		public AccountStore(string _File)
		{
			m_File = _File;
			if (m_File != null && File.Exists(m_File))
			{
				JsonData data = JsonMapper.ToObject(File.ReadAllText(m_File));
				for (int i = 0; i < data.Count; ++i)
				{
					JsonData a = data[i];
					Account account = new Account();
					account.Id = (int)a["Id"];
					account.Name = (string)a["Name"];
					account.Mail = (string)a["Mail"];
					account.Password = (string)a["Password"];
					account.Wins = (int)a["Wins"];
					account.Losses = (int)a["Losses"];
					for (int j = 0; j < a["Friends"].Count; ++j)
						account.Friends.Add((string)a["Friends"][j]);
					for (int j = 0; j < a["Invited"].Count; ++j)
						account.Invited.Add((string)a["Invited"][j]);
					m_Accounts.Add(account);
				}
			}
		}

		public IEnumerable<Account> All { get { return m_Accounts; } }

		/// <summary>
		/// The account of that name, the case of letters aside, or null.
		/// </summary>
		public Account Find(string _Name)
		{
			foreach (Account account in m_Accounts)
			{
				if (string.Equals(account.Name, _Name, StringComparison.OrdinalIgnoreCase))
					return account;
			}
			return null;
		}

		public Account Create(string _Name, string _Mail, string _Password)
		{
			int id = 1;
			foreach (Account a in m_Accounts)
				id = Math.Max(id, a.Id + 1);

			Account account = new Account { Id = id, Name = _Name, Mail = _Mail, Password = _Password };
			m_Accounts.Add(account);
			Save();
			return account;
		}

		public void Save()
		{
			if (m_File == null)
				return;

			JsonWriter writer = new JsonWriter();
			writer.PrettyPrint = true;
			writer.WriteArrayStart();
			foreach (Account a in m_Accounts)
			{
				writer.WriteObjectStart();
				writer.WritePropertyName("Id"); writer.Write(a.Id);
				writer.WritePropertyName("Name"); writer.Write(a.Name);
				writer.WritePropertyName("Mail"); writer.Write(a.Mail);
				writer.WritePropertyName("Password"); writer.Write(a.Password);
				writer.WritePropertyName("Wins"); writer.Write(a.Wins);
				writer.WritePropertyName("Losses"); writer.Write(a.Losses);
				writer.WritePropertyName("Friends"); WriteNames(writer, a.Friends);
				writer.WritePropertyName("Invited"); WriteNames(writer, a.Invited);
				writer.WriteObjectEnd();
			}
			writer.WriteArrayEnd();
			File.WriteAllText(m_File, writer.ToString());
		}

		private static void WriteNames(JsonWriter _Writer, List<string> _Names)
		{
			_Writer.WriteArrayStart();
			foreach (string name in _Names)
				_Writer.Write(name);
			_Writer.WriteArrayEnd();
		}
	}
}
