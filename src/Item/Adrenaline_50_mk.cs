/*
 * Adrenaline item granting a Bonus of 1 AP through BaseAdrenaline's use sequence, half of
 * Adrenaline_100_mk's.
 */
using UnityEngine;

namespace Item
{
	[ItemID(8193u)]
	public class Adrenaline_50_mk : BaseAdrenaline
	{
        public Adrenaline_50_mk(Shared.Scripts.Common.Serial _Serial)
            : base(_Serial)
        { }

		public override string IconPath { get { return "Items/Icons/Adrenaline_50_mk"; } }
		public override int Bonus { get { return 1; } }
	}
}
