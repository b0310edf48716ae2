/*
 * Adrenaline item granting a Bonus of 2 AP through BaseAdrenaline's use sequence; only its icon
 * and bonus are set here.
 */
using UnityEngine;

namespace Item
{
	[ItemID(8195u)]
	public class Adrenaline_100_mk : BaseAdrenaline
	{
        public Adrenaline_100_mk(Shared.Scripts.Common.Serial _Serial)
            : base(_Serial)
        { }

		public override string IconPath { get { return "Items/Icons/Adrenaline_100_mk"; } }
		public override int Bonus { get { return 2; } }
	}
}
