/*
 * Tracks one country's panic and income. The constructor picks a random type that sets panic
 * growth and money rate. UpdatePanic raises panic, posts warnings to the headquarters room as set
 * levels are crossed, and removes the country once panic would pass 105.
 */
using System;
using YCOM.HQ;
using YCOM.Support;

namespace YCOM.HQ.Stats
{
	public class Country
	{
		public string Name;
		public int Panic { get; private set; }
		public bool Participating;

		public bool RecruitmentStarted = false;
		public int counter = 0;

		public CountryType Type;

		public int PanicGrow;
		public int MoneyRate;

		public Country(string Name, bool Participating = true)
		{
			this.Name = Name;
			this.Panic = 0;
			this.Participating = Participating;

			Type = (CountryType)(MathExtra.GetRandomInt(0, 5));
			// With type index 2 and a random 4, PanicGrow is 3 and MoneyRate is (2 + 2) * 40 =
			// 160.
			PanicGrow = (int)Type + 1;
			MoneyRate = ((int)Type + 2) * ((MathExtra.GetRandomInt(3, 7)*10));
		}

		public bool UpdatePanic(HeadQuatersRoom room)
		{
			bool updatePanic = false;
			counter++;

			// && binds tighter than ||, so a participating country updates on every call, while a
			// non-participating one waits for counter to reach 2 and updates every second call.
			if (counter == 1 && this.Participating || counter == 2)
			{
				counter = 0;
				// Each warning fires only on the update that crosses its level: panic 48 with
				// growth 3 reaches 51 and warns about 50 percent once.
				if (this.Panic < 50 && this.Panic + PanicGrow >= 50)
				{
					room.AddPrompt(new OverlayWindow("WARNING: \n" + Name + " is at 50% panic!"));
					
					updatePanic = true;
				}

				if (this.Panic < 75 && this.Panic + PanicGrow >= 75)
				{
					room.AddPrompt(new OverlayWindow("WARNING: \n" + Name + " is at 75% panic!"));

					updatePanic = true;
				}

				if (this.Panic < 90 && this.Panic + PanicGrow >= 90)
				{
					room.AddPrompt(new OverlayWindow("WARNING: \n" + Name + " is at 90% panic!"));

					updatePanic = true;
				}

				if (this.Panic + PanicGrow > 105)
				{
					updatePanic = true;
					room.AddPrompt(new OverlayWindow("BREAKING NEWS!\n" + Name + " has reached nutty insane levels of panic.\n" +
						(MathExtra.GetRandomInt(0, 2) == 0 ?
						("It was revealed yesterday that the local\n" +
						"government had been overrun by alien forces.\n" +
						"Citizens are fleeing to neighbouring\n" +
						"countries. All communication with " + Name + "\n" +
						"has been lost.")
						:
						("Citizens have lost faith in the government\n" +
						"anti-alien forces and have started taking\n" +
						"matters into their own hands."))));
					GameStats.Instance.Countries.BufferRemove(this);
				}

				Panic += PanicGrow;
			}
			return updatePanic;
		}

		public void ReducePanic(int amount)
		{
			this.Panic -= amount;
			if (this.Panic < 0)
				this.Panic = 0;
		}
	}
}
