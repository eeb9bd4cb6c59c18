// Stand-in for the phone add-on: a small working phone that keeps the script's contacts and
// answers a dialled contact once its dial timeout of game time has passed.
using System.Collections.Generic;
using GTA;

namespace iFruitAddon2
{
	public delegate void ContactAnsweredEvent(iFruitContact contact);

	public class iFruitContact
	{
		public iFruitContact(string name)
		{
			Name = name;
		}

		public string Name { get; }
		public int DialTimeout { get; set; }
		public bool Active { get; set; }

		public event ContactAnsweredEvent Answered;

		internal void Answer()
		{
			Answered?.Invoke(this);
		}
	}

	public class CustomiFruit
	{
		static CustomiFruit _current;
		iFruitContact _dialled;
		int _dialledAt;

		public CustomiFruit()
		{
			_current = this;
		}

		public List<iFruitContact> Contacts { get; } = new List<iFruitContact>();

		// Host side: whether the phone is open, and the player's dialling of a contact by name.
		public static bool IsOpen { get; private set; }

		public static void Dial(string name)
		{
			IsOpen = true;
			_current._dialled = _current.Contacts.Find(c => c.Name == name && c.Active);
			_current._dialledAt = Game.GameTime;
		}

		public void Update()
		{
			if (_dialled != null && Game.GameTime - _dialledAt >= _dialled.DialTimeout)
			{
				var contact = _dialled;
				_dialled = null;
				contact.Answer();
			}
		}

		public void Close(int delay)
		{
			IsOpen = false;
			_dialled = null;
		}
	}
}
